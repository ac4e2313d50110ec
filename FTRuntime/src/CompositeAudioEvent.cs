/*
 * Picks one child audio event at random, weighted by each entry's Weight, and plays it on the
 * given source.
 */
using System;
using UnityEngine;

public class CompositeAudioEvent : AudioEvent
{
    [Serializable]
    public struct CompositeEntry
    {
        public AudioEvent Event;
        public float Weight;
    }

    public CompositeEntry[] Entries;

    public override void Play(AudioSource source, float fadeDuration)
    {
        float totalWeight = 0;
        for (int i = 0; i < Entries.Length; i++)
            totalWeight += Entries[i].Weight;

        // With no entries the total is 0 and neither loop runs, so nothing plays.
        float roll = UnityEngine.Random.Range(0f, totalWeight);

        for (int i = 0; i < Entries.Length; i++)
        {
            // Example: weights 1 and 3 give a total of 4; a roll of 2.5 exceeds 1 and drops to
            // 1.5, which is not above 3, so the second entry plays.
            if (roll > Entries[i].Weight)
                roll -= Entries[i].Weight;
            else
            {
                Entries[i].Event.Play(source, fadeDuration);
                return;
            }
        }
    }
}
