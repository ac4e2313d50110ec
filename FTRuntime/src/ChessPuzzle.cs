/*
 * Runs a chess-move puzzle where the player drags a king piece onto squares and the puzzle checks
 * each drop against a fixed route, then ejects a floppy once the route is done. A drag ends in
 * ChessCompleted, which picks the nearest tile and passes it to CheckCorrectMove; that method
 * advances, holds or resets currentStep and starts animateAction to move the king and then the
 * queen. interactables[0] resets the route, and the floppy's PickUpInteractable ends the puzzle at
 * CurrentPuzzleStep 3. CurrentPuzzleStep goes 1 (opening), 2 (route solved, floppy out) and 3
 * (floppy taken), and Initialize replays the loaders for steps already reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DG.Tweening;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class ChessPuzzle : PuzzleBase
{
    private List<int> horizontalValues;
    private List<int> verticalValues;

    [SerializeField] private List<Vector2> queenPositions;
    [SerializeField] private List<Vector2> kingPositions;

    [SerializeField] private List<BoxCollider> beeQueenPositions;
    [SerializeField] private List<BoxCollider> beeKingPositions;
    [SerializeField] private List<BoxCollider> butQueenPositions;
    [SerializeField] private List<BoxCollider> butKingPositions;
    
    [SerializeField] private Transform King;
    [SerializeField] private Transform Queen;

    [SerializeField] private List<BoxCollider> KingPositions;
    [SerializeField] private List<BoxCollider> QueenPositions;

    [SerializeField] private List<BoxCollider> KingPositions1;
    [SerializeField] private List<BoxCollider> KingPositions2;
    [SerializeField] private List<BoxCollider> KingPositions3;
    [SerializeField] private List<BoxCollider> KingPositions4;
    [SerializeField] private List<BoxCollider> tiles;
    
    [SerializeField] private AnimationCurve curve;

    [SerializeField] private CameraNode watchNode;
    [SerializeField] private CameraNode topNode;
    
    [SerializeField] private EjectFloppy floppy;

    [SerializeField] private PeekholeDoorPuzzle peekhole;

    private int currentStep;

    [SerializeField] private MeshRenderer redLight;
    private Color originalColor;

    /// <summary>
    /// Two candidate routes, indexed by GameTokenManager id in Start; the chosen pair becomes
    /// QueenPositions and KingPositions.
    /// </summary>
    List<List<BoxCollider>> allQueenPositions = new List<List<BoxCollider>>();
    List<List<BoxCollider>> allKingPositions = new List<List<BoxCollider>>();

    private int placeCount = 0;
    private int pickupCount = 0;

    private bool isAnimating = false;

    private bool isTurned = false;

    [SerializeField] private Transform blueFloppy;

    private Transform checkTransform;

    [SerializeField] private Transform floppyDoor;

    [SerializeField] private CameraNode watchNodeZoomedOut;

    [SerializeField] private Color floppyColor;

    private bool textShown = false;

    private bool floppyOpened = false;

    [SerializeField] private SimpleAudioEvent FloppyEject;

    private AudioSource whiteAudio;
    private AudioSource whiteOtherAudio;
    private AudioSource whiteOtherOtherAudio;

    [SerializeField] private SimpleAudioEvent move;
    [SerializeField] private SimpleAudioEvent moveStartEnd;
    [SerializeField] private SimpleAudioEvent moveMech;
    [SerializeField] private SimpleAudioEvent correct;
    [SerializeField] private SimpleAudioEvent inCorrect;

    /// <summary>
    /// Tile groups indexed by currentStep and handed to animateAction as the lists for each move.
    /// </summary>
    List<List<BoxCollider>> steps = new List<List<BoxCollider>>();

    /// <summary>
    /// Queen position from the previous frame of the queen's move, written while animateAction
    /// runs.
    /// </summary>
    private Vector3 lastQueenPosition;

    /// <summary>
    /// Cleared on any wrong drop and never set again here, so the achievement in CompletePuzzle
    /// needs a run with no wrong drops since the scene started.
    /// </summary>
    private bool noMistakes = true;
    private AudioSource myAudio;
    /// <summary>
    /// Queen needs at least three AudioSources, because index 1 and index 2 are read directly.
    /// </summary>
    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        whiteAudio = Queen.GetComponent<AudioSource>();
        whiteOtherAudio = Queen.GetComponents<AudioSource>()[1];
        whiteOtherOtherAudio = Queen.GetComponents<AudioSource>()[2];
        
        allQueenPositions.Add(beeQueenPositions);
        allQueenPositions.Add(butQueenPositions);
        
        allKingPositions.Add(beeKingPositions);
        allKingPositions.Add(butKingPositions);

        int i = 0;
        
        if (GameTokenManager.instance != null)
        {
            i = GameTokenManager.instance.id;
        }
        
        // The id must be 0 or 1, since only two routes are added; without a GameTokenManager the
        // first route is used.
        QueenPositions = allQueenPositions[i];
        KingPositions = allKingPositions[i];

        blueFloppy.GetComponent<MeshRenderer>().material.SetColor("_BaseColor", floppyColor);
        // Initialize indexes puzzleStepMethods, so the list is filled before base.Start runs.
        puzzleStepMethods = new List<Action>();
        
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        
        base.Start();
        
        // KingPositions4 is added three times so steps still resolves at the higher indices, up to
        // the steps[currentStep - 1] read when currentStep reaches 5.
        steps.Add(KingPositions1);
        steps.Add(KingPositions2);
        steps.Add(KingPositions3);
        steps.Add(KingPositions4);
        steps.Add(KingPositions4);
        steps.Add(KingPositions4);

    }

    public float yOffset = -0.01f;

    /// <summary>
    /// Replays every loader below CurrentPuzzleStep in order; for example, at step 2 LoadStep1
    /// re-arms the king drag and LoadStep2 re-ejects the floppy.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    void LoadStep1()
    {
        King.GetComponent<ChessDragInteractable>().enabled = true;
        King.GetComponent<ChessDragInteractable>().onChessDragged += ChessCompleted;
        
        interactables[0].enabled = true;
        interactables[0].onInteractableComplete += InteractableCompleted;
    }
    
    /// <summary>
    /// Marks the floppy as ejected so CompletePuzzle will not eject it again; once the floppy has
    /// been taken (step 3) it is not animated out.
    /// </summary>
    void LoadStep2()
    {
        floppyOpened = true;
        
        if (CurrentPuzzleStep < 3)
        {
            StartCoroutine(MoveFloppy());
        }
    }

    void LoadStep3()
    {
    }

    /// <summary>
    /// Picks the nearest of the first 36 tiles to where the king was dropped, so tiles needs at
    /// least 36 entries, and any tile farther than 100 units away is ignored.
    /// </summary>
    private void ChessCompleted(bool isFinished, InteractableBase interactable)
    {

        BoxCollider closestInteractable = null;

        float distance = 100;
        
        for (int i = 0; i < 36; i++)
        {
            if (Vector3.Distance(tiles[i].transform.position, King.transform.position) < distance)
            {
                distance = Vector3.Distance(tiles[i].transform.position, King.transform.position);

                closestInteractable = tiles[i];
            }
        }

        // On the last move the final target wins whenever the king is within 0.06 units of it,
        // even if another tile is nearer.
        if (currentStep == 4 && Vector3.Distance(KingPositions[5].transform.position, King.transform.position) < 0.06f)
        {
            closestInteractable = KingPositions[5];
        }
        
        if (closestInteractable != null)
        {
            CheckCorrectMove(closestInteractable);
        }

    }

    /// <summary>
    /// The floppy pickup reaches here through the handler added in MoveFloppy; taking it sets the
    /// last step and closes the drive.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        if (interactable is PickUpInteractable)
        {
            CurrentPuzzleStep = 3;

            CloseFloppyDoor();

            return;
        }
        
        // interactables[0] acts as a reset: it plays the wrong sound, flashes red, returns to the
        // first square and animates both pieces back.
        if (interactables[0] == interactable)
        {
            inCorrect.Play(myAudio);
            myAudio.volume /= 4;

            StartCoroutine(ResetLight(Color.red));
        
            IsFinished = false;
        
            currentStep = 0;
        
            StartCoroutine(animateAction(KingPositions[0].transform.position, QueenPositions[0].transform.position, steps[currentStep], steps[0]));
        }

        if (IsFinished || isAnimating)
        {
            return;
        }
        
        base.InteractableCompleted(isFinished, interactable);
    }

    public void Opening()
    {
        CurrentPuzzleStep = 1;
    }

    public void DoneOpening()
    {
        King.GetComponent<ChessDragInteractable>().enabled = true;
        
        King.GetComponent<ChessDragInteractable>().onChessDragged += ChessCompleted;
        
        interactables[0].enabled = true;
        interactables[0].onInteractableComplete += InteractableCompleted;
    }

    /// <summary>
    /// Three outcomes: dropping on the current square only slides the pieces back into place,
    /// dropping on the next square advances, and anything else resets. KingPositions needs at least
    /// six entries and QueenPositions at least five.
    /// </summary>
    private void CheckCorrectMove(BoxCollider interactable)
    {
        if (interactable == KingPositions[currentStep])
        {
            StartCoroutine(animateAction(KingPositions[currentStep].transform.position, QueenPositions[currentStep].transform.position, steps[currentStep], new List<BoxCollider>()));
            
            return;
        }
        
        // Example: with currentStep 2, a drop on KingPositions[3] sets currentStep to 3 and moves
        // the king to KingPositions[3] and the queen to QueenPositions[3].
        if (interactable == KingPositions[currentStep + 1])
        {
            //check if correct

            correct.Play(myAudio);
            myAudio.volume /= 2;

            // ComputerPuzzle is notified only on the first correct move.
            if (!textShown)
            {
                textShown = true;
                
                ComputerPuzzle.instance.ChessReady();
            }

            // Passed to the drag interactable's Reset once the king has finished moving.
            checkTransform = interactable.transform;

            currentStep++;
            
            // The fifth correct move ends the route: the king goes to KingPositions[5] and the
            // queen stays on the QueenPositions[4] line, since no sixth queen square is read.
            if (currentStep == 5)
            {
                StartCoroutine(animateAction(KingPositions[currentStep].transform.position, QueenPositions[currentStep - 1].transform.position, steps[currentStep - 1], new List<BoxCollider>()));

                StartCoroutine(ResetLight(Color.green));
                
                CompletePuzzle();

                return;
            }
            
            StartCoroutine(ResetLight(Color.green));
            
            StartCoroutine(animateAction(KingPositions[currentStep].transform.position, QueenPositions[currentStep].transform.position, steps[currentStep - 1], steps[currentStep]));
        }
        else
        {
            noMistakes = false;

            inCorrect.Play(myAudio);
            myAudio.volume /= 2;
            
            // animateAction does not read currentStep, so resetting it after the coroutine starts
            // does not change this move.
            checkTransform = KingPositions[0].transform;
            
            StartCoroutine(animateAction(KingPositions[0].transform.position, QueenPositions[0].transform.position, steps[0], steps[0]));

            currentStep = 0;
            
            StartCoroutine(ResetLight(Color.red));
        }
    }

    /// <summary>
    /// Colours each button green when lightup is true, otherwise white.
    /// </summary>
    void LightUpStep(List<ButtonInteractable> steps, bool lightup)
    {
        if (lightup)
        {
            foreach (ButtonInteractable step in steps)
            {
                step.GetComponent<MeshRenderer>().material.color = Color.green;
            }

            return;
        }
        
        foreach (ButtonInteractable step in steps)
        {
            step.GetComponent<MeshRenderer>().material.color = Color.white;
        }
    }

    /// <summary>
    /// Flashes the emission at five times the given colour for 0.35 seconds, then sets it to zero
    /// (black).
    /// </summary>
    IEnumerator ResetLight(Color colorToSet)
    {
        redLight.material.SetColor("_EmissionColor", colorToSet * 5);
        
        yield return new WaitForSeconds(0.35f);
        
        redLight.material.SetColor("_EmissionColor", Color.white * 0);
    }

    /// <summary>
    /// Moves the camera to the zoomed-out watch node, ejects the floppy if no earlier call or
    /// LoadStep2 has done so, and saves step 2; currentStep goes back to 0.
    /// </summary>
    void CompletePuzzle()
    {
        if (!isTurned)
        {
            if (noMistakes)
            {
                if (AchievementManager.instance != null)
                {
                    AchievementManager.instance.Level13DAchievement4();
                }
            }

            currentStep = 0;

            watchNodeZoomedOut.gameObject.SetActive(true);
            
            CameraManager.instance.SetCameraNode(watchNodeZoomedOut, false, false);
            
            if (!floppyOpened)
            {
                MouseAnimations.instance.ClickNewMouse(false);
                
                floppyOpened = true;
                
                StartCoroutine(MoveFloppy());

                FloppyPuzzle.instance.CanRemove();

                ServoSound.instance.StartServoSound(0.3f);
            }
            
            CurrentPuzzleStep = 2;
        }
    }

    /// <summary>
    /// The 0.3 second wait lets the eject sound lead the drive animation; after it the floppy
    /// becomes pickable and its completion goes to InteractableCompleted.
    /// </summary>
    IEnumerator MoveFloppy()
    {
        FloppyEject.Play(blueFloppy.parent.GetComponent<AudioSource>());
        
        yield return new WaitForSeconds(0.3f);

        blueFloppy.parent.GetComponent<Animator>().enabled = true;
        
        blueFloppy.GetComponent<PickUpInteractable>().enabled = true;
        
        blueFloppy.GetComponent<PickUpInteractable>().onInteractableComplete += InteractableCompleted;
    }

    private void CloseFloppyDoor()
    {
        // Plays the drive Animator backwards through its "Reverse" trigger.
        blueFloppy.parent.GetComponent<Animator>().SetTrigger("Reverse");
    }

    IEnumerator TurnTiles()
    {
        yield return null;
    }

    /// <summary>
    /// Spins the tile about local Y at 620 degrees per second and snaps it to exactly 180; at 60
    /// fps that is about 10.3 degrees per frame, so 18 frames.
    /// </summary>
    IEnumerator TurnTile(Transform transform)
    {
        float rotation = 0;

        while (rotation < 180)
        {
            rotation += 620 * Time.deltaTime;

            transform.localEulerAngles = new Vector3(0, rotation, 0);

            yield return null;
        }

        transform.localEulerAngles = new Vector3(0, 180, 0);

        yield return null;
    }

    /// <summary>
    /// Over 0.5 seconds the red and blue channels of the first step's tiles follow 1 minus the
    /// curve, fading from white to green when the curve runs from 0 to 1; the tiles then end
    /// exactly green.
    /// </summary>
    IEnumerator initialLightUp()
    {
        for (float timer = 0; timer < 0.5f; timer += Time.deltaTime)
        {
            foreach (BoxCollider options in KingPositions1)
            {
                options.GetComponent<MeshRenderer>().material.color = new Color(1 - curve.Evaluate(timer / 0.5f), 1 , 1 - curve.Evaluate(timer / 0.5f), 1);
            }
            
            yield return null;
        }
        
        foreach (BoxCollider options in KingPositions1)
        {
            options.GetComponent<MeshRenderer>().material.color = Color.green;
        }
    }

    /// <summary>
    /// Moves the king first and the queen after a 0.2 second pause. Each move lasts five seconds
    /// per unit of distance, so a 0.04 unit move takes 0.2 seconds; a zero distance skips the loop
    /// and snaps the piece.
    /// </summary>
    IEnumerator animateAction(Vector3 kingPosition, Vector3 queenPosition, List<BoxCollider> lightDownSteps, List<BoxCollider> lightUpSteps)
    {
        float timer = 0;

        Vector3 startPosition = King.transform.position;

        // The duration is taken before the offsets below are added, so it uses the distance to the
        // unshifted target.
        float distance = Vector3.Distance(startPosition, kingPosition) * 5;
        
        kingPosition += new Vector3(-0.005506108f, 0.003318787f, 0.0005578995f) * 1.5f;
        queenPosition += new Vector3(-0.004006108f, 0.0038187872f, 0.0005578995f) * 1.5f; 
        
        while (timer < distance)
        {
            King.transform.position = Vector3.Lerp(startPosition, kingPosition, curve.Evaluate(timer / distance));

            yield return null;
            
            timer += Time.deltaTime;
        }
        
        moveStartEnd.Play(King.GetComponents<AudioSource>()[2]);
        
        King.transform.position = kingPosition;
        
        // Re-seats the drag interactable at the new king position before the queen starts moving.
        King.GetComponent<ChessDragInteractable>().Reset(King.transform.position, checkTransform);

        yield return new WaitForSeconds(0.2f);

        // The start and end sounds play only when the queen moves more than 0.1 units.
        bool shouldPlayMoveSound = Vector3.Distance(queenPosition, Queen.transform.position) > 0.1f;

        if (shouldPlayMoveSound)
        {
            moveStartEnd.Play(whiteOtherOtherAudio);
        }
        
        move.Play(whiteAudio);

        moveMech.Play(whiteOtherAudio);

        whiteAudio.volume = 0;
        // Both move sounds start silent and fade in over 0.05 seconds to the minimum of the move
        // event's volume range.
        whiteAudio.DOFade(move.volume.minValue, 0.05f);

        whiteOtherAudio.volume = 0;
        whiteOtherAudio.DOFade(move.volume.minValue, 0.05f);
        
        timer = 0;

        startPosition = Queen.transform.position;
        
        distance = Vector3.Distance(startPosition, queenPosition) * 5;

        bool stoppingAudio = false;
        
        while (timer < distance)
        {
            lastQueenPosition = Queen.transform.position;
            
            Queen.transform.position = Vector3.Lerp(startPosition, queenPosition, curve.Evaluate(timer / distance));

            yield return null;
            
            timer += Time.deltaTime;

            // Starts the fade-out once, when less than 0.05 seconds of the move is left, so it
            // ends as the queen arrives.
            if (distance - timer < 0.05f && !stoppingAudio)
            {
                if (shouldPlayMoveSound)
                {
                    moveStartEnd.Play(whiteOtherOtherAudio);
                }
                
                stoppingAudio = true;
                
                whiteAudio.DOFade(0, 0.05f);
                whiteOtherAudio.DOFade(0, 0.05f);
            }
        }
        
        // Stops both sources even when the loop never ran or the fade did not finish.
        whiteAudio.Stop();
        whiteOtherAudio.Stop();
        
        Queen.transform.position = queenPosition;
    }
}
