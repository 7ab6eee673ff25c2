/*
 * Shows a quit dialog whose image and link come from the server, letting the player quit the
 * application or dismiss the dialog. show loads the prefab and requests the dialog data; only a
 * successful reply adds the dialog under the UI root and calls open, which starts the image
 * download. A static instance, set while the component is enabled, stops show from opening a
 * second dialog, and closing destroys the object and clears it.
 */
using Rs2;
using Rs2.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class Four33Quit : MonoBehaviour
    {
        [SerializeField]
        private UITexture image;

        private static Four33Quit _instance;

        private Rs2.Protocol.QuitOutput _info;

        private void Awake()
        {
            GUIDepthObject component = GetComponent<GUIDepthObject>();
            // Closing through the depth system runs the same teardown as the close button.
            component.closeEvent = new Action(Close);
        }

        private void OnEnable()
        {
            _instance = this;
        }

        private void OnDisable()
        {
            _instance = null;
        }

        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape) && !Singleton<DialogBaseOrderController>.hasInstance())
            {
                gevClose();
            }
        }

        public void gevClose()
        {
            gameObject.SetActive(false);
            UnityEngine.Object.Destroy(gameObject);
            _instance = null;
        }

        public void gevImageClicked()
        {
            if (!string.IsNullOrEmpty(_info.LinkUrl))
            {
                UnityEngine.Application.OpenURL(_info.LinkUrl);
            }
        }

        public void gevMoreGames()
        {
        }

        public void gevQuit()
        {
            GameManager.quitApplication();
        }

        public static bool show(UIRoot uiRoot)
        {
            if (_instance != null)
            {
                // An already open dialog counts as success, so no second request or instance is
                // made.
                return true;
            }
            if (uiRoot == null)
            {
                return false;
            }
            GameObject guiPrefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab("dormenia_quit");
            if (guiPrefab == null)
            {
                return false;
            }
            MonoSingleton<SessionManager>.instance.get433Quit((requestResultCode, result, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    GameObject gameObject = NGUITools.AddChild(uiRoot.gameObject, guiPrefab);
                    Four33Quit component = gameObject.GetComponent<Four33Quit>();
                    component.open(result);
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
                    // On a failed request the error is logged and the app quits without showing
                    // the dialog.
                    GameManager.quitApplication();
                }
            });
            // true means the request was sent, not that the dialog appeared; the reply arrives
            // later through the callback.
            return true;
        }

        public void open(Rs2.Protocol.QuitOutput info)
        {
            _info = info;
            StartCoroutine(setImage());
        }

        private IEnumerator setImage()
        {
            // With no image URL the texture is left as it was set in the prefab.
            if (string.IsNullOrEmpty(_info.ImageUrl))
            {
                yield break;
            }
            WWW www = new WWW(_info.ImageUrl);
            yield return www;
            image.mainTexture = www.textureNonReadable;
        }

        private void Close()
        {
            gevClose();
        }
    }
}
