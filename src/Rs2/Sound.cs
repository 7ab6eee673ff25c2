/*
 * Picks a clip uniformly at random, returning null for an empty array.
 */
using UnityEngine;

namespace Rs2
{
    public static class Sound
    {
        public static AudioClip getRandomAudioClip(AudioClip[] clips)
        {
            if (clips.Length <= 0) return null;
            return clips[Random.Range(0, clips.Length)];
        }
    };
}
