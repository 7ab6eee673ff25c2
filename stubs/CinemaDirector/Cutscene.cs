// Stand-in for Cinema Director's Cutscene: a timeline of the given Duration. It has no tracks to
// drive; Play runs its time over frames and it finishes at the end, raising the events that the
// game waits on (CutsceneStarted, CutscenePaused, CutsceneFinished).
using UnityEngine;

namespace CinemaDirector
{
	public class Cutscene : MonoBehaviour
	{
		public enum CutsceneState
		{
			Inactive,
			Playing,
			Paused
		}

		[SerializeField]
		private float duration = 30f;

		private float runningTime;
		private CutsceneState state = CutsceneState.Inactive;

		public event CutsceneHandler CutsceneStarted;
		public event CutsceneHandler CutscenePaused;
		public event CutsceneHandler CutsceneFinished;

		public float Duration
		{
			get { return duration; }
			set { duration = value; }
		}

		public float RunningTime
		{
			get { return runningTime; }
		}

		public CutsceneState State
		{
			get { return state; }
		}

		/// <summary>
		/// Starts from the beginning, or goes on from where a pause left it.
		/// </summary>
		public void Play()
		{
			if (state == CutsceneState.Playing)
			{
				return;
			}

			bool starting = state == CutsceneState.Inactive;
			state = CutsceneState.Playing;
			if (starting)
			{
				runningTime = 0f;
				if (CutsceneStarted != null)
				{
					CutsceneStarted(this, new CutsceneEventArgs());
				}
			}
		}

		public void Pause()
		{
			if (state != CutsceneState.Playing)
			{
				return;
			}

			state = CutsceneState.Paused;
			if (CutscenePaused != null)
			{
				CutscenePaused(this, new CutsceneEventArgs());
			}
		}

		/// <summary>
		/// Ends the cutscene where it is; a running one reports that it has finished.
		/// </summary>
		public void Stop()
		{
			if (state == CutsceneState.Inactive)
			{
				return;
			}

			finish();
		}

		/// <summary>
		/// Jumps to the end and finishes.
		/// </summary>
		public void Skip()
		{
			if (state == CutsceneState.Inactive)
			{
				return;
			}

			runningTime = duration;
			finish();
		}

		private void Update()
		{
			if (state != CutsceneState.Playing)
			{
				return;
			}

			runningTime += Time.deltaTime;
			if (runningTime >= duration)
			{
				runningTime = duration;
				finish();
			}
		}

		private void finish()
		{
			state = CutsceneState.Inactive;
			if (CutsceneFinished != null)
			{
				CutsceneFinished(this, new CutsceneEventArgs());
			}
			runningTime = 0f;
		}
	}
}
