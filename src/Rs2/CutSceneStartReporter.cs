/*
 * On each enable, fetches the CutSceneOption on the assigned cutscene's object and calls
 * initialize on it.
 */
using UnityEngine;

namespace Rs2
{
	public class CutSceneStartReporter : MonoBehaviour {
		
		[SerializeField]private CinemaDirector.Cutscene targetTriggerCutscene;

		#region Unity callbacks
		
		private void OnEnable() {
			var option = targetTriggerCutscene.GetComponent<CutSceneOption>();
				
				option.initialize();
				
		}

		#endregion
	}
}
