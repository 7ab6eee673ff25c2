// Stand-in for Dark Tonic's Master Audio PlaylistController: a music player in the scene that holds
// the playlist it was told to play and its volume; it has no clips, so no clip is current.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class PlaylistController : MonoBehaviour
	{
		private static List<PlaylistController> _instances;

		private bool _isReady;

		public float PlaylistVolume = 1f;

		/// <summary>
		/// The controllers in the scene, looked up again after being set to null.
		/// </summary>
		public static List<PlaylistController> Instances
		{
			get
			{
				if (_instances == null)
				{
					_instances = new List<PlaylistController>(FindObjectsOfType<PlaylistController>());
				}
				return _instances;
			}
			set
			{
				_instances = value;
			}
		}

		public static PlaylistController InstanceByName(string playlistControllerName)
		{
			var controllers = Instances;
			for (int i = 0; i < controllers.Count; ++i)
			{
				if (controllers[i] != null && controllers[i].ControllerName == playlistControllerName)
				{
					return controllers[i];
				}
			}
			return null;
		}

		public string ControllerName
		{
			get { return name; }
		}

		public bool ControllerIsReady
		{
			get { return _isReady; }
		}

		public string PlaylistName { get; private set; }

		public AudioClip CurrentPlaylistClip
		{
			get { return null; }
		}

		public void StartPlaylist(string playlistName)
		{
			PlaylistName = playlistName;
		}

		public void StopPlaylist()
		{
			PlaylistName = null;
		}

		private void Awake()
		{
			_instances = null;
		}

		private void Start()
		{
			_isReady = true;
		}

		private void OnDestroy()
		{
			_instances = null;
		}
	}
}
