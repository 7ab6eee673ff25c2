/*
 * Turns this object about its own Y axis in response to horizontal drags. The drags come either
 * from a plain OnDrag message carrying a delta or from EasyTouch drag events. setEntityCamera
 * stores the camera's transform and switches to EasyTouch mode: it registers that camera with
 * EasyTouch, removes the main play camera and subscribes the three drag handlers. OnDisable undoes
 * all of this. While EasyTouch mode is on, OnDrag is ignored.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;

namespace Rs2
{
    /// <summary>
    /// 用于GUI场景编辑器呈现 entity 时，entity的旋转控制
    /// </summary>
    public class HomeRotate : MonoBehaviour
    {
        /// <summary>
        /// Gestures with this many touches or more are dropped, so only single-finger drags rotate.
        /// </summary>
        const int MAX_TOUCH_NUM = 2;

        /// <summary>
        /// Cached in Awake and used by rotateTarget.
        /// </summary>
        Transform _transform;
        float rotateSpeed = 1f;
        /// <summary>
        /// Set by setEntityCamera; its Camera is added to EasyTouch on enable and removed on
        /// disable.
        /// </summary>
        Transform camTS;
        /// <summary>
        /// Set by DragStart and cleared by DragEnd, so Easy_On_Drag acts only inside one drag.
        /// </summary>
        bool beDragging = false;
        /// <summary>
        /// Becomes true only after setEasyTouch(true) passes the existence check; it mutes OnDrag
        /// and tells the disable path that there are handlers to remove.
        /// </summary>
        bool _usingEasyTouch = false;

        void Awake()
        {
            _transform = transform;
        }
        void OnDisable()
        {
            // Does nothing if EasyTouch mode was never entered.
            setEasyTouch(false);
        }
        void OnDrag(Vector2 delta)
        {
            if (_usingEasyTouch)
            {
                return;
            }

            // A rightward delta of 10 at speed 1 gives -5 degrees.
            rotateTarget(-0.5f * delta.x * rotateSpeed);
        }
        void Easy_On_Drag(Gesture gesture)
        {
            // A drag event rotates only if it has a swipe direction, uses a single touch and
            // arrives between DragStart and DragEnd.
            if (gesture.swipe == EasyTouch.SwipeDirection.None)
            {
                return;
            }
            if (gesture.touchCount >= MAX_TOUCH_NUM)
            {
                return;
            }
            if (!beDragging)
            {
                return;
            }

            Vector2 swipeVec = gesture.swipeVector;
            // Only the horizontal swipe component is used, with the same scale as OnDrag.
            rotateTarget(-0.5f * swipeVec.x * rotateSpeed);
        }

        void Easy_On_DragStart(Gesture gesture)
        {
            beDragging = true;
        }
        void Easy_On_DragEnd(Gesture gesture)
        {
            beDragging = false;
        }

        public void setEntityCamera(UICamera entityCamera)
        {
            // With a null camera the mode stays off, and OnDrag keeps driving rotation.
            if (null == entityCamera)
            {
                return;
            }

            camTS = entityCamera.transform;
            setEasyTouch(true);
        }

        void setEasyTouch(bool enable)
        {
            if (enable)
            {
                // Returning here leaves _usingEasyTouch false, so OnDrag stays active.
                if (!InputManager.isEasyTouchExists())
                {
                    return;
                }

                if (null != camTS)
                {
                    EasyTouch.AddCamera(camTS.GetComponent<Camera>(), false);
                }

                // The main play camera is removed while this mode is on and added back on disable.
                if (MonoSingleton<MainPlayCamera>.hasInstance())
                {
                    EasyTouch.RemoveCamera(MonoSingleton<MainPlayCamera>.instance.GetComponent<Camera>());
                }

                EasyTouch.On_DragStart += Easy_On_DragStart;
                EasyTouch.On_Drag += Easy_On_Drag;
                EasyTouch.On_DragEnd += Easy_On_DragEnd;
                EasyTouch.Set3DPickableLayer(-1);
            }
            else
            {
                if (!_usingEasyTouch)
                {
                    return;
                }

                EasyTouch.On_DragStart -= Easy_On_DragStart;
                EasyTouch.On_Drag -= Easy_On_Drag;
                EasyTouch.On_DragEnd -= Easy_On_DragEnd;

                if (MonoSingleton<MainPlayCamera>.hasInstance())
                {
                    EasyTouch.AddCamera(MonoSingleton<MainPlayCamera>.instance.GetComponent<Camera>(), false);
                }

                if (null != camTS)
                {
                    EasyTouch.RemoveCamera(camTS.GetComponent<Camera>());
                }
            }
            // Reached only after a successful enable or an actual disable.
            _usingEasyTouch = enable;
        }

        /// <summary>
        /// 绕自身y轴旋转
        /// </summary>
        /// <param name="angleY"></param>
        private void rotateTarget(float angleY)
        {
            // Multiplying on the right applies the turn in local space, so the turns accumulate
            // about the object's own Y axis.
            _transform.localRotation *= Quaternion.Euler(0, angleY, 0);
        }
    }
}
