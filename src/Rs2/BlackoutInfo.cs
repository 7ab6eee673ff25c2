/*
 * Switches the scene into a darkened backdrop and back. activate shows either the boss background
 * or a tinted filter, plus an optional floor filter placed just under the target floor. It also
 * turns on the background camera, sets the main camera to clear only depth, and removes the
 * background camera's layers from the main camera, saving the old mask and clear flags first.
 * fadeOut and fadeIn are then called once per frame to move the filters' shared alpha, and
 * deactivate restores the saved camera settings.
 */
using UnityEngine;

namespace Rs2
{
	[System.Serializable]
    public class BlackoutInfo
    {
        public float fadeSpeed;
        public float fadeOutAlpha;
        public Camera backgroundCamera;
        public Renderer filter;
        public Renderer floorFilter;
        public GameObject bossEncounterBg;
        
        private float _maxFadeOutAlpha;
        private Color _color;
        private int _mainCameraLayerMask;
        private CameraClearFlags _mainCameraClearFlags;

        /// <summary>
        /// True while the background camera's own object is active; activate turns it on and
        /// deactivate turns it off.
        /// </summary>
        public bool isActivated
        {
            get
            {
                return backgroundCamera.gameObject.activeSelf;
            }
        }

        public void activate(Camera mainCamera, float maxFadeOutAlpha, bool isBossEncounter, Transform targetFloorTransform)
        {
            #region Filter usage
            {
                if (isBossEncounter)
                {
                    bossEncounterBg.SetActive(true);
                    filter.gameObject.SetActive(false);

                    if (null != floorFilter)
                        floorFilter.gameObject.SetActive(false);
                }
                else
                {
                    bossEncounterBg.SetActive(false);
                    filter.gameObject.SetActive(true);

                    if (null != targetFloorTransform && null != floorFilter)
                    {
                        floorFilter.gameObject.SetActive(true);
                        // The floor filter moves into the floor's parent space; deactivate puts it
                        // back under the background camera object, where it goes inactive along
                        // with that object.
                        floorFilter.gameObject.transform.parent = targetFloorTransform.parent;

                        Vector3 v = Position.raycastToGround(targetFloorTransform.position, 2048, 2f, 100f);
                        // The point returned by Position.raycastToGround is lowered 0.03 units so
                        // the filter lies just under the floor surface.
                        v.y -= 0.03f;

                        floorFilter.gameObject.transform.position = v;
                        floorFilter.gameObject.transform.localRotation = Quaternion.identity;
                    }
                }

                backgroundCamera.gameObject.SetActive(true);
            }
            #endregion

            // A cap of zero or less falls back to the serialized fadeOutAlpha.
            _maxFadeOutAlpha = maxFadeOutAlpha > 0 ? maxFadeOutAlpha : fadeOutAlpha;

            _color = filter.material.color;
            // The filter's tint is kept, but the alpha starts at zero so fadeOut begins from fully
            // transparent.
            _color.a = 0f;
            setColor();

            _mainCameraClearFlags = mainCamera.clearFlags;
            mainCamera.clearFlags = CameraClearFlags.Depth;

            #region Overload: layer mask usage
            {
                _mainCameraLayerMask = mainCamera.cullingMask;

                if (isBossEncounter)
                    mainCamera.cullingMask = 256;

                // In a boss encounter the saved mask is first replaced by a fixed one; in every
                // case the background camera's layers are then cleared from the main camera's
                // mask.
                mainCamera.cullingMask &= ~backgroundCamera.cullingMask;
            }
            #endregion
        }

        public void deactivate(Camera mainCamera)
        {
            #region Filter usage
            {
                _color.a = 0f;

                backgroundCamera.gameObject.SetActive(false);

                if(null != floorFilter)
                {
                    floorFilter.gameObject.transform.parent = backgroundCamera.gameObject.transform;
                }
            }
            #endregion
            
            #region Overload: layer mask usage
            {
                mainCamera.cullingMask = _mainCameraLayerMask;
            }
            #endregion

            mainCamera.clearFlags = _mainCameraClearFlags;
        }
        
        public bool fadeOut()
        {
            // For example, fadeSpeed 10 at 0.02 s per frame adds 0.2 each call, so alpha goes 0.2,
            // 0.4, 0.6; with a cap of 0.5 the third call returns true without writing, and the
            // materials stay at 0.4.
            _color.a += fadeSpeed * Time.deltaTime;

            if (_color.a > _maxFadeOutAlpha)
            {
                return true;
            }

            setColor();

            return false;
        }

        public bool fadeIn()
        {
            _color.a -= fadeSpeed * Time.deltaTime;

            // Mirrors fadeOut: once alpha drops below zero this returns true, and the materials
            // keep their last non-negative value.
            if (_color.a < 0f)
            {
                return true;
            }

            setColor();

            return false;
        }

        private void setColor()
        {
            filter.material.color = _color;
           
            if(null != floorFilter)
                floorFilter.material.color = _color;
        }
    }
}
