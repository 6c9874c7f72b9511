/*
 * Moves an AI unit forward at MoveSpeed each call and turns it toward a desired direction;
 * AIBehaviour passes the agent's desiredVelocity while chasing. The direction is converted to
 * local space and flattened against an upward ground normal. Atan2 of that direction gives a
 * signed turn angle in radians.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class AIMovement : MonoBehaviour {

    [HideInInspector]
    public float MoveSpeed; //Movement speed according to game parameters
    float TurnSpeed; //Rotation speed according to game parameters

    float m_TurnAmount;
    Vector3 m_GroundNormal = Vector3.up;
    public float Multiplier = 100f;

    Transform Self;

	// Use this for initialization
	void Start () {
        Self = GetComponent<Transform>();        
        // Random.Range with int arguments picks a value from 5 to 8.
        TurnSpeed = Random.Range(5, 9);
	}

    public void Move(Vector3 Rotation, bool CanMove) {
        if(CanMove)
        {
            if (Rotation.magnitude > 1f) Rotation.Normalize();
            Rotation = transform.InverseTransformDirection(Rotation);
            Rotation = Vector3.ProjectOnPlane(Rotation, m_GroundNormal);

            m_TurnAmount = Mathf.Atan2(Rotation.x, Rotation.z);
            // Forward motion does not depend on the size of the given direction, only on
            // MoveSpeed.
            Self.Translate(Vector3.forward * Time.deltaTime * MoveSpeed);
            // The angle in radians is multiplied by 1000 per second and applied as degrees. For
            // example, 0.1 rad at 60 fps turns about 1.7 degrees this frame.
            Self.Rotate(0f, m_TurnAmount * 1000 * Time.deltaTime, 0f);
        }        
    }

}
