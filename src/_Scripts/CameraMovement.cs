/*
 * Camera that flies freely on cross-platform input: each frame the Vertical and Horizontal axes
 * move it in its own space, and Mouse X and Mouse Y turn it. After each move its world position is
 * clamped into the box set by the six limit fields. All six default to 0, so unless they are set
 * the camera is held at the origin.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour {

    float MoveX;
    float MoveY;
    float LookX;
    float LookY;

    public float MoveSpeed = 1f;
    public float RotateSpeed = 1f;

    Transform Self;

    public float xMinLimit;
    public float xMaxLimit;
    public float yMinLimit;
    public float yMaxLimit;
    public float zMinLimit;
    public float zMaxLimit;


    // Use this for initialization
    void Start () {
        Self = GetComponent<Transform>();
	}
	
	// Update is called once per frame
	void Update () {
        // Vertical drives forward motion and Horizontal drives sideways motion, whatever the field
        // names suggest.
        MoveX = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical") * MoveSpeed;
        MoveY = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Horizontal") * MoveSpeed;

        LookX = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse X") * RotateSpeed;
        LookY = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse Y") * RotateSpeed;

        MoveCamera(MoveX, MoveY);
        RotateCamera(LookX, LookY);
	}

    void MoveCamera(float x, float y)
    {
        Self.Translate(y * Time.deltaTime, 0f, x * Time.deltaTime, Space.Self);
        // Clamping runs after Translate, so the camera can never leave the box, even for one
        // frame.
        Self.position = new Vector3(Mathf.Clamp(Self.position.x, xMinLimit, xMaxLimit),
            Mathf.Clamp(Self.position.y, yMinLimit, yMaxLimit),
            Mathf.Clamp(Self.position.z, zMinLimit, zMaxLimit));
    }

    void RotateCamera(float x, float y)
    {
        // Yaw turns around the world up axis so the horizon stays level. Pitch uses the camera's
        // own right axis, and Mouse Y is negated so moving the mouse up tilts the view up.
        Self.Rotate(0, x * Time.deltaTime, 0,Space.World);
        Self.Rotate(-y * Time.deltaTime, 0f, 0f, Space.Self);        
    }
}
