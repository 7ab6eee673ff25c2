// Stand-in for the HUD Text add-on's UIFollowTarget (keeps a UI element over a 3D object on
// screen): nothing is drawn here; it holds the target and the camera that sees it.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
}
