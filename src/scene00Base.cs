using UnityEngine;

public class scene00Base : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// The boot scene goes straight to the title with a 1 second fade.
		SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel ("scene00Title", 1f);
	}
}
