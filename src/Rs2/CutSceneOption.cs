using UnityEngine;
using CinemaDirector;

namespace Rs2
{
	/// <summary>
	/// Options of one cutscene, kept on the cutscene's own object. It reports the end of the
	/// cutscene to the cinema manager with itself as the sender, so the manager can read the
	/// options there.
	/// </summary>
	public class CutSceneOption : MonoBehaviour
	{
		/// <summary>
		/// Set when the characters spawned for the cutscene are removed once it has ended.
		/// </summary>
		public bool clearEntities;

		private Cutscene _cutscene;

		/// <summary>
		/// Called before every play; the handler is added only once however often this runs.
		/// </summary>
		public void initialize()
		{
			if (null == _cutscene)
				_cutscene = GetComponent<Cutscene>();

			_cutscene.CutsceneFinished -= onCutsceneFinished;
			_cutscene.CutsceneFinished += onCutsceneFinished;
		}

		private void onCutsceneFinished(object sender, CutsceneEventArgs e)
		{
			MonoSingleton<CinemaManager>.instance.cutSceneFinishHandler(this, e);
		}
	}
}
