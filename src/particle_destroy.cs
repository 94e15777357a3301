using UnityEngine;
/// <summary>
/// Removes its own object endTime seconds after Start.
/// </summary>
public class particle_destroy : MonoBehaviour
{
	public float endTime;
	private float tm;
	// Use this for initialization
	void Start ()
	{
		tm = 0f;
	}
	
	// Update is called once per frame
	void Update()
	{
		tm += Time.deltaTime;
		if( tm >= endTime )
		{ Destroy(this.gameObject); }
	}
}
