/*
 * Drives two AudioSources with DOTween fades. Opening or closing the settings menu brings level
 * music to baseVolume and silences menu music; the two cases differ only in the level fade's
 * duration. ChangeLevelMusic fades out, swaps the clip and fades back in, and can record the
 * choice as a setting.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;


public class MusicManager : MonoBehaviour
{
    void Start()
    {
        FindObjectOfType<SettingBaseMenu>().onSettingsOpened += SettingsOpened;
    }
    private void SettingsOpened(bool settingsOpened)
    {
        if (settingsOpened == true)
        {
            // Killing running tweens first keeps an earlier fade from fighting the new one.
            levelMusic.DOKill();
            menuMusic.DOKill();
            levelMusic.DOFade(baseVolume, 0.5f);
            menuMusic.DOFade(0, 0.5f);

            return;
        }

        levelMusic.DOKill();
        menuMusic.DOKill();
        levelMusic.DOFade(baseVolume, 1.5f);
        menuMusic.DOFade(0, 0.5f);

    }



    [SerializeField]
    AudioSource menuMusic;
    [SerializeField]
    AudioSource levelMusic;
    [SerializeField]
    float baseVolume;
    [SerializeField]
    List<AudioClip> possibleMusic = new List<AudioClip>();
    public IEnumerator ChangeLevelMusic(AudioClip newClip, float fadeOut = 0.5f, bool fadeBackIn = true, bool tempMusic = true, float overrideVolume = 0)
    {
        if (!tempMusic)
        {
            // Only permanent changes to a clip in possibleMusic are stored, by list index.
            if (possibleMusic.IndexOf(newClip) != -1)
            {
                SettingsHolder.instance.SetMusicIndex(possibleMusic.IndexOf(newClip));
            }
        }


        // With fadeOut 0 there is no fade-out, and the fade-in below also takes zero seconds.
        if (fadeOut > 0)
        {
            levelMusic.DOKill();
            levelMusic.DOFade(0, fadeOut);
        }

        yield return new WaitForSeconds(fadeOut);

        levelMusic.clip = newClip;

        if (fadeBackIn)
        {
            if (!levelMusic.isPlaying)
            {
                levelMusic.Play();
            }
            // Zero means no override, so an override can never fade to silence.
            if (overrideVolume != 0)
            {
                levelMusic.DOFade(overrideVolume, fadeOut);
            }
            else
            {
                levelMusic.DOFade(baseVolume, fadeOut);
            }
        }
    }

    public void SetMusic(int index)
    {

        // The index must lie within possibleMusic; the clip starts at once, with no fade.
        levelMusic.clip = possibleMusic[index];
        levelMusic.Play();
    }

    public AudioClip GetMusic()
    {
        Debug.Log(levelMusic.clip);

        return levelMusic.clip;
    }



}
