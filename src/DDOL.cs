/*
 * Persists across scene loads and shows its GUIText only from level index 2.
 */
using UnityEngine;

public class DDOL : MonoBehaviour {
	void Awake () {
		DontDestroyOnLoad (gameObject);
	}

	void Update(){
		guiText.enabled = Application.loadedLevel >= 2;
	}
}
