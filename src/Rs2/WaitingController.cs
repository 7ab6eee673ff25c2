/*
 * Persistent singleton that creates a new waiting indicator from the waiting GUI prefab on each
 * show call, returning null when asset bundles, GUI prefab loading or the prefab itself are
 * unavailable.
 */
using UnityEngine;

namespace Rs2
{
	public class WaitingController : MonoSingleton<WaitingController>
	{
		public int waitingCount;

		public override void Init()
		{
			DontDestroyOnLoad(this);
		}

		public GuiWaiting show(GuiWaiting.TextType type = GuiWaiting.TextType.loading, bool isInvisibleLoading = false)
		{
			GameObject prefab = null;
			GameObject waitingObject = null;
			GuiWaiting guiWaiting = null;
			
			if (Lanroto.AssetUpdater.canUseAssetBundle == false)
				return null;

			// While a loading scene controller exists, the indicator is always shown invisibly,
			// overriding the argument.
			if (MonoSingleton<LoadingSceneController>.hasInstance() == true)
				isInvisibleLoading = true;

			if (MonoSingleton<ResourceManager>.instance.canLoadGuiPrefab() == false)
				return null;

			prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab("waiting");
			if (prefab == null)
				return null;

			waitingObject = Instantiate<GameObject>(prefab);
			guiWaiting = waitingObject.GetComponent<GuiWaiting>();

			guiWaiting.setTextSprite(type);
			guiWaiting.show(isInvisibleLoading);
			return guiWaiting;
		}
	}
}
