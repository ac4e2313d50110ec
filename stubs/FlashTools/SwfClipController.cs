// Replacement for FlashTools' clip controller: plays the SwfClip on its object frame by frame from
// Update at the clip asset's frame rate, once or looping, forward or backward.
using System;
using UnityEngine;

namespace FTRuntime
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(SwfClip))]
    public class SwfClipController : MonoBehaviour
    {
        /// <summary>
        /// Only Forward exists here, whereas FlashTools also offers Backward. The backward branches
        /// of Rewind and NextFrame, which start from the last frame and step with ToPrevFrame, are
        /// therefore never taken.
        /// </summary>
        public enum PlayModes { Forward }
        public enum LoopModes { Once, Loop }

        // Raised when playing stops: at the end of a clip played once, or by Stop.
        public event Action<SwfClipController> OnStopPlayingEvent;

        public bool autoPlay = true;
        public float rateScale = 1f;
        public bool useUnscaledDt;
        public PlayModes playMode = PlayModes.Forward;
        public LoopModes loopMode = LoopModes.Once;

        SwfClip _clip;
        bool _isPlaying;
        float _tickTimer;

        public SwfClip clip
        {
            get
            {
                if (!_clip) _clip = GetComponent<SwfClip>();
                return _clip;
            }
        }

        public bool isPlaying
        {
            get { return _isPlaying; }
        }

        public bool isStopped
        {
            get { return !_isPlaying; }
        }

        public void Play(bool rewind)
        {
            _isPlaying = true;
            _tickTimer = 0f;
            if (rewind) Rewind();
        }

        public void Stop(bool rewind)
        {
            bool wasPlaying = _isPlaying;
            _isPlaying = false;
            _tickTimer = 0f;
            if (rewind) Rewind();
            if (wasPlaying && OnStopPlayingEvent != null) OnStopPlayingEvent(this);
        }

        public void Rewind()
        {
            if (!clip) return;
            if (playMode == PlayModes.Forward) clip.ToBeginFrame();
            else clip.ToEndFrame();
        }

        void OnEnable()
        {
            if (autoPlay) Play(false);
        }

        void Update()
        {
            if (!_isPlaying || !clip) return;
            float dt = useUnscaledDt ? Time.unscaledDeltaTime : Time.deltaTime;
            float frameTime = 1f / Mathf.Max(clip.frameRate * rateScale, 0.0001f);
            _tickTimer += dt;
            while (_isPlaying && _tickTimer >= frameTime)
            {
                _tickTimer -= frameTime;
                NextFrame();
            }
        }

        void NextFrame()
        {
            bool moved = playMode == PlayModes.Forward ? clip.ToNextFrame() : clip.ToPrevFrame();
            if (moved) return;
            if (loopMode == LoopModes.Loop) Rewind();
            else Stop(false);
        }
    }
}
