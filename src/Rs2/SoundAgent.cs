/*
 * Plays audio when enabled. A BGM name takes priority; otherwise a one-shot 3D effect plays at
 * this transform. With autoDisable set, the component turns itself off right after playing. On
 * disable, if the cinema manager permits it and a BGM was configured, the scene's own BGM is
 * restored.
 */
using UnityEngine;

namespace Rs2
{
    public class SoundAgent : MonoBehaviour
    {
        [SerializeField]
        private bool autoDisable;
        [SerializeField]
        private string bgmName = null;
        [SerializeField]
        private string effectName = null;

        //--------- Function -------------------
        //Timeライン以下の関数	(OnEnable -> Start -> UnpDate -> OnDisable)
        private void OnEnable()
        {
            if (!MonoSingleton<AudioManager>.hasInstance())
            {
                // Without an audio manager nothing is played, and autoDisable is not applied
                // because the early return skips the last line.
                return;
            }

            if (!string.IsNullOrEmpty(bgmName))
            {
                AudioManager.playBgm(bgmName);
            }
            else if (!string.IsNullOrEmpty(effectName))
            {
                MonoSingleton<AudioManager>.instance.playSound3DAtTransformAndForget(effectName, transform);
            }

            enabled = !autoDisable;
        }
        private void OnDisable()
        {
            if (!MonoSingleton<CinemaManager>.hasInstance() ||
                !MonoSingleton<CinemaManager>.instance.canDisable())
            {
                return;
            }

            // Only a configured BGM name triggers the restore, so an effect-only agent leaves the
            // current music alone.
            if (MonoSingleton<SceneManager>.hasInstance() && !string.IsNullOrEmpty(bgmName))
            {
                MonoSingleton<SceneManager>.instance.playSceneBgm();
            }
        }
    }
}
