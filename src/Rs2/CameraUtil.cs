using UnityEngine;

namespace Rs2
{
    public static class CameraUtil
    {
        #region Func

        /// <summary>
        /// Whether the target's position falls inside the camera's view. margin widens (or, when
        /// negative, narrows) the view on every side as a fraction of its size, so 0.1 also
        /// accepts a point just 10% outside the screen edge. A point behind the camera is never
        /// visible.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool isVisible(Camera camera, Transform target, float margin)
        {
            Vector3 screenPoint = camera.WorldToScreenPoint(target.position);
            if (screenPoint.z <= 0f)
            {
                return false;
            }

            Rect pixelRect = camera.pixelRect;

            // Viewport coordinates run 0 to 1 across the camera's part of the screen.
            float x = (screenPoint.x - pixelRect.x) / pixelRect.width;
            float y = (screenPoint.y - pixelRect.y) / pixelRect.height;

            return -margin <= x && x <= 1f + margin && -margin <= y && y <= 1f + margin;
        }

        #endregion
    }
}
