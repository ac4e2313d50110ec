/*
 * Tracks the heater puzzle as a numbered CurrentPuzzleStep. Coal placement, lighting and pot
 * placement can happen in different orders; then the warmed soup is picked up, the smoke clears
 * and the scrolling views come back. Live events go through InteractableCompleted, PickedUpSoup,
 * SmokeGone and ActivateViews, and each picks the next step from the current one. Start fills
 * puzzleStepMethods with ten LoadStep methods, and Initialize replays the first CurrentPuzzleStep
 * of them to rebuild a saved state. Several LoadStep methods read CurrentPuzzleStep to skip work
 * that a later step undoes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HeaterPuzzle : PuzzleBase
{
    bool potPlaced = false;
    bool coalLit = false;

    [SerializeField]
    GameObject smoke;
    [SerializeField]
    PickUp2DInteractable potWarm;
    [SerializeField]
    GameObject fire;
    [SerializeField]
    GameObject fireSmall;
    [SerializeField]
    Transform heatGuard;
    [SerializeField]
    GameObject smokeStove;
    [SerializeField]
    GameObject smokeStoveBig;
    [SerializeField]
    GameObject smokeRoom;
    [SerializeField]
    Transform heatGuardZoomedOut;
    [SerializeField]
    List<ChangeCameraView2D> views;

    [SerializeField]
    AudioEvent soupHeating;

    AudioSource potAudioSource;

    [SerializeField]
    AudioEvent stove;
    [SerializeField]
    AudioEvent creepyStove;

    AudioSource myAudio;
    [SerializeField]
    Camera2DView myView;

    [SerializeField]
    PickUpInteractable coalPickup;
    [SerializeField]
    Image pulseInventory;
    [SerializeField]
    AudioSource otherheaterSource;
    
    // PUZZLE PROGRESSION

    // 0 start menu
    // 1 coal box placed
    // 2 coal lit 
    // 3 pot box placed
    // 4 pot box placed then coal box placed
    // 5 pot box placed then coal lit 
    // 6 soup warmed
    // 7 soup warmed and smoke gone
    // 8 soup warmed and single back
    // 9 soup warmed smoke gone and double back
    
    
    int idVersion = 0;
    [SerializeField]
    GameObject redBeeFlames, redButFlames, blueBeeFlames, blueButFlames;
    [SerializeField]
    GameObject redBeeFlamesSmall, redButFlamesSmall, blueBeeFlamesSmall, blueButFlamesSmall;


    /// <summary>
    /// Replays the steps in order. At step 5 it runs LoadStep1 to LoadStep5: the first two skip
    /// because the step is 3 or more, and the rest rebuild the pot, the coal and the fire.
    /// CurrentPuzzleStep must not exceed 10, the size of the list.
    /// </summary>
    public override void Initialize() {
        base.Initialize();
        for (int i = 0; i < CurrentPuzzleStep; i++) {
            puzzleStepMethods[i]();
        }
    }



    protected override void Start()
    {
        // Index i of this list rebuilds what step i+1 adds; Initialize relies on this order.
        puzzleStepMethods = new List<Action>(); 
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        puzzleStepMethods.Add(LoadStep4);
        puzzleStepMethods.Add(LoadStep5);
        puzzleStepMethods.Add(LoadStep6);
        puzzleStepMethods.Add(LoadStep7);
        puzzleStepMethods.Add(LoadStep8);
        puzzleStepMethods.Add(LoadStep9);
        puzzleStepMethods.Add(LoadStep10);

        if (GameTokenManager.instance != null) {
            idVersion = GameTokenManager.instance.id;
        }

        // An id of 1 swaps the Bee flame objects for the But ones, large and small. Any other id,
        // including 0 when there is no GameTokenManager, leaves the scene as set up.
        if (idVersion == 1) {
            redBeeFlames.SetActive(false);
            blueBeeFlames.SetActive(false);
            redButFlames.SetActive(true);
            blueButFlames.SetActive(true);

            redBeeFlamesSmall.SetActive(false);
            blueBeeFlamesSmall.SetActive(false);
            redButFlamesSmall.SetActive(true);
            blueButFlamesSmall.SetActive(true);
        }
        
        base.Start();

        myAudio = GetComponent<AudioSource>();
        CameraManager2D.instance.onViewChanged += CheckTutorial;
    }
    
    /// <summary>
    /// Runs only below step 3; from there, LoadStep3 and LoadStep4 show the pot and the coal
    /// whatever the order.
    /// </summary>
    void LoadStep1() {
        if (CurrentPuzzleStep < 3) {
            interactables[0].enabled = false;
            foreach (SpriteRenderer render in ((PlaceInteractable)interactables[0]).RenderersToEnable) {
                render.enabled = true;
            }

            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;
            
        }
    }
    void LoadStep2() {
        if (CurrentPuzzleStep < 3) {
            coalLit = true;
            fire.SetActive(true);
            heatGuard.DOLocalMoveY(-0.178f, 0.01f).SetEase(Ease.OutCirc);
            heatGuardZoomedOut.transform.localPosition =new Vector3(0,-0.186f,0);

            smokeStove.SetActive(true);
            smokeStoveBig.SetActive(true);
            smokeRoom.SetActive(true);
            MoodEnhancer2D.instance.LerpSceneColor(new Color(0.8f,0.69f,0.67f), 1f);
            fireSmall.SetActive(true);
        }
    }
    void LoadStep3() {
        interactables[2].enabled = false;
        interactables[2].GetComponent<SpriteRenderer>().enabled = true;
        foreach (SpriteRenderer render in ((PlaceInteractable)interactables[2]).RenderersToEnable) {
            render.enabled = true;
        }
        potPlaced = true;
    }

    /// <summary>
    /// The pot is already shown by LoadStep3; this shows the coal and arms the lighter at
    /// interactables[1].
    /// </summary>
    void LoadStep4() {
        potPlaced = true;
        interactables[1].enabled = true;
        interactables[1].onInteractableComplete += InteractableCompleted;

        foreach (SpriteRenderer render in ((PlaceInteractable)interactables[0]).RenderersToEnable) {
            render.enabled = true;
        }
    }

    /// <summary>
    /// Fire, guard and stove smoke are always restored; the 0.01 s guard tween snaps it into place
    /// where the live path takes 0.4 s.
    /// </summary>
    void LoadStep5() {
        coalLit = true;
        fire.SetActive(true);
        heatGuard.DOLocalMoveY(-0.178f, 0.01f).SetEase(Ease.OutCirc);
        heatGuardZoomedOut.transform.localPosition = new Vector3(0,-0.186f,0);

        smokeStove.SetActive(true);
        smokeStoveBig.SetActive(true);
        // Room smoke belongs to steps 5 and 6; from step 7 on, SmokeGone has cleared it.
        if (CurrentPuzzleStep < 7) {
            smokeRoom.SetActive(true);
            MoodEnhancer2D.instance.LerpSceneColor(new Color(0.78f,0.7f,0.69f), 1f);
            smoke.SetActive(true);
            smoke.GetComponent<Animator>().speed = 2.5f;
        }


        // Scrolling stays off until ActivateViews reaches step 9 or 10; LoadStep9 turns it back
        // on.
        if (CurrentPuzzleStep < 9) {
            foreach (ChangeCameraView2D scroll in views) {
                scroll.enabled = false;
            }
        }

        // The pot stays ready for pickup at 7 and 9, where the soup is still in it. At 6, 8 and 10
        // the soup was taken, and LoadStep6, LoadStep8 or LoadStep10 hide the pot.
        if (CurrentPuzzleStep < 6 || CurrentPuzzleStep == 7 || CurrentPuzzleStep == 9) {
            // pot back is visible 
            foreach (SpriteRenderer render in ((PlaceInteractable)interactables[2]).RenderersToEnable) {
                render.enabled = true;
            }
            interactables[2].enabled = false;
            potWarm.enabled = true;
            potWarm.onInteractableComplete += PickedUpSoup;
            potAudioSource = interactables[2].GetComponent<AudioSource>();
            potAudioSource.loop = true;
            soupHeating.Play(potAudioSource, 0.1f);
        }
        fireSmall.SetActive(true);
    }

    void LoadStep6() {

        // Hides the pot only at step 6; at step 7 it stays for pickup.
        if (CurrentPuzzleStep < 7) {
            // pot back NOT visible 
            interactables[2].enabled = false;
            interactables[2].GetComponent<SpriteRenderer>().enabled = false;
            potWarm.enabled = false;
            foreach (Transform child in interactables[2].transform) {
            child.gameObject.SetActive(false);
            }
        }
        
    }

    void LoadStep7() {
    }


    /// <summary>
    /// Hides the pot at step 8; at step 9 it stays for pickup, and at 10 LoadStep10 hides it.
    /// </summary>
    void LoadStep8() {
        if (CurrentPuzzleStep < 9) {
            // pot back NOT visible 
            interactables[2].enabled = false;
            interactables[2].GetComponent<SpriteRenderer>().enabled = false;
            potWarm.enabled = false;
            foreach (Transform child in interactables[2].transform) {
                child.gameObject.SetActive(false);
            }
        }
    }

    void LoadStep9() {
        foreach (ChangeCameraView2D scroll in views) {
            scroll.enabled = true;
        }
    }

    void LoadStep10() {   // pot back NOT visible 
            interactables[2].enabled = false;
            interactables[2].GetComponent<SpriteRenderer>().enabled = false;
            potWarm.enabled = false;
            foreach (Transform child in interactables[2].transform) {
                child.gameObject.SetActive(false);
            }
    }


    /// <summary>
    /// While the heater view is shown and the coal is still in the inventory, the pulse image moves
    /// onto the coal's slot and the "Coal" hint is activated; any other view removes the hint.
    /// Placing the coal unsubscribes this.
    /// </summary>
    void CheckTutorial(Camera2DView view) {
        if (view == myView) {
            UIInteractable ui = InventorySystem.instance.GetVisualiser().GetUIInteractableFromPickup(coalPickup);

            if (ui != null) {
                pulseInventory.rectTransform.position = ui.GetComponent<RectTransform>().position;
                
                TutorialManager.instance.ActivateHint("Coal", 5);
            }
        }
        else {
            TutorialManager.instance.DeactivateHint("Coal");
            TutorialManager.instance.RemoveIdentifier("Coal");
        }
    }
    
    
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
        base.InteractableCompleted(isFinished, interactable);
        // The branch follows the index of the finished interactable: 0 is coal placed, 1 is coal
        // lit, 2 is pot placed. Coal placed after the pot moves step 3 to 4; otherwise the step
        // becomes 1.
        if (interactables.IndexOf(interactable) == 0) {
            // coal placed
            if (CurrentPuzzleStep == 3) {
                CurrentPuzzleStep = 4;
            }   else {
                CurrentPuzzleStep = 1;
            }

            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;


            CameraManager2D.instance.onViewChanged -= CheckTutorial;
            TutorialManager.instance.DeactivateHint("Coal");
            
        }
            
        // Lighting moves step 4 to 5 and any other step to 2; camera scrolling turns off and only
        // returns through ActivateViews.
        if (interactables.IndexOf(interactable) == 1) {
            // coal lit
            if (CurrentPuzzleStep == 4) {
                CurrentPuzzleStep = 5;
            }
            else {
                CurrentPuzzleStep = 2;
            }

            foreach (ChangeCameraView2D scroll in views) {
                scroll.enabled = false;
            }

            FindObjectOfType<MatchSound>().Light();
            
            // The stove sound plays on both sources, with otherheaterSource at half volume.
            stove.Play(myAudio);stove.Play(otherheaterSource);otherheaterSource.volume = 0.5f;
            coalLit = true;
            fire.SetActive(true);
            heatGuard.DOLocalMoveY(-0.178f, 0.4f).SetEase(Ease.OutCirc);
            heatGuardZoomedOut.transform.localPosition = new Vector3(0,-0.186f,0);

            smokeStove.SetActive(true);
            smokeStoveBig.SetActive(true);
            smokeRoom.SetActive(true);
            MoodEnhancer2D.instance.LerpSceneColor(new Color(0.78f,0.7f,0.69f), 1f);
            fireSmall.SetActive(true);
            // The second of lighting and pot placement starts the warming.
            if (potPlaced) PotWarm();

        }

        if (interactables.IndexOf(interactable) == 2) {
            Debug.Log("Test");
            // Pot placed after the coal moves step 1 to 4, after lighting moves 2 to 5, and
            // otherwise the step becomes 3.
            if (CurrentPuzzleStep == 1) {
                CurrentPuzzleStep = 4;
            }   else if (CurrentPuzzleStep == 2) {
                CurrentPuzzleStep = 5;
            }else {
                CurrentPuzzleStep = 3;
            } 

            
            

            potPlaced = true;
            interactable.enabled = false;
            var localPos = interactable.transform.localPosition; 
            // Lifts the pot half a unit and bounces it back to its y over 0.5 s.
            interactable.transform.localPosition += Vector3.up * 0.5f;
            interactable.transform.DOLocalMoveY(localPos.y, 0.5f).SetEase(Ease.OutBounce);

            if (coalLit) {
                PotWarm();
            }
        }
    }
    
    /// <summary>
    /// Step 5 goes to 6, step 7 (smoke already gone) goes to 8, and any other step, such as 9, goes
    /// to 10.
    /// </summary>
    void PickedUpSoup(bool pickedUp, InteractableBase soup) {
        // Unsubscribing first stops a repeat report from advancing the step again.
        soup.onInteractableComplete -= PickedUpSoup;
        
        if (CurrentPuzzleStep < 6) {
            CurrentPuzzleStep = 6;
        } else if (CurrentPuzzleStep == 7) {
            CurrentPuzzleStep = 8;
        } else {
            CurrentPuzzleStep = 10;
        }
        
        
        // potAudioSource is set by PotWarm or LoadStep5, which run before the soup can be picked
        // up.
        potAudioSource.loop = false;
        potAudioSource.Stop();
    }

    /// <summary>
    /// Makes the pot ready for pickup, with a looping heating sound and fast smoke.
    /// </summary>
    void PotWarm() {
        interactables[2].enabled = true;
        interactables[2].GetComponent<PickUpInteractable>().onInteractableComplete += PickedUpSoup;
        potAudioSource = interactables[2].GetComponent<AudioSource>();
        potAudioSource.loop = true;
        soupHeating.Play(potAudioSource, 0.1f);

        smoke.SetActive(true);
        smoke.GetComponent<Animator>().speed = 2.5f;

        potWarm.enabled = true;
    }

    /// <summary>
    /// Step 5 goes to 7; any other step, such as 6 where the soup was taken, goes to 8.
    /// </summary>
    public void SmokeGone() {
        if (CurrentPuzzleStep == 5) {
            CurrentPuzzleStep = 7;
        }   else {
            CurrentPuzzleStep = 8;
        }
    }

    /// <summary>
    /// Step 7 goes to 9 with the soup still in the pot; other steps, such as 8, go to 10. Both
    /// re-enable scrolling.
    /// </summary>
    public void ActivateViews() {
        if (CurrentPuzzleStep == 7) {
            CurrentPuzzleStep = 9;
        }
        else {
            CurrentPuzzleStep = 10;
        }
        foreach (ChangeCameraView2D scroll in views) {
            scroll.enabled = true;
        }
    }

    public void ActivateCreepyStove() {
        creepyStove.Play(myAudio);creepyStove.Play(otherheaterSource);otherheaterSource.volume = 0.5f;
    }
    
}
