using UnityEngine;

    /// <summary>
    /// Moves an object between two local positions as it is dragged along a screen direction.
    /// lerpValue is the target fraction from 0 to 1, and currentValue eases toward it each frame
    /// and sets the position. The interactable completes when currentValue comes within 0.2 of
    /// goalValue, or when the drag is released with the target above 0.6. After a completion or a
    /// release, the target resets to 0 and dragging stays locked until the object has eased back
    /// below 0.01.
    /// </summary>
    public class DiaSlideInteractable : DragInteractable{
        public Vector3 currentDisplacement;
        public Vector3 minimalDisplacement;
        public Vector3 maximumDisplacement;

        [SerializeField] protected float openSpeed = 8f;

        public Vector2 moveDirection;

        [SerializeField] protected float goalValue;
        [SerializeField] private AudioEvent clickAudio;

        [SerializeField] private bool turnOffCollider;

        protected float lerpValue;
        protected float currentValue;

        /// <summary>
        /// Start reads the second AudioSource by index, so the object needs at least two.
        /// </summary>
        private AudioSource myAudio;
        private AudioSource myAudio2;

        protected override void Awake() {
            base.Awake();
        }

        public override void Initialize() {
            base.Initialize();
            // Restores a completed state at the end that matches goalValue: a goal of 1 puts it at
            // maximumDisplacement, and any other goal puts it at minimalDisplacement.
            if(MyCurrentState == CurrentState.Completed) {
                lerpValue = 1;
                currentValue = 1;

                if(goalValue == 1) {
                    transform.localPosition = maximumDisplacement;
                } else {
                    transform.localPosition = minimalDisplacement;
                }

                IsFinished = true;
            }
        }

        protected override void Start() {
            base.Start();

            myAudio = GetComponent<AudioSource>();
            myAudio2 = GetComponents<AudioSource>()[1];
            // Fraction of the way from minimum to maximum; for example, a currentDisplacement
            // halfway along gives 0.5.
            lerpValue = currentValue = (Vector3.Distance(currentDisplacement, minimalDisplacement) / Vector3.Distance(maximumDisplacement, minimalDisplacement));
        }

        protected override void Update() {
            base.Update();

            // Dragging unlocks again only after the object has eased back almost to its minimum.
            if(currentValue < 0.01f && !canBeInteractedWith ) {
                canBeInteractedWith = true;
            }

            if(IsInteracting && canBeInteractedWith) {

                Vector2 finalPosition = InputProcessor.instance.GetDeltaPosition();

                // Normalising by screen size makes the drag independent of resolution. With
                // openSpeed 8, dragging a quarter of the screen width along moveDirection (1,0)
                // adds 2, which is clamped to 1.
                finalPosition.x /= Screen.width;
                finalPosition.y /= Screen.height;

                lerpValue = Mathf.Clamp(lerpValue + (Vector2.Dot(finalPosition, moveDirection) * openSpeed), 0, 1);
                
            }

            // Exponential easing: at 60 frames per second each frame closes about a sixth of the
            // remaining gap.
            currentValue += (lerpValue - currentValue) * (10 * Time.deltaTime);

            if (myAudio) {
                // The slide sound's volume and pitch follow how far currentValue still lags behind
                // the target; pitch stays between 0.65 and 1.5.
                myAudio.volume = Mathf.Clamp01(Mathf.Abs(lerpValue - currentValue) * (6 * Time.deltaTime) * 50f);
                myAudio.pitch = Mathf.Clamp(Mathf.Abs(lerpValue - currentValue) * (4 * Time.deltaTime) * 5f, 0.65f, 1.5f);
            }

            transform.localPosition = Vector3.Lerp(minimalDisplacement, maximumDisplacement, currentValue);

            // For example, with goalValue 1 this fires once currentValue passes 0.8.
            if (canBeInteractedWith && currentValue > goalValue - 0.2f && currentValue < goalValue + 0.2f) {
                CompleteInteractable(false, this);
                transform.localPosition = minimalDisplacement + (currentValue * (maximumDisplacement - minimalDisplacement));
                clickAudio.Play(myAudio2);

                // Resetting the target makes the object ease back toward its minimum, and the lock
                // stops dragging until it gets there.
                lerpValue = 0;
                canBeInteractedWith = false;

                if (turnOffCollider) {
                    GetComponent<Collider>().enabled = false;
                }
            }

        }

        public float GetCurrentValue() {
            return currentValue;
        }

        protected override void Interact(Vector2 position) {
            if (!IsFinished) {
                base.Interact(position);
                // The current position is recorded only while the interactable is unfinished.
                currentDisplacement = transform.localPosition;
            }

            if (myAudio) {
                myInteractAudio.Play(myAudio);
            }

            if (myAudio) {
                // Mutes the slide sound until Update sets its volume from the lag again.
                myAudio.volume = 0;

            }
        }

        protected override void StopInteraction(Vector2 position) {
            base.StopInteraction(position);

            // Releasing past 0.6 completes it even outside the goal window.
            if(lerpValue > 0.6f) {
                CompleteInteractable(false, this);
                transform.localPosition = minimalDisplacement + (currentValue * (maximumDisplacement - minimalDisplacement));
                clickAudio.Play(myAudio);

                if (turnOffCollider) {
                    GetComponent<Collider>().enabled = false;
                }
            }

            // Every release resets the target and locks dragging until the object returns below
            // 0.01.
            lerpValue = 0;
            canBeInteractedWith = false;
        }
    }
