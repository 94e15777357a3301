/*
 * Spaces each rollObjs entry evenly on a circle of radius rollR in the local Y-Z plane around
 * rollPointObj. The circle turns at rollDeg degrees per second, and for 3 seconds after Hit it
 * turns up to 30 times faster.
 */
using UnityEngine;

public class roll_kanransya : MonoBehaviour
{
	public GameObject[] rollObjs;
	public GameObject rollPointObj;
	public float rollDeg;
	public float rollR;
	private float rollDeg2;
	private float baseDeg = 0f;
	private const float _HitRollTime = 3f;
	private const float _HitRollSpeed = 30f;
	
	private float degPerNum;
	private Vector3 rpoPos;
	private float hitTime;
	private float hitSpeed;
	
	private int ui;
	private Vector3 uPos = Vector3.zero;
	
	// Use this for initialization
	void Start()
	{
		baseDeg = 0f;
		// Spacing in radians, e.g. 8 objects are 45 degrees apart.
		degPerNum = 360f/rollObjs.Length*Mathf.Deg2Rad;
		rollDeg2 = rollDeg*Mathf.Deg2Rad;
		rpoPos = rollPointObj.transform.localPosition;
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
		baseDeg += rollDeg2*hitSpeed*Time.deltaTime;
		// Subtracting one full turn keeps baseDeg small.
		if( baseDeg >= Mathf.PI*2 ) { baseDeg -= Mathf.PI*2; }
		ui = 0;
		while( ui < rollObjs.Length ) {
			uPos.z = Mathf.Cos(baseDeg+degPerNum*ui)*rollR;
			uPos.y = Mathf.Sin(baseDeg+degPerNum*ui)*rollR;
			// rpoPos is a local position, so the circle follows the object's own position and
			// rotation.
			rollObjs[ui].transform.position = transform.TransformPoint(rpoPos+uPos);
			ui++;
		}
	}
}
