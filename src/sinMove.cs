using UnityEngine;

/// <summary>
/// Swings the bottom offset between 0 and 62 and keeps the x value read in Start.
/// </summary>
public class sinMove : MonoBehaviour
{
	Vector2 v;
	public RectTransform recT;

	// Start is called before the first frame update
	void Start()
    {
		v = recT.offsetMin;
	}

    // Update is called once per frame
	void Update()
    {
		// Abs folds the sine into 0 to 1, and at 0.1 rad/s one full rise and fall takes about 31
		// seconds.
		v.y = Mathf.Abs( Mathf.Sin( Time.time * 0.1f ) ) * 62; 
		recT.offsetMin = v;
	}
}
