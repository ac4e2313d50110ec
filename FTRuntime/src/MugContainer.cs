/*
 * Plays the glass-drop sound on its own AudioSource; tipping asks the scene's KnobPuzzle for the
 * screwdriver sound.
 */
using UnityEngine;

public class MugContainer : MonoBehaviour
{
    [SerializeField] private SimpleAudioEvent dropGlass;

    public void GlassDropped()
    {
        dropGlass.Play(GetComponent<AudioSource>(), 0);
    }

    public void GlassTipped()
    {
        FindObjectOfType<KnobPuzzle>().PlayScrewdriverSound();
    }
}
