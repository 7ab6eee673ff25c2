// Stand-in for Dark Tonic's Master Audio PersistentAudioSettings: the player's music and sound
// mute/volume choices, kept in PlayerPrefs and applied to Master Audio's volumes.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public static class PersistentAudioSettings
	{
		private const string MusicMutedKey = "MasterAudio.MusicMuted";
		private const string MixerMutedKey = "MasterAudio.MixerMuted";
		private const string MusicVolumeKey = "MasterAudio.MusicVolume";
		private const string MixerVolumeKey = "MasterAudio.MixerVolume";

		public static bool? MusicMuted
		{
			get { return getBool(MusicMutedKey); }
			set
			{
				setBool(MusicMutedKey, value);
				MasterAudio.PlaylistsMuted = value == true;
			}
		}

		public static bool? MixerMuted
		{
			get { return getBool(MixerMutedKey); }
			set
			{
				setBool(MixerMutedKey, value);
				MasterAudio.MixerMuted = value == true;
			}
		}

		public static float? MusicVolume
		{
			get { return getFloat(MusicVolumeKey); }
			set
			{
				setFloat(MusicVolumeKey, value);
				if (value.HasValue)
				{
					MasterAudio.PlaylistMasterVolume = value.Value;
				}
			}
		}

		public static float? MixerVolume
		{
			get { return getFloat(MixerVolumeKey); }
			set
			{
				setFloat(MixerVolumeKey, value);
				if (value.HasValue)
				{
					MasterAudio.MasterVolumeLevel = value.Value;
				}
			}
		}

		/// <summary>
		/// Puts the saved volumes and mute choices back on Master Audio.
		/// </summary>
		public static void RestoreMasterSettings()
		{
			var mixerVolume = MixerVolume;
			if (mixerVolume.HasValue)
			{
				MasterAudio.MasterVolumeLevel = mixerVolume.Value;
			}
			var musicVolume = MusicVolume;
			if (musicVolume.HasValue)
			{
				MasterAudio.PlaylistMasterVolume = musicVolume.Value;
			}
			MasterAudio.MixerMuted = MixerMuted == true;
			MasterAudio.PlaylistsMuted = MusicMuted == true;
		}

		private static bool? getBool(string key)
		{
			if (!PlayerPrefs.HasKey(key))
			{
				return null;
			}
			return PlayerPrefs.GetInt(key) != 0;
		}

		private static void setBool(string key, bool? value)
		{
			if (value.HasValue)
			{
				PlayerPrefs.SetInt(key, value.Value ? 1 : 0);
			}
			else
			{
				PlayerPrefs.DeleteKey(key);
			}
		}

		private static float? getFloat(string key)
		{
			if (!PlayerPrefs.HasKey(key))
			{
				return null;
			}
			return PlayerPrefs.GetFloat(key);
		}

		private static void setFloat(string key, float? value)
		{
			if (value.HasValue)
			{
				PlayerPrefs.SetFloat(key, value.Value);
			}
			else
			{
				PlayerPrefs.DeleteKey(key);
			}
		}
	}
}
