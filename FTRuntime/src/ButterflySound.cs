/*
 * Plays the flap sound on this object's AudioSource each time FlapWings is called.
 */
using UnityEngine;

public class ButterflySound : MonoBehaviour
{
    [SerializeField] private SimpleAudioEvent butterflyFlap;
    private AudioSource myAudio;

    private void Start()
	{
        myAudio = GetComponent<AudioSource>();
	}

    public void FlapWings()
    {
        butterflyFlap.Play(myAudio);
    }
}
