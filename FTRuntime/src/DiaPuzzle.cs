/*
 * Drives a slide viewer behind opening doors. Open arms the doors, and Update starts the opening
 * once the camera faces the right way. The opening lights the slides and starts a random emission
 * flicker on the current slide. Interactable 0 cycles through the slides: FlickerDia runs only
 * while switchDia is null, and SwitchDia slides the current slide out and the next one in.
 * Interactable 1, a holder, is live only while slide 1 is showing. CurrentPuzzleStep records
 * progress, and Initialize replays LoadStep1 and LoadStep2 to restore it.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

    public class DiaPuzzle : PuzzleBase{
        [SerializeField] private List<Transform> dias;
        [SerializeField] private AudioEvent slideAudio;
        private AudioSource myAudio;
        /// <summary>
        /// Index of the slide currently shown; SwitchDia advances it and wraps it around
        /// dias.Count.
        /// </summary>
        private int diaIndex;

        /// <summary>
        /// Emission colour read from the first slide in Start; all brightness changes are multiples
        /// of it.
        /// </summary>
        private Color baseColor;

        /// <summary>
        /// Non-null while a slide change is running; FlickerDia stops and new switch requests are
        /// ignored until it clears.
        /// </summary>
        private Coroutine switchDia;

        int placed;

        [SerializeField] private Transform leftDoor, rightDoor, sliderDoor;

        /// <summary>
        /// canOpen is set once the doors are armed; opened makes the door sequence start only once.
        /// </summary>
        private bool canOpen;
        private bool opened;

        [SerializeField] private AudioEvent open;
        [SerializeField] private AudioEvent hatchUnlocked;

    public void Open() {
        // Returns early once armed or opened, so the unlock sound plays only the first time.
        if (canOpen || opened)
            return;

        leftDoor.gameObject.SetActive(true);
        rightDoor.gameObject.SetActive(true);
        sliderDoor.gameObject.SetActive(true);

        hatchUnlocked.Play(myAudio);

        canOpen = true;
    }
    private void Update() {
        // Watches the camera direction each frame after arming; the first frame it passes the
        // dot-product test starts the opening and sets opened so it does not repeat.
        if (canOpen && !opened) {
            if(Vector3.Dot(Camera.main.transform.forward, Quaternion.Euler(leftDoor.transform.forward) * Vector3.right) < -0.8f) {
                if (Vector3.Dot(Camera.main.transform.forward, Quaternion.Euler(leftDoor.transform.forward) * Vector3.right) < -0.25f) {
                    opened = true;
                    StartCoroutine(OpenDoor());
                }
            }

        }
    }

    private IEnumerator OpenDoor() {
            open.Play(myAudio);

            // Saved step 1 makes Initialize replay LoadStep1.
            CurrentPuzzleStep = 1;

            leftDoor.gameObject.SetActive(true);
            rightDoor.gameObject.SetActive(true);
            sliderDoor.gameObject.SetActive(true);

            Sequence s = DOTween.Sequence();

            // Both doors slide apart over 3 seconds. At the 1-second mark the slider door starts
            // moving down and shrinking in Y over 2 seconds.
            s.Append(leftDoor.DOLocalMoveX(0.145f, 3f).SetEase(Ease.OutQuad));
        s.Join(rightDoor.DOLocalMoveX(-0.147f, 3f).SetEase(Ease.OutQuad));

        s.Insert(1f, sliderDoor.DOLocalMoveY(-0.17f, 2f).SetEase(Ease.OutQuad));
        s.Join(sliderDoor.DOScaleY(0.4f, 2f).SetEase(Ease.OutQuad));


        // Waits on the tween's first second before lighting the slides.
        yield return new WaitForSeconds(1f);
            rightDoor.GetChild(0).gameObject.SetActive(false);


            // Slides 0 and 5 use their second material for emission, matching the materialIndex
            // choice in FlickerDia.
            dias[0].GetComponent<Renderer>().materials[1].EnableKeyword("_EMISSION");
            dias[5].GetComponent<Renderer>().materials[1].EnableKeyword("_EMISSION");

            dias[0].GetComponent<Renderer>().materials[1].SetColor("_EmissionColor", baseColor * 3);
            dias[5].GetComponent<Renderer>().materials[1].SetColor("_EmissionColor", baseColor * 3);

            dias[4].GetChild(0).GetComponent<Renderer>().materials[0].SetColor("_EmissionColor", baseColor * 3);



            StartCoroutine(FlickerDia());
        }

        protected override void Start() {
            // The step methods are registered before base.Start runs, and their order maps to
            // CurrentPuzzleStep 1 and 2.
            puzzleStepMethods = new List<Action>();
            puzzleStepMethods.Add(LoadStep1);
            puzzleStepMethods.Add(LoadStep2);

            base.Start();
            baseColor = dias[diaIndex].GetComponent<Renderer>().material.GetColor("_EmissionColor");

            myAudio = GetComponent<AudioSource>();
        }

        public override void Initialize() {
            base.Initialize();

            // Replays every step up to the saved one; for example, step 2 runs LoadStep1 and then
            // LoadStep2.
            for (int i = 0; i < CurrentPuzzleStep; i++) {
                puzzleStepMethods[i].Invoke();
            }
        }

        private void LoadStep1() {
            // Restores the opened state without animation: it marks this door as done in
            // ComputerPuzzle, hides the door objects and relights the slides.
            ComputerPuzzle.instance.doorsDoneList[1] = true;
            opened = true;
            leftDoor.gameObject.SetActive(false);
            rightDoor.gameObject.SetActive(false);
            sliderDoor.gameObject.SetActive(false);

            dias[0].GetComponent<Renderer>().materials[1].EnableKeyword("_EMISSION");
            dias[5].GetComponent<Renderer>().materials[1].EnableKeyword("_EMISSION");

            dias[0].GetComponent<Renderer>().materials[1].SetColor("_EmissionColor", baseColor * 3);
            dias[5].GetComponent<Renderer>().materials[1].SetColor("_EmissionColor", baseColor * 3);

            dias[4].GetChild(0).GetComponent<Renderer>().materials[0].SetColor("_EmissionColor", baseColor * 3);

            StartCoroutine(FlickerDia());

        }

        private void LoadStep2() {
            interactables[1].GetComponent<MeshRenderer>().enabled = true;

            // Counts the holder as placed, as the live placement does.
            placed++;
        }

        protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
            base.InteractableCompleted(isFinished, interactable);
            // Placing the holder (index 1) saves step 2 and detaches its child briefly.
            if (interactables.IndexOf(interactable) == 1) {

                CurrentPuzzleStep = 2;

                placed++;

                StartCoroutine(DelayHolder(interactable.transform));
                
            }

            // Switch requests made while a slide change is running are dropped.
            if(switchDia == null) {
                if (interactable == interactables[0]) {
                    // Switching from slide 0 to slide 1 turns the holder on at the end of the
                    // switch. Any other switch first turns it off and unsubscribes it, so the
                    // subscription added in SwitchDia is removed before it could be added again.
                    if (diaIndex == 0) {
                        switchDia = StartCoroutine(SwitchDia(turnOnInteractable: true));

                    } else {
                        interactables[1].enabled = false;
                        interactables[1].onInteractableComplete -= InteractableCompleted;

                        switchDia = StartCoroutine(SwitchDia());
                    }

                }
            }
        }

        /// <summary>
        /// For half a second the holder's first child follows this puzzle's transform instead of
        /// the slide, then it is reparented back.
        /// </summary>
        private IEnumerator DelayHolder(Transform dia) {
            Transform holder = dia.GetChild(0);

            holder.SetParent(transform);

            yield return new WaitForSeconds(0.5f);
            holder.SetParent(dia);
        }

        private IEnumerator FlickerDia() {
            // The material slot is chosen once for the slide that is current when the flicker
            // starts.
            int materialIndex = 0;
            if(diaIndex == 0 || diaIndex == 5) {
                materialIndex = 1;
            }

            while (switchDia == null ) {
                // The emission multiplier ranges from 1.8 to 2.6, and it changes every 0.05 to 0.1
                // seconds.
                float value = UnityEngine.Random.Range(-0.2f, 0.6f);
                dias[diaIndex].GetComponent<Renderer>().materials[materialIndex].SetColor("_EmissionColor", baseColor * (2 + value));

                yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.1f));
            }
        }

        /// <summary>
        /// At the default speed of 2.5, each half of the switch takes 0.4 seconds. Vector3.Lerp
        /// clamps t, so the last frame lands exactly on the end position.
        /// </summary>
        private IEnumerator SwitchDia(float speed = 2.5f, bool turnOnInteractable = false) {
            slideAudio.Play(myAudio);

            float timer = 0;

            Vector3 startPos = dias[diaIndex].transform.localPosition;
            Vector3 endPos = new Vector3(-0.04219f, -0.2567f, 0.0481f);

            while(timer < 1 ) {
                timer += Time.deltaTime * speed;

                dias[diaIndex].transform.localPosition = Vector3.Lerp(startPos, endPos, timer);

                yield return null;
            }

            // Wraps to the first slide; with six slides, index 5 becomes 0.
            diaIndex = (diaIndex+1) % dias.Count;

            startPos = dias[diaIndex].transform.localPosition;
            endPos = new Vector3(-0.04219f, -0.0171f, 0.048f);

            timer = 0;

            while (timer < 1) {
                timer += Time.deltaTime * speed;

                dias[diaIndex].transform.localPosition = Vector3.Lerp(startPos, endPos, timer);

                yield return null;
            }

            // Cleared before the new flicker starts, because FlickerDia's loop only runs while
            // this is null.
            switchDia = null; 

            StartCoroutine(FlickerDia());

            if (turnOnInteractable) {
                interactables[1].enabled = true;
                interactables[1].onInteractableComplete += InteractableCompleted;
            }
        }

    
    }
