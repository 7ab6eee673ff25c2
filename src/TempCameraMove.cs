/*
 * Flies the object with WASD along its own axes and turns it with the arrow keys, scaling by
 * Time.deltaTime so speed and rotateSpeed are per second.
 */
using UnityEngine;

public class TempCameraMove : MonoBehaviour
{
    public float speed;
    public float rotateSpeed;

    void Start()
    {

    }

    void Update()
    {
        // With speed 5 at 60 frames per second, each held key moves about 0.083 units per frame.
        if (Input.GetKey("w"))
            transform.Translate(Vector3.forward * speed * Time.deltaTime, Space.Self);
        if (Input.GetKey("s"))
            transform.Translate(Vector3.back * speed * Time.deltaTime, Space.Self);
        if (Input.GetKey("a"))
            transform.Translate(Vector3.left * speed * Time.deltaTime, Space.Self);
        if (Input.GetKey("d"))
            transform.Translate(Vector3.right * speed * Time.deltaTime, Space.Self);

        if (Input.GetKey(KeyCode.UpArrow))
            transform.Rotate(Vector3.left * rotateSpeed * Time.deltaTime, Space.Self);
        // Yaw turns about world up while pitch uses the local axis, so no roll builds up.
        if (Input.GetKey(KeyCode.LeftArrow))
            transform.Rotate(Vector3.down * rotateSpeed * Time.deltaTime, Space.World);
        if (Input.GetKey(KeyCode.DownArrow))
            transform.Rotate(Vector3.right * rotateSpeed * Time.deltaTime, Space.Self);
        if (Input.GetKey(KeyCode.RightArrow))
            transform.Rotate(Vector3.up * rotateSpeed * Time.deltaTime, Space.World);
    }
}
