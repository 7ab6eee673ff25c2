/*
 * Wraps Master Audio calls for the game: on/off and volume settings persisted through
 * PersistentAudioSettings, sound-effect playback, and background music driven through a ready
 * PlaylistController. Effect methods record the name of the group they last started in
 * _prevEffectName, and the stop and fade helpers read that name and then clear it. Static members
 * work without the singleton instance. Instance members need the MonoSingleton instance, which is
 * kept across scene loads. BGM is stopped by fading its volume to zero, and playBgm brings it back
 * by restoring the volume when the same name is still current.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using System;

namespace Rs2
{
    public class AudioManager : MonoSingleton<AudioManager>
    {
        #region Private Variables

        /// <summary>
        /// pauseSfx pauses and unpauses exactly these buses; other buses such as VOICES or AMBIENTS
        /// are not touched by it.
        /// </summary>
        private static readonly string[] sfxBuses =
        {
            "SFX_Player",
            "SFX",
        };

        /// <summary>
        /// Holds only one name, so an effect started before the latest one is not reached by
        /// stopCurrentEffectSound or fadeOutEffectSount.
        /// </summary>
        private string _prevEffectName;

        #endregion




        /// <summary>
        /// Stores the inverse, so passing true writes MusicMuted = false.
        /// </summary>
        public static void setBgm(bool on)
        {
            PersistentAudioSettings.MusicMuted = !on;
        }

        public static void setSfx(bool on)
        {
            PersistentAudioSettings.MixerMuted = !on;
        }

        /// <summary>
        /// Returns without touching any bus when no Master Audio instance exists (SafeInstance is
        /// null).
        /// </summary>
        public static void pauseSfx(bool pause)
        {
            var masterAudio = MasterAudio.SafeInstance;
            
            if (masterAudio == null)
                return;

            for (int i = 0, count = sfxBuses.Length; i < count; ++i)
            {
                var busName = sfxBuses[i];
                if (pause)
                    MasterAudio.PauseBus(busName);
                else
                    MasterAudio.UnpauseBus(busName);
            }
        }

        /// <summary>
        /// An unset (null) MusicMuted counts as on, so music is reported enabled before the player
        /// ever changes it.
        /// </summary>
        public static bool isBgmOn()
        {
            if (PersistentAudioSettings.MusicMuted.HasValue)
            {
                return !PersistentAudioSettings.MusicMuted.Value;
            }

            return true;
        }

        public static bool isSfxOn()
        {
            if (PersistentAudioSettings.MixerMuted.HasValue)
            {
                return !PersistentAudioSettings.MixerMuted.Value;
            }

            return true;
        }

        /// <summary>
        /// The getter tries the persisted value, then the live playlist master volume, then 1.0
        /// when neither is available.
        /// </summary>
        public static float bgmVolume
        {
            get
            {
                if (PersistentAudioSettings.MusicVolume.HasValue)
                {
                    return PersistentAudioSettings.MusicVolume.Value;
                }

                if (MasterAudio.SafeInstance != null)
                {
                    return MasterAudio.PlaylistMasterVolume;
                }

                return 1.0f;
            }
            set
            {
                PlaylistController.Instances = null;
                PersistentAudioSettings.MusicVolume = value;
            }
        }



        /// <summary>
        /// Unlike bgmVolume, with no persisted value this reads MasterVolumeLevel without first
        /// checking that a Master Audio instance exists.
        /// </summary>
        public static float sfxVolume
        {
            get
            {
                var volume = PersistentAudioSettings.MixerVolume;

                if (volume.HasValue == false)
                {
                    return MasterAudio.MasterVolumeLevel;
                }
                return volume.Value;
            }
            set
            {
                PersistentAudioSettings.MixerVolume = value;
            }
        }



        public override void Init()
        {
            DontDestroyOnLoad(this);
        }

        // Use this for initialization
        void Start()
        {
            // The hierarchy capacity is set only when Master Audio exists, but persisted settings
            // are restored in either case.
            var masterAudio = MasterAudio.SafeInstance;

            if (masterAudio != null)
            {
                Unity.setHierarchyCapacity(masterAudio.Trans, 512);
            }

            PersistentAudioSettings.RestoreMasterSettings();
        }

        #region - effect audio



        public void playEffectSound(string effectName)
        {
            MasterAudio.PlaySound(effectName);
            this._prevEffectName = effectName;
        }

        public void stopEffectSound(string effectName)
        {
            MasterAudio.StopAllOfSound(effectName);
        }

        public void stopVoices()
        {
            MasterAudio.StopBus("VOICES");
        }

        /// <summary>
        /// The name is cleared even when nothing was stored, so a second call does nothing.
        /// </summary>
        public void stopCurrentEffectSound()
        {
            if (!string.IsNullOrEmpty(_prevEffectName))
            {
                MasterAudio.StopAllOfSound(this._prevEffectName);
            }

            this._prevEffectName = string.Empty;
        }


        public void fadeOutEffectSount(float time)
        {
            if (!string.IsNullOrEmpty(_prevEffectName))
            {
                MasterAudio.FadeOutAllOfSound(this._prevEffectName, time);
            }
            this._prevEffectName = string.Empty;
        }

        /// <summary>
        /// Fades the previous effect over 0.2 s, then starts and records the new one. Example: prev
        /// "hit", call with "swing" gives "hit" fading and "swing" becoming the current effect.
        /// </summary>
        public void stopAndPlayEffectSound(string effectName)
        {
            if (string.IsNullOrEmpty(_prevEffectName) ==false)
            {
                this.fadeOutEffectSount(0.2f);
                //현재의 이펙트 사운드를 중단했따.
            }
            this._prevEffectName = string.Empty;            


            MasterAudio.PlaySound(effectName);
            this._prevEffectName = effectName;
        }

        public void playSound3DAtTransformAndForget(string groupName, Transform at = null)
        {
            MasterAudio.PlaySound3DAtTransformAndForget(groupName, at);
            this._prevEffectName = groupName;
        }

        public PlaySoundResult playSound3DAtTransform(string groupName, Transform at = null)
        {
            // The name is recorded before playing, so it is set whatever result the call returns.
            this._prevEffectName = groupName;
            return MasterAudio.PlaySound3DAtTransform(groupName, at);
        }

        public void changeVariationPitch(string groupName, float pitch = 1.0f)
        {
            // Null or empty group names are ignored.
            if (string.IsNullOrEmpty(groupName) == false)
            {
                MasterAudio.ChangeVariationPitch(groupName, true, string.Empty, pitch);
            }
        }

        public void playEffectSoundAndWaitUntilFinished(string effectName, Action completedAction = null)
        {
            // The coroutine runs on this MonoBehaviour, so deactivating or destroying the
            // manager's object stops it before completedAction runs.
            this.StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(effectName, 1.0f, null, 0.0f, null, completedAction));
            this._prevEffectName = effectName;
        }


        public void playAndRemoveGroups(string effectName, List<string> groups, string assetName, string folderName)
        {

            // Once the effect finishes, each listed group is deleted, skipped for a null list. The
            // ResourceManager unload runs even when groups is null.
            this.playEffectSoundAndWaitUntilFinished(effectName, () =>
            {
                if (groups != null)
                {
                    for (int i = 0, count = groups.Count; i < count; ++i)
                    {
                        MasterAudio.DeleteSoundGroup(groups[i]);
                    }
                }

                MonoSingleton<ResourceManager>.instance.unloadAssetBundlesWhenAfterPlay(assetName, folderName);
            });
        }



        /// <summary>
        /// Returns the first source's clip length in seconds. It returns 0 for an empty name, an
        /// unknown group, a group with no sources, or a clip named "empty_sound". A null name
        /// passes the first check and goes on to GetGroupInfo.
        /// </summary>
        public float getSoundLength(string effectName)
        {
            if (string.Empty == effectName)
            {
                return 0.0f;
            }

            MasterAudio.AudioGroupInfo info = MasterAudio.GetGroupInfo(effectName);

            if (info == null || info.Sources.Count <= 0)
            {
                return 0.0f;
            }

            AudioClip clip = info.Sources[0].Source.clip;

            if (string.Compare(clip.name, "empty_sound") == 0)
            {
                return 0.0f;
            }

            return clip.length;
        }
        #endregion


        #region - bgm audio

        public static void playBgm(string playlistName)
        {
            // A name matching a current clip or playlist only snaps the first ready controller
            // back to volume 1 (fade time 0), undoing an earlier stopBgm fade without restarting
            // the track.
            if (isBgmPlaying(playlistName))
            {
                var playingController = getOldestPlaylistController();
                if (playingController != null)
                {
                    MasterAudio.FadePlaylistToVolume(playingController.ControllerName, 1.0f, 0.0f);
                }
                return;
            }




            var oldestPlaylistController = getOldestPlaylistController();

            // With no ready controller, nothing starts.
            if (oldestPlaylistController != null)
            {

                MasterAudio.StartPlaylist(oldestPlaylistController.ControllerName, playlistName);
                MasterAudio.FadePlaylistToVolume(oldestPlaylistController.ControllerName, 1.0f, 0.0f);
            }



        }

        /// <summary>
        /// Fades to zero rather than stopping, which lets playBgm with the same name resume by
        /// restoring volume.
        /// </summary>
        public static void stopBgm(float fadeTime = 0.5f)
        {
            var controller = getOldestPlaylistController();

            if (controller != null)
            {
                MasterAudio.FadePlaylistToVolume(controller.ControllerName, 0.0f, fadeTime);
            }
        }



        /// <summary>
        /// Scans every controller, not just the one getOldestPlaylistController returns. A match on
        /// any controller therefore makes playBgm only adjust volume on the first ready one.
        /// </summary>
        static bool isBgmPlaying(object playlistName)
        {
            var controllers = PlaylistController.Instances;

            for (int i = 0; i < controllers.Count; ++i)
            {
                var controller = controllers[i];

                if (controller == null)
                    continue;

                if ((controller.CurrentPlaylistClip != null && (string)playlistName == controller.CurrentPlaylistClip.name) || (string)playlistName == controller.PlaylistName)
                {
                    return true;
                }
            }

            return false;
        }





        /// <summary>
        /// Returns the first non-null controller with ControllerIsReady set, or null. The order of
        /// Instances decides which controller is picked.
        /// </summary>
        static PlaylistController getOldestPlaylistController()
        {
            var controllers = PlaylistController.Instances;
            for (int i = 0; i < controllers.Count; ++i)
            {
                var controller = controllers[i];

                if (controller == null)
                    continue;

                if (controller.ControllerIsReady == true)
                {
                    return controller;
                }
            }


            return null;
        }


        #endregion





        // 엠비언트 사운드 제어
        public void muteAmbientSounds()
        {
            MasterAudio.MuteBus("AMBIENTS");
        }

        public void unmuteAmbientSounds()
        {
            MasterAudio.UnmuteBus("AMBIENTS");
        }

        public void stopAmbientSounds()
        {
            MasterAudio.StopBus("AMBIENTS");
        }



        /// <summary>
        /// Begins the default 0.5 s BGM fade before stopping everything Master Audio is playing.
        /// </summary>
        public static void reset()
        {
            stopBgm();
            MasterAudio.StopEverything();
        }

        public static void pauseAudio()
        {
            MasterAudio.PauseEverything();
        }

        public static void unpauseAudio()
        {
            MasterAudio.UnpauseEverything();
        }
    }

}
