/*
 * Runs a radio puzzle driven by a draggable tuning knob. Dragging changes a 0–1 value, which is
 * smoothed each frame and moves the knob's visual. CheckSong matches that value against fixed dial
 * positions to pick one of four songs or a separate narrow Harvey spot. A match starts
 * ShowSequence, which plays the clip in step with a running timer and spawns the song's four
 * letters as falling text. A linked RadioSlideInteractable shares the same value through
 * SetLerpValue and CheckSong. OnlyFamilyTune can lock the radio into a fixed sequence with extra
 * letters on a second, small radio.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

public class RadioInteractable : DragInteractable
{
    /// <summary>
    /// currentDisplacement is recorded on each drag start. The visual is placed between
    /// minimalDisplacement and maximumDisplacement by the smoothed value.
    /// </summary>
    public Vector3 currentDisplacement;
    public Vector3 minimalDisplacement;
    public Vector3 maximumDisplacement;
    /// <summary>
    /// Each frame the drag delta is projected onto this direction, so only motion along it turns
    /// the dial.
    /// </summary>
    public Vector2 moveDirection;
    [SerializeField] protected float openSpeed = 8f;
    [SerializeField] protected float goalValue;
    [SerializeField] bool turnOffCollider;
    protected float lerpValue;
    protected float currentValue;

    [SerializeField] private Transform visual;
    [SerializeField] private Transform smallRadio;

    /// <summary>
    /// Dial positions in 0–1 where each song is picked, within ±0.05. Start swaps in the Alt set
    /// when the token id is 1.
    /// </summary>
    private float valueSong1 = 0.5f;
    private float valueSong2 = 0.08f;
    private float valueSong3 = 0.365f;
    private float valueSong4 = 0.9f;

    private float valueSong1Alt = 0.19f;
    private float valueSong2Alt = 0.99f;
    private float valueSong3Alt = 0.75f;
    private float valueSong4Alt = 0.44f;
    
    /// <summary>
    /// ShowSequence and ExtraShow read characters 0 to 3, so every sequence must be at least four
    /// characters long.
    /// </summary>
    string song1 = "AGAB";
    string song2 = "CDEG";
    string song3 = "EDEC";
    string song4 = "BAGA";
    string song5 = "FGDC";
    string song6 = "    ";

    /// <summary>
    /// Uses a ±0.005 window, ten times narrower than the songs, and is tested only after all four
    /// song windows miss.
    /// </summary>
    private float valueSongHarvey = 0.62f;

    public Vector3 minimalDisplacementindicator;
    public Vector3 maximumDisplacementindicator;
    [SerializeField] private GameObject letterPrefab;
    /// <summary>
    /// Holds the running ShowSequence so that a new match, the off branch or OnlyFamilyTune can
    /// stop it first.
    /// </summary>
    Coroutine letter;
    /// <summary>
    /// The loop condition for ShowSequence and ExtraShow. Clearing it ends a loop only at its next
    /// check, after the current cycle of letters.
    /// </summary>
    bool isOn;

    string currentSequence;

    [SerializeField] private RadioSlideInteractable indicator;

    /// <summary>
    /// myAudio plays the picked song. otherAudio, the second AudioSource, plays a looping
    /// background whose volume CheckSong sets against myAudio's.
    /// </summary>
    private AudioSource myAudio;
    private AudioSource otherAudio;
    
    /// <summary>
    /// Stops CheckSong, which runs every dragged frame, from restarting the same song. It is
    /// cleared when the value leaves all windows.
    /// </summary>
    private string lastSequence = "";

    [SerializeField] private AudioClip Housetrack;
    [SerializeField] private AudioClip FamilyJazztune;
    [SerializeField] private AudioClip WhiteDoorDiscoTrack;
    [SerializeField] private AudioClip TPWPianoMainTheme;
    [SerializeField] private AudioClip harveyTheme;
    [SerializeField] private AudioMixer music;
    [SerializeField] private Camera2DView myView;

    private float lastValue;

    List<AudioClip> musicThemes = new List<AudioClip>();

    /// <summary>
    /// Seconds since the first Update. ShowSequence seeks each new clip to timer modulo its length,
    /// so retuning resumes as if the song never stopped.
    /// </summary>
    float timer;

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// While set by OnlyFamilyTune, dragging and song matching are ignored and the mixer volume is
    /// left alone.
    /// </summary>
    bool overrideOn = false;
    private int idVersion = 0;
    bool harveyOn;
    /// <summary>
    /// Non-null while an ExtraShow is running, so OnlyFamilyTune does not start a second one.
    /// </summary>
    Coroutine smallLetters;
    bool workingMixer = true;

    public override void Initialize()
    {
        base.Initialize();
        
    }

    protected override void Start()
    {
        // Subscribed before base.Start so the first view change after Start is handled.
        CameraManager2D.instance.onViewChanged += CheckView;

        if (GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        if (idVersion == 1)
        {
            valueSong1 = valueSong1Alt;
            valueSong2 = valueSong2Alt;
            valueSong3 = valueSong3Alt;
            valueSong4 = valueSong4Alt;
        }

        base.Start();
        lerpValue = currentValue = 0f;
        myAudio = GetComponent<AudioSource>();
        // Needs at least two AudioSources on this object, or indexing [1] throws.
        otherAudio = GetComponents<AudioSource>()[1];
        
        // Insertion order must match song1 to song4, since CheckSong picks clips by index 0 to 3.
        musicThemes.Add(Housetrack);
        musicThemes.Add(FamilyJazztune);
        musicThemes.Add(WhiteDoorDiscoTrack);
        musicThemes.Add(TPWPianoMainTheme);

        // The background loop starts silent; CheckSong raises it once myAudio fades down.
        myInteractAudio.Play(otherAudio, 0);
        otherAudio.volume = 0f;
        otherAudio.loop = true;
    }

    public void DisableMixer()
    {
        workingMixer = false;
    }
    
    /// <summary>
    /// Fades both sources to 0.35 over 0.5 s when the camera shows this radio's view, and to 0 over
    /// 1 s otherwise.
    /// </summary>
    private void CheckView(Camera2DView view)
    {
        if (view == myView)
        {
            myAudio.DOFade(0.35f, 0.5f);
            otherAudio.DOFade(0.35f, 0.5f);
        }
        else
        {
            myAudio.DOFade(0f, 1f);
            otherAudio.DOFade(0f, 1f);
        }
        
        // The stored music volume is parsed as a linear gain and turned into decibels with
        // 20·log10. In this view the gain is multiplied by 0.0001, which lowers the music by 80 dB
        // (volume 1 gives -80 dB) so the radio stands out. Elsewhere volume 1 gives 0 dB and 0.5
        // about -6 dB.
        if (!overrideOn && workingMixer && Serializer.instance.GetSetting("MusicVolume") != null)
        {
            float volume = float.Parse(Serializer.instance.GetSetting("MusicVolume").ToString());
            if (view == myView)
            {
                music.SetFloat("MusicVolume", Mathf.Log10((0.0001f) * volume) * 20);
            }
            else if (Serializer.instance != null && Serializer.instance.GetSetting("MusicVolume") != null)
            {
                music.SetFloat("MusicVolume", Mathf.Log10(volume) * 20);
            }
        }
    }

    /// <summary>
    /// Called by the linked slider so both controls share one target value. The smoothing in Update
    /// then catches up to it.
    /// </summary>
    public void SetLerpValue(float lerpValue)
    {
        this.lerpValue = lerpValue;
    }

    protected override void Update()
    {
        timer += Time.deltaTime;
        base.Update();
        if (IsFinished) return;

        if (IsInteracting)
        {
            // Dividing by screen size makes a drag across the full width or height worth 1 before
            // openSpeed. With speed 8, an eighth of the screen covers the whole 0–1 range.
            Vector2 delta = InputProcessor.instance.GetDeltaPosition();
            delta.x /= Screen.width;
            delta.y /= Screen.height;
            lerpValue = Mathf.Clamp(lerpValue + Vector2.Dot(delta, this.moveDirection) * openSpeed, 0f, 1f);
            
            // Keeps the slider in step while the knob is dragged.
            indicator.SetLerpValue(lerpValue);
        }
         
        // Moves currentValue toward lerpValue by 20·deltaTime of the gap each frame. At 60 fps
        // that is about a third of the gap per frame.
        currentValue +=  (lerpValue - currentValue) * (20 * Time.deltaTime);

        lastValue = currentValue;

        visual.localPosition = Vector3.Lerp(this.minimalDisplacement, this.maximumDisplacement, currentValue);

        // Songs are matched here only while the knob is dragged; the slider calls CheckSong itself
        // while it is dragged.
        if (IsInteracting)
        {
            CheckSong();    
        }
    }
    
    public float GetCurrentValue() {
        return currentValue;
    }

    protected override void Interact(Vector2 position)
    {
        if (overrideOn)
        {
            return;
        }

        // Clearing isOn lets a running ShowSequence end after its current cycle when a new drag
        // starts.
        isOn = false;

        if (IsFinished)
        {
            return;
        }

        base.Interact(position);
        
        currentDisplacement = this.transform.localPosition;
    }
    
    /// <summary>
    /// Tests the smoothed value against each window in order, so the first match wins. For example,
    /// currentValue 0.47 with valueSong1 0.5 gives 0.42 &lt; 0.5 &lt; 0.52, so song1 is picked. A
    /// new match stops the old letter coroutine, sets the sequence and clip, and starts
    /// ShowSequence, which plays the clip.
    /// </summary>
    public void CheckSong()
    {
        if (overrideOn)
        {
            return;
        }

        // Reset every call and set only inside the Harvey window. StopInteraction reads it to
        // decide whether to deactivate Harvey.
        harveyOn = false;
        
        if (valueSong1 > currentValue - 0.05f && valueSong1 < currentValue + 0.05f)
        {
            // Only a change of song restarts playback. Staying in the same window on later frames
            // does nothing.
            if (lastSequence != song1)
            {
                if (letter != null)
                {
                    StopCoroutine(letter);
                }

                currentSequence = lastSequence = song1;
                isOn = true;
                myAudio.clip = musicThemes[0];

                if (isOn)
                {
                    letter = StartCoroutine(ShowSequence());

                }
            }
        }
        else if (valueSong2 > currentValue - 0.05f && valueSong2 < currentValue + 0.05f)
        {
            if (lastSequence != song2)
            {
                if (letter != null)
                {
                    StopCoroutine(letter);
                }
                
                currentSequence = lastSequence = song2;
                isOn = true;
                myAudio.clip = musicThemes[1];

                if (isOn)
                {
                    letter = StartCoroutine(ShowSequence());
                }
            }
        }
        else if (valueSong3 > currentValue - 0.05f && valueSong3 < currentValue + 0.05f)
        {
            if (lastSequence != song3)
            {
                if (letter != null)
                {
                    StopCoroutine(letter);
                }
                
                currentSequence = lastSequence = song3;
                isOn = true;
                myAudio.clip = musicThemes[2];

                if (isOn)
                {
                    letter = StartCoroutine(ShowSequence());
                }
            }
        }
        else if (valueSong4 > currentValue - 0.05f && valueSong4 < currentValue + 0.05f)
        {
            if (lastSequence != song4)
            {
                if (letter != null)
                {
                    StopCoroutine(letter);
                }
                
                currentSequence = lastSequence = song4;
                isOn = true;
                myAudio.clip = musicThemes[3];

                if (isOn)
                {
                    letter = StartCoroutine(ShowSequence());
                }
            }
        }
        else if (valueSongHarvey > currentValue - 0.005f && valueSongHarvey < currentValue + 0.005f)
        {
            // Set before the lastSequence check, so it stays true on every frame inside this
            // window, not just the first.
            harveyOn = true;
            
            if (lastSequence != song6)
            {
                // Needs a RoseOldPuzzle in the scene, or this call fails on null.
                FindObjectOfType<RoseOldPuzzle>().ActivateHarvey();

                if (letter != null)
                {
                    StopCoroutine(letter);
                }
                
                currentSequence = lastSequence = song6;
                isOn = true;
                myAudio.clip = harveyTheme;

                if (isOn)
                {
                    letter = StartCoroutine(ShowSequence());
                }
            }
        }
        else
        {
            // Outside every window: stop the letters, fade the song out over 0.5 s and clear
            // lastSequence, so returning to any window restarts it.
            isOn = false;

            if (letter != null)
            {
                StopCoroutine(letter);

            }
            
            // Kills running fades first so an earlier fade-in cannot fight this fade-out.
            myAudio.DOKill();
            myAudio.DOFade(0f, 0.5f);

            lastSequence = "";
        }
        
        // Crossfades the background against the song. At song volume 0 it is 0.6; at 0.35 it gives
        // 0.6 − 0.63, clamped to 0.
        otherAudio.volume = Mathf.Clamp01(0.6f - myAudio.volume * 1.80f);
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        // Runs one final match on release so the result of the last drag frame is applied.
        CheckSong();

        
        if (!harveyOn)
        {
            FindObjectOfType<RoseOldPuzzle>().DeactivateHarvey();
        }
    }

    /// <summary>
    /// Unless overridden, plays the clip from the timer position and fades it to 0.35. Each loop
    /// then spawns the four characters at x -2.5, -2, -1.5 and -1. Each letter grows from half
    /// scale and falls to y -4 over 5 s. One cycle takes 0.2 + 3·0.5 + 3.3 = 5 s, or 3.2 s with the
    /// override. currentSequence is read each time, so a change mid-cycle shows in the next letter.
    /// </summary>
    IEnumerator ShowSequence()
    {
        if (!overrideOn)
        {
            // The modulo keeps the seek inside the clip: with a 120 s clip and timer 250 s,
            // playback starts at 10 s.
            myAudio.time = timer % myAudio.clip.length;
            myAudio.Play();
        
            myAudio.DOKill();
            myAudio.DOFade(0.35f, 0.5f);
        }

        while (isOn)
        {
            yield return new WaitForSeconds(0.2f);
            GameObject letter = Instantiate(letterPrefab, transform);
            letter.transform.localPosition = new Vector3(-2.5f, 1f, 0f);
            letter.transform.DOLocalMoveY(-4f, 5f);
            Vector3 originalScale = letter.transform.localScale;
            letter.transform.localScale *= 0.5f;
            letter.transform.DOScale(originalScale, 0.5f).SetEase(Ease.OutBounce);
            letter.GetComponent<TMP_Text>().text = currentSequence.Substring(0, 1);

            // Each letter is destroyed 5 s after it appears, when its 5 s fall ends.
            StartCoroutine(DestroyLater(letter));
            yield return new WaitForSeconds(0.5f);
            letter = Instantiate(letterPrefab, transform);
            letter.transform.localPosition = new Vector3(-2f, 1f, 0f);
            letter.transform.DOLocalMoveY(-4f, 5f);
            letter.transform.localScale *= 0.5f;
            letter.transform.DOScale(originalScale, 0.5f).SetEase(Ease.OutBounce);
            letter.GetComponent<TMP_Text>().text = currentSequence.Substring(1, 1);

            StartCoroutine(DestroyLater(letter));
            yield return new WaitForSeconds(0.5f);
            letter = Instantiate(letterPrefab, transform);
            letter.transform.localPosition = new Vector3(-1.5f, 1f, 0f);
            letter.transform.DOLocalMoveY(-4f, 5f);
            letter.transform.localScale *= 0.5f;
            letter.transform.DOScale(originalScale, 0.5f).SetEase(Ease.OutBounce);
            letter.GetComponent<TMP_Text>().text = currentSequence.Substring(2, 1);

            StartCoroutine(DestroyLater(letter));
            yield return new WaitForSeconds(0.5f);
            letter = Instantiate(letterPrefab, transform);
            letter.transform.localPosition = new Vector3(-1f, 1f, 0f);
            letter.transform.DOLocalMoveY(-4f, 5f);
            letter.transform.localScale *= 0.5f;
            letter.transform.DOScale(originalScale, 0.5f).SetEase(Ease.OutBounce);
            letter.GetComponent<TMP_Text>().text = currentSequence.Substring(3, 1);

            StartCoroutine(DestroyLater(letter));
            if (overrideOn)
            {
                yield return new WaitForSeconds(1.5f);
            }
            else
            {
                yield return new WaitForSeconds(3.3f);
            }
           
        }
    }

    IEnumerator DestroyLater(GameObject toDestroy)
    {
        yield return new WaitForSeconds(5f);
        Destroy(toDestroy);
    }

    /// <summary>
    /// Turning the override on stops both sources and the current letters, then shows song5 on a
    /// new ShowSequence. That call skips playback and cycles faster, and it also starts ExtraShow
    /// if none is running. Turning it off only clears the handle; the running ExtraShow ends at its
    /// next loop check.
    /// </summary>
    public void OnlyFamilyTune(bool doOverride)
    {
        overrideOn = doOverride;
        if (doOverride)
        {
            isOn = true;
            myAudio.Stop();
            otherAudio.Stop();
            if (letter != null)
            {
                StopCoroutine(letter);
            }

            currentSequence = song5;
            letter = StartCoroutine(ShowSequence());

            if (smallLetters == null)
            {
                smallLetters = StartCoroutine(ExtraShow());
            }
        }
        else
        {
            smallLetters = null;
        }
    }

    /// <summary>
    /// Repeats the sequence on the small radio at about a tenth of the large letters' spacing. Each
    /// letter grows from 0.1 to 0.2 of the prefab scale and falls to y -1.4. One cycle takes 4·0.5
    /// + 3.3 = 5.3 s.
    /// </summary>
    IEnumerator ExtraShow()
    {
        while (isOn && overrideOn)
        {
            yield return new WaitForSeconds(0.5f);
            GameObject letter = Instantiate(letterPrefab, smallRadio);
            letter.transform.localPosition = new Vector3(-0.1f, -0.1f, 0f);
            letter.transform.DOLocalMoveY(-1.4f, 5f);
            Vector3 originalScale = letter.transform.localScale;
            letter.transform.localScale *= 0.1f;
            letter.transform.DOScale(originalScale / 5f, 0.5f).SetEase(Ease.OutBounce);
            letter.GetComponent<TMP_Text>().text = currentSequence.Substring(0, 1);

            StartCoroutine(DestroyLater(letter));
            yield return new WaitForSeconds(0.5f);
            letter = Instantiate(letterPrefab, smallRadio);
            letter.transform.localPosition = new Vector3(0f, -0.1f, 0f);
            letter.transform.DOLocalMoveY(-1.4f, 5f);
            letter.transform.localScale *= 0.1f;
            letter.transform.DOScale(originalScale / 5f, 0.5f).SetEase(Ease.OutBounce);
            letter.GetComponent<TMP_Text>().text = currentSequence.Substring(1, 1);

            StartCoroutine(DestroyLater(letter));
            yield return new WaitForSeconds(0.5f);
            letter = Instantiate(letterPrefab, smallRadio);
            letter.transform.localPosition = new Vector3(0.1f, -0.1f, 0f);
            letter.transform.DOLocalMoveY(-1.4f, 5f);
            letter.transform.localScale *= 0.1f;
            letter.transform.DOScale(originalScale / 5f, 0.5f).SetEase(Ease.OutBounce);
            letter.GetComponent<TMP_Text>().text = currentSequence.Substring(2, 1);

            StartCoroutine(DestroyLater(letter));
            yield return new WaitForSeconds(0.5f);
            letter = Instantiate(letterPrefab, smallRadio);
            letter.transform.localPosition = new Vector3(0.2f, -0.1f, 0f);
            letter.transform.DOLocalMoveY(-1.4f, 5f);
            letter.transform.localScale *= 0.1f;
            letter.transform.DOScale(originalScale / 5f, 0.5f).SetEase(Ease.OutBounce);
            letter.GetComponent<TMP_Text>().text = currentSequence.Substring(3, 1);

            StartCoroutine(DestroyLater(letter));
            yield return new WaitForSeconds(3.3f);
        }
    }
}
