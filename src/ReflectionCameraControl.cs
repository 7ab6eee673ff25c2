/*
 * Flips backface culling only during this camera's render and re-sets its target texture after
 * each render.
 */
using UnityEngine;
public class ReflectionCameraControl : MonoBehaviour {
	void OnPreRender(){
		GL.SetRevertBackfacing (true);
	}
	void OnPostRender(){
		this.GetComponent<Camera> ().targetTexture = MirrorReflection.m_ReflectionTexture;
		GL.SetRevertBackfacing (false);
	}

	void OnDestroy(){
		GL.SetRevertBackfacing(false);
	}
}
