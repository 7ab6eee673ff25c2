/*
 * Manages one pooled fishing effect and one pooled fish model for its owner, taking each from an
 * object pool and handing it back on release. setFisingFX acquires the effect only once and starts
 * it with every effect slot off. getFishModel returns any earlier model to its pool before
 * acquiring a new one, and it remembers the pool so that releaseFishModel returns the object to
 * the same pool. release returns both.
 */
using UnityEngine;
using Value = Rs2.DataCode.Value;

namespace Rs2 {
	public class FishingFxContoroller : MonoBehaviour {

		public FishingFx fishingFx{get; private set;}
		
		#region Dependency.
		ObjectPool _fishObjectPool;
		#endregion

		GameObject _fishObject;

		public void release () {
			releaseFishingFX ();
			releaseFishModel ();
		}

		#region Logics methods

		public void setFisingFX() {
			if (fishingFx != null) {
				return;
			}

			ObjectPool fishingFxPool = ObjectPoolManager.getParticlePool ("fx_fishing");
			fishingFx = fishingFxPool.acquire<FishingFx> ();

			fishingFx.initialize (fishingFxPool);

			fishingFx.deactiveFx();
		}

		public void releaseFishingFX () {
			if (null != fishingFx) {
				// The effect may already be back in its pool, so it is released only if it is not,
				// and the reference is dropped either way.
				if (!fishingFx.isReleased ()) {
					fishingFx.release ();
				}
				fishingFx = null;
			}
		}

		public GameObject getFishModel(Value fishCode) {
			if (!DataCode.isValid(fishCode)) {
				return null;
			}

			// The smallest Fish code yields no model, just like an invalid code.
			if (DataCode.getMinDataCode (CodeType.Value.Fish) == fishCode) {
				return null;
			}

			//Release previously applied one.
			if (_fishObjectPool != null && null != _fishObject) {
				_fishObjectPool.release(_fishObject);
			}

			FishTemplate fishTemplate = FishTable.instance.getTemplate (fishCode);

			// This pool is kept so that a later release goes to the pool this model came from.
			_fishObjectPool = ObjectPoolManager.getFishPool(fishTemplate.assetMeshName);

			_fishObject = _fishObjectPool.acquire<Transform>().gameObject;
			// The model is handed back inactive, and the caller activates it.
			_fishObject.SetActive(false);

			return _fishObject;
		}

		public void releaseFishModel() {
			if (null != _fishObject) {
				// The model is cleared here, so a later call to getFishModel does not release it again.
				_fishObjectPool.release(_fishObject);
				_fishObject = null;
			}
		}
		#endregion

		#region Find global object related methods.
		#endregion Global object related methods.
	}
}
