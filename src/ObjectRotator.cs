using UnityEngine;

public class ObjectRotator : MonoBehaviour {

	public Vector3 eulerAngles;
	private Transform thisTransform;
	
	// Use this for initialization
	void Start () {
		thisTransform = transform;
	}
	
	// Update is called once per frame
	void Update () {
		thisTransform.Rotate(eulerAngles * Time.deltaTime);
	}
	
	/// <summary>
	/// Disabling when off-screen stops Update, so objects only spin while some camera sees them.
	/// </summary>
	void OnBecameVisible() {
		enabled = true;
	}
	
	void OnBecameInvisible() {
		enabled = false;
	}
}
