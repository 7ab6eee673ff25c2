namespace Rs2 {
using UnityEngine;

public class RotateTransform : MonoBehaviour
{
	[SerializeField] private float speedX;
	[SerializeField] private float speedY;
	[SerializeField] private float speedZ;

	private Transform _transform;

    // Use this for initialization
    void Awake()
    {
		_transform = transform;
    }

    // Update is called once per frame
    void Update()
    {
		// Speeds are degrees per second on each axis; multiplying by deltaTime keeps the spin
		// independent of frame rate, e.g. 90 on Y turns a quarter each second.
		Vector3 speed = new Vector3(speedX, speedY, speedZ);
		_transform.Rotate(speed * Time.deltaTime);
    }
}
}
