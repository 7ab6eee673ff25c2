using UnityEngine;

namespace Rs2
{
	[RequireComponent(typeof(PointOption))]//PointOption is been used to define the particle spawn place...
	public class FXAgent : MonoBehaviour {
		#region Inspector

		[SerializeField]private string fxName;
		[SerializeField]private float lifeTime;
		[SerializeField]private float scale;

		#endregion

		#region private method

		private PointOption spawnPoint;

		//there will be a problem, if this component contained in another prefab
		//that has already been instantiated.
		//because the position and rotation are been set up before instantiated.
		private Vector3 position;
		private Quaternion rotation;

		#endregion

		#region Unity callbacks


		/// <summary>
		/// Position and rotation are read once here, so moving the point later has no effect.
		/// </summary>
		private void Awake() {
			spawnPoint = GetComponent<PointOption>();
			var go = spawnPoint.transform;
			position = go.position;
			rotation = go.rotation;
		}

		/// <summary>
		/// Takes a pooled particle on every enable and plays it at the point captured in Awake.
		/// </summary>
		private void OnEnable() {
			ObjectPool pool;
			int separatorIndex;
			string poolName;
			Particle particle;

			pool = null;

			// For "cinema/smoke" the pool name is "smoke", the text after the first slash.
			if(isCinemaParticle()) {
				separatorIndex = fxName.IndexOf('/');
				poolName = fxName.Substring(separatorIndex + 1, fxName.Length - separatorIndex - 1);
				pool = ObjectPoolManager.getCinemaParticlePool(poolName);
			} else {
				pool = ObjectPoolManager.getParticlePool(fxName);
			}

			particle = pool.acquire<Particle>();

			// A lifetime of zero or less leaves the particle's own lifetime unchanged.
			if(lifeTime > 0f) {
				particle.setLifeTime(lifeTime);
			}

			particle.setScale(scale);
			particle.setPosition(position);
			particle.setRotation(rotation);

			particle.play();
		}

		private bool isCinemaParticle() {
			return fxName.StartsWith("cinema/");
		}

		#endregion
	}
}
