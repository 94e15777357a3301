using UnityEngine;

/// <summary>
/// Shows how many frames ran in the last second.
/// </summary>
public class fps : MonoBehaviour {

	public GUIText gtxt;

	int cnt;
	float tm;
	// Use this for initialization
	void Start () {
		tm = 0;
		cnt = 0;
	}

	// Update is called once per frame
	void Update () {
		cnt++;
		tm += Time.deltaTime;
		if (tm >= 1) {
			// Subtracting 1 keeps the leftover time, so the next window starts on time.
			tm--;
			gtxt.text = cnt.ToString ();
			cnt = 0;
		}
	}
}
