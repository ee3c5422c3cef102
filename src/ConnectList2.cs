/*
 * Exposes an array of rigidbodies set on the component; it has no behavior of its own.
 */
using UnityEngine;

public class ConnectList2 : MonoBehaviour {

	public Rigidbody[]	rbs;
}
