// Stand-in for Cinema Director's CutsceneTrigger: starts its Cutscene when the scene starts, or
// when its TriggerObject enters its collider, as its StartMethod says.
using UnityEngine;

namespace CinemaDirector
{
	public class CutsceneTrigger : MonoBehaviour
	{
		public StartMethod StartMethod = StartMethod.OnStart;
		public Cutscene Cutscene;
		public GameObject TriggerObject;

		private void Start()
		{
			if (StartMethod == StartMethod.OnStart && Cutscene != null)
			{
				Cutscene.Play();
			}
		}

		private void OnTriggerEnter(Collider other)
		{
			if (StartMethod == StartMethod.OnTrigger && Cutscene != null && other.gameObject == TriggerObject)
			{
				Cutscene.Play();
			}
		}
	}
}
