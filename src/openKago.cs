/*
 * Opens a basket by turning its two sides ±90° about Z and its back −90° about X from identity,
 * over 0.6 s after Open. Shake jitters the basket around its start position and ShakeEnd restores
 * it. isOpenEnd is true whenever no opening is running, including before Open.
 */
using UnityEngine;

public class openKago : MonoBehaviour {

	public GameObject kagoL;
	public GameObject kagoR;
	public GameObject kagoB;

	// あけるねぇ
	Quaternion queL,queR,queF;

	Vector3 myPos;

	bool isMove;

	// Use this for initialization
	void Start () {
		queL	=	Quaternion.Euler (0f, 0f, 90f);
		queR	=	Quaternion.Euler (0f, 0f, -90f);
		queF	=	Quaternion.Euler (-90f, 0f, 0f);
		myPos = transform.position;
		isMove = false;
	}

	Vector3 sV;

	public void Shake(float add){
		sV = myPos;
		// Offsets x and z by up to ±0.1·add from the start position.
		sV.x += Random.Range (-0.1f * add, 0.1f * add);
		sV.z += Random.Range (-0.1f * add, 0.1f * add);
		transform.localPosition = sV;
	}

	public void ShakeEnd(){
		transform.position = myPos;
	}

	public void Open(){
		tm = 0;
		isMove = true;
	}

	public bool isOpenEnd(){
		return isMove == false;
	}

	float tm;

	// Update is called once per frame
	void Update () {
		if (isMove == false)return;
		// tm reaches 1 after 0.6 s; Lerp clamps, so any overshoot still lands exactly open.
		tm += Time.deltaTime / 0.6f;
		kagoL.transform.localRotation = Quaternion.Lerp (Quaternion.identity, queL, tm);
		kagoR.transform.localRotation = Quaternion.Lerp (Quaternion.identity, queR, tm);
		kagoB.transform.localRotation = Quaternion.Lerp (Quaternion.identity, queF, tm);

		if(tm>=1){
			isMove = false;
		}
	}
}
