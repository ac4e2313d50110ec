// Stand-in for Endless Book's book component (renderer): keeps the book's state and open pages and
// runs state changes and page turns over their animation time, advanced frame by frame from
// Update; a page turn can be held at a point of its animation and let go again.
using UnityEngine;

namespace echo17.EndlessBook
{
    public class EndlessBook : MonoBehaviour
    {
        public enum StateEnum { ClosedFront, OpenFront, OpenMiddle, OpenBack, ClosedBack }

        public delegate void StateChangedDelegate(StateEnum fromState, StateEnum toState, int pageNumber);

        [SerializeField] StateEnum currentState = StateEnum.ClosedFront;
        // The left page of the open spread (1, 3, 5, ...); the right page is the next one.
        [SerializeField] int currentPageNumber = 1;
        [SerializeField] int lastPageNumber = 10;

        class Turn
        {
            public bool isPageTurn;
            public StateEnum fromState;
            public StateEnum toState;
            public int toPage;
            public float duration;
            public float elapsed;
            public bool held;
            public StateChangedDelegate onCompleted;
        }

        Turn running;

        public bool IsTurningPages { get { return running != null && running.isPageTurn; } }

        // Ignored while another state change or page turn is running.
        public void SetState(StateEnum toState, float animationTime = 1f, StateChangedDelegate onCompleted = null)
        {
            if (running != null) return;
            Begin(false, toState, currentPageNumber, animationTime, onCompleted);
        }

        // Opens, turns a page or closes toward the back; false when nothing can be turned.
        public bool TurnForward(float time, StateChangedDelegate onCompleted = null)
        {
            if (running != null) return false;
            switch (currentState)
            {
                case StateEnum.ClosedFront:
                    Begin(false, StateEnum.OpenFront, currentPageNumber, time, onCompleted);
                    return true;
                case StateEnum.OpenFront:
                    Begin(false, StateEnum.OpenMiddle, currentPageNumber, time, onCompleted);
                    return true;
                case StateEnum.OpenMiddle:
                    if (currentPageNumber + 2 <= lastPageNumber)
                        Begin(true, StateEnum.OpenMiddle, currentPageNumber + 2, time, onCompleted);
                    else
                        Begin(false, StateEnum.OpenBack, currentPageNumber, time, onCompleted);
                    return true;
                case StateEnum.OpenBack:
                    Begin(false, StateEnum.ClosedBack, currentPageNumber, time, onCompleted);
                    return true;
                default:
                    return false;
            }
        }

        // Mirror of TurnForward toward the front.
        public bool TurnBackward(float time, StateChangedDelegate onCompleted = null)
        {
            if (running != null) return false;
            switch (currentState)
            {
                case StateEnum.ClosedBack:
                    Begin(false, StateEnum.OpenBack, currentPageNumber, time, onCompleted);
                    return true;
                case StateEnum.OpenBack:
                    Begin(false, StateEnum.OpenMiddle, currentPageNumber, time, onCompleted);
                    return true;
                case StateEnum.OpenMiddle:
                    if (currentPageNumber - 2 >= 1)
                        Begin(true, StateEnum.OpenMiddle, currentPageNumber - 2, time, onCompleted);
                    else
                        Begin(false, StateEnum.OpenFront, currentPageNumber, time, onCompleted);
                    return true;
                case StateEnum.OpenFront:
                    Begin(false, StateEnum.ClosedFront, currentPageNumber, time, onCompleted);
                    return true;
                default:
                    return false;
            }
        }

        // How far the running animation is, 0 to 1; 0 when none runs.
        public float GetNormalizedAnimationTime()
        {
            if (running == null || running.duration <= 0f) return 0f;
            return Mathf.Clamp01(running.elapsed / running.duration);
        }

        // Holds a running page turn at the given point (0 to 1) until FinishTurning.
        public void TurnPageFrame(float normalizedTime, int direction)
        {
            if (!IsTurningPages) return;
            running.held = true;
            running.elapsed = Mathf.Clamp01(normalizedTime) * running.duration;
        }

        // Lets a held page turn run on to its end.
        public void FinishTurning()
        {
            if (running != null) running.held = false;
        }

        void Begin(bool isPageTurn, StateEnum toState, int toPage, float time, StateChangedDelegate onCompleted)
        {
            running = new Turn
            {
                isPageTurn = isPageTurn,
                fromState = currentState,
                toState = toState,
                toPage = toPage,
                duration = Mathf.Max(0f, time),
                onCompleted = onCompleted
            };
            if (running.duration <= 0f) Complete();
        }

        void Update()
        {
            if (running == null || running.held) return;
            running.elapsed += Time.deltaTime;
            if (running.elapsed >= running.duration) Complete();
        }

        void Complete()
        {
            Turn done = running;
            running = null;
            currentState = done.toState;
            currentPageNumber = done.toPage;
            if (done.onCompleted != null) done.onCompleted(done.fromState, done.toState, currentPageNumber);
        }
    }
}
