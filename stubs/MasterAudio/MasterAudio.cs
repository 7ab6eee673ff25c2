// Stand-in for Dark Tonic's Master Audio: the scene's audio manager. It holds what the game sets
// (bus mute/pause, volumes, playlists, pitches); it has no sound groups loaded, so a sound asked
// for is reported as not played and a group lookup finds nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		private static MasterAudio _instance;
		private static float _masterVolumeLevel = 1f;
		private static float _playlistMasterVolume = 1f;
		private static readonly HashSet<string> _mutedBuses = new HashSet<string>();
		private static readonly HashSet<string> _pausedBuses = new HashSet<string>();
		private static readonly Dictionary<string, float> _groupPitches = new Dictionary<string, float>();
		private static bool _everythingPaused;

		public class AudioInfo
		{
			public AudioSource Source;
		}

		public class AudioGroupInfo
		{
			public List<AudioInfo> Sources = new List<AudioInfo>();
		}

		public static MasterAudio SafeInstance
		{
			get { return _instance != null ? _instance : null; }
		}

		public Transform Trans
		{
			get { return transform; }
		}

		public static float MasterVolumeLevel
		{
			get { return _masterVolumeLevel; }
			set { _masterVolumeLevel = value; }
		}

		public static float PlaylistMasterVolume
		{
			get { return _playlistMasterVolume; }
			set { _playlistMasterVolume = value; }
		}

		public static bool MixerMuted { get; set; }

		public static bool PlaylistsMuted { get; set; }

		private void Awake()
		{
			_instance = this;
		}

		private void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}

		#region Sounds

		public static PlaySoundResult PlaySound(string sType)
		{
			return new PlaySoundResult();
		}

		public static bool PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans)
		{
			return false;
		}

		public static PlaySoundResult PlaySound3DAtTransform(string sType, Transform sourceTrans)
		{
			return new PlaySoundResult();
		}

		/// <summary>
		/// Nothing plays, so the wait is over at once and completedAction runs straight away.
		/// </summary>
		public static IEnumerator PlaySoundAndWaitUntilFinished(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, Action completedAction = null)
		{
			if (completedAction != null)
			{
				completedAction();
			}
			yield break;
		}

		public static void StopAllOfSound(string sType)
		{
		}

		public static void FadeOutAllOfSound(string sType, float fadeTime)
		{
		}

		public static void ChangeVariationPitch(string sType, bool changeAllVariations, string variationName, float pitch)
		{
			_groupPitches[sType] = pitch;
		}

		public static AudioGroupInfo GetGroupInfo(string sType)
		{
			return null;
		}

		public static void DeleteSoundGroup(string sType)
		{
			_groupPitches.Remove(sType);
		}

		#endregion

		#region Buses

		public static void MuteBus(string busName)
		{
			_mutedBuses.Add(busName);
		}

		public static void UnmuteBus(string busName)
		{
			_mutedBuses.Remove(busName);
		}

		public static void PauseBus(string busName)
		{
			_pausedBuses.Add(busName);
		}

		public static void UnpauseBus(string busName)
		{
			_pausedBuses.Remove(busName);
		}

		public static void StopBus(string busName)
		{
		}

		#endregion

		#region Playlists

		public static void StartPlaylist(string playlistControllerName, string playlistName)
		{
			var controller = PlaylistController.InstanceByName(playlistControllerName);
			if (controller != null)
			{
				controller.StartPlaylist(playlistName);
			}
		}

		/// <summary>
		/// fadeTime is ignored here and the volume is set at once, whereas Master Audio fades the
		/// playlist to the target volume over fadeTime seconds.
		/// </summary>
		public static void FadePlaylistToVolume(string playlistControllerName, float targetVolume, float fadeTime)
		{
			var controller = PlaylistController.InstanceByName(playlistControllerName);
			if (controller != null)
			{
				controller.PlaylistVolume = targetVolume;
			}
		}

		#endregion

		#region Everything

		public static void StopEverything()
		{
			var controllers = PlaylistController.Instances;
			for (int i = 0; i < controllers.Count; ++i)
			{
				if (controllers[i] != null)
				{
					controllers[i].StopPlaylist();
				}
			}
		}

		/// <summary>
		/// Only a flag is set here, and nothing reads it; Master Audio pauses every playing sound
		/// and playlist.
		/// </summary>
		public static void PauseEverything()
		{
			_everythingPaused = true;
		}

		public static void UnpauseEverything()
		{
			_everythingPaused = false;
		}

		#endregion
	}
}
