using UnityEngine;

public class AutoDrop : MonoBehaviour
{
	private float	orgTime = 0;

	// Use this for initialization
	void Start ()
	{
		// -1 starts the timer at the first Update. Gravity switches on five seconds after that.
		orgTime = -1;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( orgTime < 0 )
		{
			orgTime = Time.time;
		}

		if( Time.time - orgTime > 5 )
		{
			rigidbody.useGravity = true;
		}
	}
}
