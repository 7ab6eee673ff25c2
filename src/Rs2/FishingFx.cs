using UnityEngine;

namespace Rs2 {
	public class FishingFx : PoolableObject {
		#region Variables.

		public GameObject[] _fishingFx;
		#endregion Variables.

		#region Initialize related methods.

		#endregion Initialize related methods.

		#region Logic related methods.
		/*
		 * This function will active given type of fx.
		*/
		public void activeFx(FishingFxType type) {
			// The enum value indexes the array directly; slots may be null when a type has no
			// effect.
			GameObject go = _fishingFx [(int)type];

			if (go == null) {
				return;
			}
				
			go.SetActive (true);
		}

		/*
		 * Deactive all fishing fx
		*/
		public void deactiveFx() {
			FishingFxType type = FishingFxType.Wait;
			// Walks every value from Wait through GetLarge inclusive, so the array must hold one
			// slot per effect.
			while (type <= FishingFxType.GetLarge) {
				deactiveFx (type);
				type = type + 1;
			}
		}

		/*
		 * This will deactive requested fishing fx
		*/
		public void deactiveFx(FishingFxType type) {
			if (_fishingFx [(int)type] == null) {
				return;
			}

			_fishingFx [(int)type].SetActive (false);
		}

		/*
		 * Return fishing fx position
		*/
		public Vector3 getPosition() {
			return cachedTransform.position;
		}
		#endregion Logic related methods.
	}
}
