/*
 * Spins its object by adding z-axis torque every physics step.
 */
using UnityEngine;

public class AutoRotate13 : MonoBehaviour
{
    void FixedUpdate()
    {
        rigidbody.AddTorque(0.0f, 0.0f, 500.0f);
    }
}
