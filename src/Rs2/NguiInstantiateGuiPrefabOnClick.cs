using UnityEngine;

namespace Rs2
{
	public class NguiInstantiateGuiPrefabOnClick : MonoBehaviour
	{
		// You can use guiPrefab or guiPrefabName to specify target prefab.
		// if guiPrefab is not null, Use guiPrefab first.
		[SerializeField]
		private GameObject guiPrefab;
		[SerializeField]
		private string guiPrefabName;
		GameObject _instantiatedGui;

		void OnClick()
		{
			// Later clicks reactivate the same instance instead of creating another, so hiding the
			// popup keeps its state.
			if (_instantiatedGui != null) {
				_instantiatedGui.SetActive(true);
				return;
			}

			// An attached guiPrefab always wins over guiPrefabName; the loaded prefab is cached in
			// the field.
			if (guiPrefab == null) {
				// If guiPrefab is not attached, it will be loaded on the 1st time Click.
				guiPrefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(guiPrefabName);
			}

			// The popup is parented to the nearest UIRoot above this object, so one must exist.
			UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
			_instantiatedGui = NGUITools.AddChild(uiRoot.gameObject, guiPrefab); // Instantiate and add it as a child.
			_instantiatedGui.SetActive(true);
		}
	}
}
