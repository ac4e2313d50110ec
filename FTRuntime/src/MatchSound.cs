/*
 * Plays its serialized match sound on this object's AudioSource when Light is called.
 */
using UnityEngine;

public class MatchSound : MonoBehaviour
{
    [SerializeField]
    private AudioEvent matchAudio;

    public void Light()
    {
        matchAudio.Play(GetComponent<AudioSource>());
    }
}
