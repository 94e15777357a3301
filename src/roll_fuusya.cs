/*
 * Spins rollObj around a fixed pivot at rollDeg degrees per second; after Hit, the speed jumps to
 * 30 times that rate and eases back to normal over 3 seconds.
 */
using UnityEngine;

public class roll_fuusya : MonoBehaviour
{
	public GameObject rollObj;
	public GameObject rollPointObj;
	public float rollDeg;
	private const float _HitRollTime = 3f;
	private const float _HitRollSpeed = 30f;
	
	private Vector3 rollVec;
	private Vector3 rpoPos;
	private float hitTime;
	private float hitSpeed;
	
	// Use this for initialization
	void Start()
	{
		// The axis is forward turned 90 degrees about Y. It is captured once, together with the
		// pivot, so moving the object later moves neither.
		rollVec = Quaternion.Euler(0,-90,0)*transform.forward;
		rpoPos = rollPointObj.transform.position;
		hitTime = 0f;
		hitSpeed = 1f;
	}
	
	public void Hit()
	{
		hitTime = _HitRollTime;
	}
	
	// Update is called once per frame
	void Update()
	{
		if( hitTime > 0f ) { hitTime -= Time.deltaTime;
			hitSpeed = Mathf.Lerp(1f,_HitRollSpeed,hitTime/_HitRollTime);
		}
		rollObj.transform.RotateAround( rpoPos, rollVec, rollDeg*hitSpeed*Time.deltaTime );
	}
}
