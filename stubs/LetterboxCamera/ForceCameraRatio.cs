// Stand-in for the LetterboxCamera plug-in: it letterboxes cameras to a fixed ratio. Nothing is
// rendered here, so it only holds the cameras it was given.
using System.Collections.Generic;
using UnityEngine;

namespace LetterboxCamera
{
    public class CameraRatio
    {
        public Camera camera;
        public Vector2 anchor;

        public CameraRatio(Camera camera, Vector2 anchor)
        {
            this.camera = camera;
            this.anchor = anchor;
        }
    }

    public class ForceCameraRatio : MonoBehaviour
    {
        public List<CameraRatio> cameras = new List<CameraRatio>();

        public void updateSceneCamera()
        {
        }

        public void CalculateAndSetCameraRatios(CameraRatio cameraRatio)
        {
            cameras.Add(cameraRatio);
        }
    }
}
