/*
 * Runs a three-slider code puzzle that, in stages, opens a hinged door to reveal a battery, then a
 * fuse, and also a scroll. Each time a slider reports a change, InteractableCompleted records its
 * index and compares all three against the first, second and scroll combinations, starting the
 * matching door coroutine only when that stage is unlocked. Progress is kept in CurrentPuzzleStep,
 * which ActivateSlider, the completion methods, canPickUpFuse and the battery and fuse pickups
 * advance. Start picks one combination pair and fills puzzleStepMethods, and Initialize replays
 * those LoadStep methods up to the saved step to rebuild the scene without animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SliderPuzzle1 : PuzzleBase
{
    /// <summary>
    /// Candidate first-stage combinations; Start picks one entry by the GameTokenManager id, so
    /// with two entries added the id must be 0 or 1.
    /// </summary>
    List<int[]> multipleSoluitons1 = new List<int[]>();
    /// <summary>
    /// Second-stage combinations, indexed by the same id, so the first and second combinations
    /// always come from the same pair.
    /// </summary>
    List<int[]> multipleSoluitons2 = new List<int[]>();

    int[] solution = new int[3] { 0, 4, 1 };
    /// <summary>
    /// The last index each slider reported, by slider position; it starts at zeros. It is compared
    /// directly with the integer combinations, so only an exact whole value matches.
    /// </summary>
    float[] currentIndexes = new float[3];

    //The combinations of the sliders
    int[] newSolution = new int[3] { 2, 0, 4 };

    int[] solution1 = new int[3] { 0, 4, 1 };
    int[] newSolution1 = new int[3] { 2, 0, 4 };

    int[] solution2 = new int[3] { 1, 3, 0 };
    int[] newSolution2 = new int[3] { 4, 1, 3 };

    /// <summary>
    /// The combination that reveals the scroll; it is fixed and does not depend on the token id.
    /// </summary>
    int[] scrollSolution = new int[3] { 1, 3, 3 };


    //List of sliders 
    [SerializeField]
    List<Transform> sliders;
    //The transform of the battery door, used to rotate the hinge
    [SerializeField]
    Transform batteryDoor;
    int currentlySelectedSlider = 0;
    //The battery that pops out when the first code has been entered
    [SerializeField]
    PickUpInteractable battery;
    [SerializeField]
    PickupScrollInteractable scroll;
    //The fuse that pops out when the second battery has been entered
    [SerializeField]
    PickUpInteractable fuse;
    //VisualFX of the smoke in pplay
    [SerializeField]
    GameObject smoke;

	[SerializeField]
	SimpleAudioEvent openBatteryHatch;
	/// <summary>
	/// Set by canPickUpFuse or LoadStep4; the second combination is accepted only while this is
	/// true.
	/// </summary>
	bool canFuse;
    /// <summary>
    /// Makes CompletePuzzle run once; LoadStep2 also sets it when restoring.
    /// </summary>
    bool isCompleted;
    /// <summary>
    /// Makes CompletePuzzleAgain run once; LoadStep5 also sets it when restoring.
    /// </summary>
    bool isCompletedAgain;

    /// <summary>
    /// Shared by openFuseDoor and LoadStep5 so the fuse meshes are switched on only the first time
    /// the door angle passes 360.
    /// </summary>
    bool meshEnabled;

    [SerializeField]
    CameraNode myNode;

    /// <summary>
    /// Set by the first slider change; after that NodeSelected shows no slider hints.
    /// </summary>
    bool sliderDone;

    /// <summary>
    /// Set by ActivateSlider or LoadStep1; the first combination completes the puzzle only while
    /// this is true.
    /// </summary>
    public bool activated;

	[SerializeField]
	AudioEvent fuseReveal;
	AudioSource myAudio;

	bool scrollPickedUp;

	bool canPickupScroll;

	/// <summary>
	/// Set when PrepareScroll starts, so the scroll reveal runs once.
	/// </summary>
	bool openedScroll;

	/// <summary>
	/// Unlike LoadStep1, this also records step 1 so that it is replayed on Initialize.
	/// </summary>
	public void ActivateSlider()
	{
        activated = true;		
        CurrentPuzzleStep = 1;
	}
    // Start is called before the first frame update
    protected override void Start()
	{
        myAudio = GetComponent<AudioSource>();

        multipleSoluitons1.Add(solution1);
        multipleSoluitons1.Add(solution2);

        multipleSoluitons2.Add(newSolution1);
        multipleSoluitons2.Add(newSolution2);

        int index = 0;

        // With no GameTokenManager instance, the first pair is used.
        if(GameTokenManager.instance != null)
		index = GameTokenManager.instance.id;
        solution = multipleSoluitons1[index];
        newSolution = multipleSoluitons2[index];

		// Entry i restores step i + 1, so the order of these calls must match the step numbers.
		puzzleStepMethods = new List<System.Action>();
		puzzleStepMethods.Add(LoadStep1);
		puzzleStepMethods.Add(LoadStep2);
		puzzleStepMethods.Add(LoadStep3);
		puzzleStepMethods.Add(LoadStep4);
		puzzleStepMethods.Add(LoadStep5);
		puzzleStepMethods.Add(LoadStep6);

        base.Start();
    }

    /// <summary>
    /// Swaps tutorial hints while the sliders are active and untouched: selecting the node shows
    /// "Sliders" (passing 5), and any other call shows "SlidersZoom" (passing 3).
    /// </summary>
    void NodeSelected(bool selected, CameraNode node)
	{
        if(selected && !sliderDone && activated)
		{
            TutorialManager.instance.DeactivateHint("SlidersZoom");
            TutorialManager.instance.RemoveIdentifier("Sliders");
            TutorialManager.instance.ActivateHint("Sliders", 5);
            Debug.Log("2");
            return;
		}
        if(!sliderDone && activated)
		{
            TutorialManager.instance.DeactivateHint("Sliders");
            TutorialManager.instance.RemoveIdentifier("SlidersZoom");
            TutorialManager.instance.ActivateHint("SlidersZoom", 3);
            Debug.Log("3");
        }
	}

	public override void Initialize()
	{
		base.Initialize();
		// Replays each reached stage in order; for example, CurrentPuzzleStep 3 runs LoadStep1,
		// LoadStep2 and LoadStep3, so the battery is shown by LoadStep2 and then hidden by
		// LoadStep3.
		for (int i = 0; i < CurrentPuzzleStep; i++)
		{
			puzzleStepMethods[i].Invoke();
		}
	}
	void LoadStep1()
	{
        activated = true;
		
	}
	void LoadStep2()
	{
		ServoSound.instance.StartServoSound(1);
		float timer = 0;
		// The loop has no yield, so it finishes within this call and leaves the door at or just
		// past 180 degrees in the same frame.
		while (timer < 180)
		{
			//Rotates a transform around the y axis (relative to parent)
			timer += 170 * Time.deltaTime;

			batteryDoor.transform.localEulerAngles = new Vector3(0, timer, 0);
		}
		isCompleted = true;
        smoke.SetActive(true);

        // Below step 3 the battery has not been taken yet, so it is shown and made pickable again.
        if (CurrentPuzzleStep < 3)
        {
            battery.enabled = true;
            battery.GetComponent<MeshRenderer>().enabled = true;
            battery.transform.GetChild(0).GetComponent<Renderer>().enabled = true;
            battery.onInteractableComplete += InteractableCompleted;
        }
        // From step 5 on, LoadStep5 sets the sliders to the second combination instead.
        if(CurrentPuzzleStep < 5)
        {
            for (int i = 0; i < solution.Length; i++)
            {
                ((IndexSliderInteractable)interactables[i]).SetIndex(solution[i]);
            }
        }

        FlickSwitchPuzzle.instance.canOpenFloppy = true;
    }

    public void EnableScroll()
	{
        canPickupScroll = true;
	}

    public void DisableScroll()
	{
        canPickupScroll = false;
        batteryDoor.transform.localEulerAngles = new Vector3(0, 0, 0);
        scroll.GetComponent<MeshRenderer>().enabled = false;
        scroll.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
        scroll.enabled = false;
	}

    void LoadStep3()
	{
        battery.GetComponent<Renderer>().enabled = false;
        battery.transform.GetChild(0).GetComponent<Renderer>().enabled = false;
    }

	void LoadStep4()
	{
        canFuse = true;
	}

	/// <summary>
	/// Restores the fuse reveal without yielding: the door goes from 180 to past 540 in one call,
	/// and the fuse meshes turn on once the angle passes 360.
	/// </summary>
	void LoadStep5()
	{
		float timer = 180;
        isCompletedAgain = true;
        while (timer < 540)
        {
            if(timer > 360 && !meshEnabled)
            {
                meshEnabled = true;
                fuse.GetComponent<MeshRenderer>().enabled = true;
                fuse.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
            }
            //Rotates a transform around the y axis (relative to parent)
			timer += 170 * Time.deltaTime;
            batteryDoor.transform.localEulerAngles = new Vector3(0,timer,0);
        }
        for (int i = 0; i < newSolution.Length; i++)
        {
            ((IndexSliderInteractable)interactables[i]).SetIndex(newSolution[i]);
        }
        // Below step 6 the fuse has not been taken, so it becomes pickable.
        if (CurrentPuzzleStep < 6)
        {
            fuse.enabled = true;
            fuse.onInteractableComplete += InteractableCompleted;
        }
    }

	void LoadStep6()
	{
        fuse.enabled = false;
        fuse.GetComponent<MeshRenderer>().enabled = false;
        fuse.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
    }

	protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
	{
		base.InteractableCompleted(isFinished, interactable);
        // Battery and fuse pickups only advance the step; any other interactable is treated as an
        // index slider.
        if(interactable is PickUpInteractable)
		{
            if(interactable == battery)
			{
                CurrentPuzzleStep = 3;
			}
            if(interactable == fuse)
			{
                CurrentPuzzleStep = 6;
            }
            return;
		}
        //This method gets called when an index slider has been switched
        //One interactable is taken as a paramater so we can check which one was changed
        TutorialManager.instance.DeactivateHint("SlidersZoom");
        TutorialManager.instance.DeactivateHint("Sliders");
        sliderDone = true;
        myNode.onNodeSelected -= NodeSelected;
        // The slider's position in interactables indexes currentIndexes and the combinations, so
        // the first three interactables must be the sliders in order.
        int index = interactables.IndexOf(interactable);

        currentIndexes[index] = ((IndexSliderInteractable)interactable).CurrentIndex;
        int completedIndex = 0;
        //Check if ALL sliders are correct
        for (int i = 0; i < solution.Length; i++)
		{
            // For example, with solution {0, 4, 1}, the indexes 0, 4 and 1 give completedIndex 3,
            // which completes the first stage.
            if (currentIndexes[i] == solution[i])
                completedIndex++;
		}
        // The three checks are independent; each completion method returns early once its own flag
        // is set, so repeated matches do nothing.
        if (completedIndex == solution.Length && activated)
            CompletePuzzle();
        //Same as above except for the second time
        completedIndex = 0;
        for (int i = 0; i < newSolution.Length; i++)
        {
            if (currentIndexes[i] == newSolution[i])
                completedIndex++;
        }
        if (completedIndex == newSolution.Length && canFuse)
            CompletePuzzleAgain();
        completedIndex = 0;
        for (int i = 0; i < scrollSolution.Length; i++)
        {
            if (currentIndexes[i] == scrollSolution[i])
                completedIndex++;
        }
        // The scroll is revealed only after EnableScroll, and only before it has been opened or
        // picked up.
        if (completedIndex == solution.Length && canPickupScroll && !scrollPickedUp && !openedScroll)
		{
            StartCoroutine(PrepareScroll());
		}

	}

    /// <summary>
    /// At 170 degrees per second, the half turn takes about 1.06 s before the scroll becomes
    /// pickable.
    /// </summary>
    IEnumerator PrepareScroll()
	{
        openedScroll = true;
        scroll.GetComponent<MeshRenderer>().enabled = true;
        scroll.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;

        openBatteryHatch.Play(GetComponent<AudioSource>());

        float angle = 0;
        while (angle < 180)
        {
            //Rotates a transform around the y axis (relative to parent)
            angle += 170 * Time.deltaTime;
            batteryDoor.transform.localEulerAngles = new Vector3(0, angle, 0);
            yield return null;
        }
        scroll.enabled = true;
        scroll.onInteractableComplete += ScrollPickedUp;
	}

	void ScrollPickedUp(bool picked, InteractableBase scroll)
	{
        scrollPickedUp = true;
        Debug.Log("DAWDAWD");
        AchievementManager.instance.Scroll1();
	}

	/// <summary>
	/// Sets the first three sliders to index 0 and clears the recorded indexes; the completion
	/// flags and CurrentPuzzleStep are left as they are.
	/// </summary>
	public void Reset()
	{

        for (int i = 0; i < solution.Length; i++)
        {
            ((IndexSliderInteractable)interactables[i]).SetIndex(0);
        }
        currentIndexes = new float[3];
    }

    //Method that does all the nessesary VFX, SFC and other stuff when the puzzle has been completed
    void CompletePuzzle()
    {

        if (isCompleted)
            return;
        // Step 2 means the battery has been revealed but not taken; picking it up moves the puzzle
        // to step 3.
        CurrentPuzzleStep = 2;
        isCompleted = true;
        smoke.SetActive(true);
        StartCoroutine(openBatteryDoor());
        ComputerPuzzle.instance.SmokeDone();
    }

    //Method that does all the nessesary VFX, SFC and other stuff when the second puzzle has been completed
    void CompletePuzzleAgain()
    {
        if (isCompletedAgain)
            return;
        // Step 5 means the fuse has been revealed; picking it up moves the puzzle to step 6.
        CurrentPuzzleStep = 5;
        isCompletedAgain = true;
        ComputerPuzzle.instance.FirstFuseDone();
        ComputerPuzzle.instance.FuseSliderDone();
        StartCoroutine(openFuseDoor());
    }

    //Code that makes the battery pop out
    IEnumerator openBatteryDoor()
    {
        battery.GetComponent<MeshRenderer>().enabled = true;
        battery.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;

        openBatteryHatch.Play(GetComponent<AudioSource>());

        float angle = 0;
        while (angle < 180)
        {
            //Rotates a transform around the y axis (relative to parent)
            angle += 170 * Time.deltaTime;
            batteryDoor.transform.localEulerAngles = new Vector3(0, angle, 0);
            yield return null;

        }

        // The battery becomes pickable only after the door has fully opened, about 1.06 s at 170
        // degrees per second.
        battery.enabled = true;
        battery.onInteractableComplete += InteractableCompleted;
    }

    //Code that makes the fuse pop out
    IEnumerator openFuseDoor()
    {
        ServoSound.instance.StartServoSound(2);
        // The door starts at 180, where the battery stage left it, and turns a further 360
        // degrees; the fuse appears about halfway, after roughly 1.06 s of about 2.1 s.
        float angle = 180;

        fuseReveal.Play(myAudio);
        while (angle < 360 + 180)
        {
            if (angle > 360 && !meshEnabled)
            {
                meshEnabled = true;
                fuse.GetComponent<MeshRenderer>().enabled = true;
                fuse.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
            }
            angle += 170 * Time.deltaTime;
            batteryDoor.transform.localEulerAngles = new Vector3(0, angle, 0);
            yield return null;

        }

        fuse.enabled = true;
        fuse.onInteractableComplete += InteractableCompleted;
    }

    //Method that makes the puzzle advance the CurrentPuzzleStep to 4
    public void canPickUpFuse()
    {
        // Unlocks the second combination; the fuse itself appears only after that combination is
        // entered.
        CurrentPuzzleStep = 4;
        canFuse = true;
    }
}
