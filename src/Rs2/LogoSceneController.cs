/*
 * Plays an intro movie, then moves to the title scene. When a permission list comes back, it first
 * shows an Android permission panel. The list fetched in logoShown is kept in _permissions.
 * showPermissions uses it to filter the panel entries, and gevPermissionNext requests it before
 * changing scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Rs2
{
    public class LogoSceneController : MonoBehaviour
    {
        [SerializeField]
        GameObject androidPermissions;

        [SerializeField]
        GameObject[] requiredPermissions;

        [SerializeField]
        GameObject nextBtn;

        private List<string> _permissions = null;

        void Start()
        {
            MonoSingleton<GameManager>.instance.forceUpdateCameraRatio();
            StartCoroutine(showLogos());
        }

        public void gevPermissionNext()
        {
            AndroidManager.requestPermissions(_permissions);
            gotoNextScene();
        }

        void logoShown()
        {
            _permissions = AndroidManager.getInitialRequiredPermissions();
            // A null list skips the panel. An empty list still shows the panel, but with every
            // entry hidden.
            if (_permissions == null)
                gotoNextScene();
            else
                showPermissions();
        }

        void gotoNextScene()
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.Title);
        }

        IEnumerator showLogos()
        {
            Mobile.playFullscreenMovie("google.mp4", false, true);
            // Waits one frame after the movie call before running logoShown.
            yield return null;
            logoShown();
        }

        void showPermissions()
        {
            for (var i = 0; i < requiredPermissions.Length; i++)
            {
                var goPermission = requiredPermissions[i];
                // Matching is by substring. For example, an entry named "CAMERA" is shown when any
                // requested string, such as "android.permission.CAMERA", contains that name.
                var isRequested = _permissions.FindIndex(p => p.Contains(goPermission.name)) >= 0;
                goPermission.SetActive(isRequested);
            }

            androidPermissions.SetActive(true);
        }

        public void OnChangeCheckToggle()
        {
            var toggle = UIToggle.current;
            switch (toggle.value)
            {
                case true:
                    nextBtn.gameObject.SetActive(true);
                    break;
                case false:
                    nextBtn.gameObject.SetActive(false);
                    break;
            }
        }
    }
}
