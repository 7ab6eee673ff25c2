/*
 * Loads a GUI prefab by its serialized name and adds it under uiRoot. It then passes the camera,
 * info dialog and window position to the prefab's UICharacterCreate component and forces a camera
 * ratio update. Back forwards to that component.
 */
using UnityEngine;


namespace Rs2
{
    public class CharacterCreateSceneController : MonoBehaviour
    {
        [SerializeField]
        string prefabName;
        [SerializeField]
        GameObject uiRoot;
        [SerializeField]
        UICamera entityCamera;
        [SerializeField]
        DialogGameInfoUI gameInfoUI;
        [SerializeField]
        public GameObject showWindowPosition;
        UICharacterCreate characterCreateUI;
        private void Awake()
        {
            GameObject prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(prefabName);
            GameObject uiObject = NGUITools.AddChild(uiRoot, prefab);

            // Back uses this reference, so it depends on Awake having run first.
            characterCreateUI = uiObject.GetComponent<UICharacterCreate>();
            characterCreateUI.setObjects(entityCamera, gameInfoUI, showWindowPosition);

            MonoSingleton<GameManager>.instance.forceUpdateCameraRatio();
        }

        public void Back()
        {
            characterCreateUI.Back();
        }
    }
}
