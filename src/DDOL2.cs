/*
 * Keeps this game object alive when a new scene loads.
 */
using UnityEngine;

public class DDOL2 : MonoBehaviour {
	void Awake () {
		DontDestroyOnLoad (gameObject);
	}
}
