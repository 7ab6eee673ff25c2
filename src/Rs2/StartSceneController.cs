/*
 * Runs startup setup for camera ratio, language, screen dimming and the platform service, then
 * loads the logo scene.
 */
using UnityEngine;

namespace Rs2
{
    public class StartSceneController : MonoBehaviour
    {
        void Start()
        {
            float w = Screen.width;
            float h = Screen.height;

            // Screens wider than 2:1 force the ratio update; for example, 2400/1080 ≈ 2.22 turns
            // it on.
            MonoSingleton<GameManager>.instance.setForceUpdateCameraRatio(w / h > 2f);
            MonoSingleton<GameManager>.instance.forceUpdateCameraRatio();
            Settings.setDefaultLanguage();
            Mobile.setScreenDimmingBySettings();
            PlatFormService.initialize();
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.Logo);
        }
    }
}
