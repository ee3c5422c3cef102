/*
 * Applies a constant negative-Z torque to the attached rigidbody every physics step.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
	private void FixedUpdate ()
	{
		rigidbody.AddTorque( 0, 0, -5 );
	}
}
