/*
 * Every half second, turns the object at most 5 degrees toward the rotation that faces straight
 * away from the object named MyCar; for 3 seconds after Hit, it spins about Y instead.
 */
using UnityEngine;
using System;

public class roll_moai : MonoBehaviour
{
	private const float _IntervalRoll = 0.5f;
	private const float _RollDeg = 5f;
	private const float _HitRollSpeed = 360f;
	private const float _HitRollTime = 3f;
	
	private float intervalTime;
	private float roll = 0f;
	
	private GameObject targetG;
	
	private float hitTime;
	
	// Use this for initialization
	void Start()
	{
		targetG = GameObject.Find("MyCar");
		intervalTime = _IntervalRoll;
		// Picks a random spin direction for Hit.
		roll = (UnityEngine.Random.value>=0.5f)?_RollDeg:-_RollDeg;
		hitTime = 0f;
	}
	
	public void Hit()
	{
		hitTime = _HitRollTime;
	}
	
	// Update is called once per frame
	void Update()
	{
		if( hitTime > 0f ) { hitTime -= Time.deltaTime;
			// The spin rate is roll times a factor that eases from 360 down to 1, so it starts at
			// 1800 degrees per second; rebuilding from Y alone sets the X and Z tilt to 0.
			transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y+roll*Mathf.Lerp(1f,_HitRollSpeed,hitTime/_HitRollTime)*Time.deltaTime, 0);
		}
		else
		{
		intervalTime -= Time.deltaTime;
		if( targetG != null ) {
			if( intervalTime <= 0 ) {
				intervalTime = _IntervalRoll;
				transform.rotation = Quaternion.RotateTowards( transform.rotation,
				 Quaternion.LookRotation( transform.position-targetG.transform.position ),
				 _RollDeg);
			}
		}
		}
	}
}
