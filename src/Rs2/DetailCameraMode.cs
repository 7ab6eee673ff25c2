/*
 * Switches between a lobby view and a detail view: open activates this object, runs the detail
 * callback, then turns the main play camera off, and close undoes these steps in reverse order.
 * setCameraFunc must run before either, since both call the stored delegates directly.
 */
using UnityEngine;

namespace Rs2 {
    public class DetailCameraMode : MonoBehaviour {
        public delegate void dChangeView();

        dChangeView showLobbyCamera;
        dChangeView showDetailCamera;

        public void setCameraFunc(dChangeView showLobby, dChangeView showDetail) {
            showLobbyCamera = showLobby;
            showDetailCamera = showDetail;
        }

        public void open() {
            gameObject.SetActive(true);
            showDetailCamera();

            MonoSingleton<MainPlayCamera>.instance.enableMainCamera(false);
        }

        public void close() {
            MonoSingleton<MainPlayCamera>.instance.enableMainCamera(true);

            showLobbyCamera();
            gameObject.SetActive(false);
        }
    }
}
