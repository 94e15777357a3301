/*
 * Plays a one-shot car animation. Hit spawns prefabTargetCar at this object and Update moves it
 * through localMovePos in order, with each point converted from this object's local space. When
 * the car reaches the last point it is destroyed, and the next Hit can start again.
 */
using UnityEngine;

public class move_car : MonoBehaviour {
	public GameObject prehabTargetCar;
	public Vector3[] localMovePos;
	public float MovePerTime;
	public float RollPerTime;

	private bool isMove;
	private int pos;
	private GameObject goCar = null;
	private Vector3 tarVec;
	private Quaternion tarQue;

	// Use this for initialization
	void Start () {
		goCar = null;
		isMove = false;
	}

	public void Hit(){
		// Hits are ignored while a car is already travelling. localMovePos needs at least one
		// point.
		if (isMove) {
			return;
		}

		pos = 0;
		tarQue = Quaternion.LookRotation (transform.TransformPoint (localMovePos [pos]) - transform.position);
		tarVec = transform.TransformPoint (localMovePos [pos]);
		goCar = Instantiate (prehabTargetCar, transform.position, tarQue) as GameObject;
		isMove = true;
	}

	// Update is called once per frame
	void Update () {
		if (!isMove) {
			return;
		}

		// The rotation is smoothed by a factor of RollPerTime times the frame time, while the
		// position moves at a fixed MovePerTime units per second.
		goCar.transform.rotation = Quaternion.Lerp (goCar.transform.rotation, tarQue, RollPerTime * Time.deltaTime);
		goCar.transform.position = Vector3.MoveTowards (goCar.transform.position, tarVec, MovePerTime * Time.deltaTime);

		if( Vector3.Distance( goCar.transform.position, tarVec ) <= 0.01f ){
			pos++;
			if( pos < localMovePos.Length ){
				tarVec = transform.TransformPoint( localMovePos[pos] );
				// Each new heading is aimed from the car's current position, not from this object,
				// toward the next point.
				tarQue = Quaternion.LookRotation(transform.TransformPoint (localMovePos [pos]) - goCar.transform.position);
			}else{
				Destroy( goCar );
				goCar = null;
				isMove = false;
				return;
			}
		}
	}
}
