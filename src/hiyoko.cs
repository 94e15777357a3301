/*
 * Animates and moves one chick. Its wings and legs flap from a sine of time, and a Status state
 * machine in Update decides where it goes: 0 bobs in place, 10–12 (started by hiyokoEscape) fly it
 * out along targetVec while it grows to full size, 13 (hiyokoMovieSkip) puts it straight at a
 * landing spot, and 20 wanders the road grid. While wandering, entering a new 10-unit block calls
 * myTurn to pick a new heading, and a trigger tagged "hitobj_car" starts a spinning hop. CatchOk
 * parents it to a given transform and switches to 98/99, which lower it into place and bob it in
 * local space.
 */
using UnityEngine;

public class hiyoko : MonoBehaviour {

	// 道路の幅
	const float _RoadHaba = 1.0f;

	public GameObject wingL;
	public GameObject wingR;
	public GameObject regL;
	public GameObject regR;

	public ParticleSystem particle;

	/// <summary>
	/// Random phase in [0, 4π), so each chick has its own point in the flap cycle.
	/// </summary>
	float addTime;

	Vector3 mypos,mypos1st,mypos1stLocal;
	Vector3 targetVec;
	float mySpeed;
	/// <summary>
	/// Heading index 0–3. targetVec is forward turned 90°·vec0123 about Y, so 0 is +z, 1 is +x, 2
	/// is −z and 3 is −x.
	/// </summary>
	int vec0123;
	/// <summary>
	/// Block index along the travel axis, recorded at the last turn and compared every frame in
	/// state 20.
	/// </summary>
	int myXZpos;
	bool parEmit;

	bool isCatch,isCatchB;

	int Status;

	bool isJump;

	float jumpTm;

	// 羽、足の動きの動的計算用
	int mti,mtx,mtz;
	float tm,uDeg;
	Vector3 uV;

	/// <summary>
	/// Multiplier for flap rate and walking speed: 1 normally, briefly raised to 2 at random and
	/// then decayed back.
	/// </summary>
	float happyTime;

	// Use this for initialization
	void Start () {
		addTime = Random.Range (0f, Mathf.PI * 4f);
		Status = 0;
		mypos = transform.position;
		mypos1st = transform.position;
		mypos1stLocal = transform.localPosition;
		mySpeed = Random.Range (0.6f , 0.99f);
		vec0123 = Random.Range (0, 4);
		targetVec = Quaternion.Euler (0f, 90f * vec0123 + Random.Range(-3f, 3f) , 0f) * (Vector3.forward);
		// Yaw = 90° − atan2(z, x) in degrees turns the model to face targetVec; for example
		// (0,0,1) gives atan2 = 90°, so the yaw is 0.
		transform.rotation = Quaternion.Euler (0f, -Mathf.Rad2Deg * Mathf.Atan2 (targetVec.z, targetVec.x) + 90f, 0f);
		parEmit = false;
		particle.enableEmission = parEmit;
		happyTime = 1.0f;
		isJump = false;
		isCatch = false;
		isCatchB = false;
	}

	public void hiyokoEscape(){
		Status = 10;
	}

	public void hiyokoMovieSkip(){
		Status = 13;
	}

	void OnTriggerEnter(Collider col){
		if (Status == 20) {
			if (col.gameObject.tag != "earth") {
				if (col.gameObject.tag == "hitobj_car" && isJump == false) {
					jumpTm = 0f;
					isJump = true;
				}
			}
		}
	}

	int getXZpos(){
		// Floors, so z = −3 gives block −1, while the ref overload below truncates it to 0.
		return vec0123 == 0 || vec0123 == 2 ? Mathf.FloorToInt(transform.position.z / 10f) : Mathf.FloorToInt(transform.position.x / 10f);
	}
	void getXZpos(ref int x,ref int z){
		// Truncation toward zero makes −9.9 through 9.9 all read as block 0, and myTurn's ±4
		// limits use these values.
		x = (int)(transform.position.x / 10f);
		z = (int)(transform.position.z / 10f);
	}

	int getRandomValue(int[] ary){
		// Uniform pick of one element, so repeated entries weight the outcome.
		return	ary[Random.Range (0, ary.Length)];
	}

	void myTurn(){
		getXZpos (ref mtx, ref mtz);
		switch (vec0123) {
		case 0:
			// The current heading appears once in ten entries and each other heading three times,
			// so the chick goes straight 10% of the time and takes each other direction 30% of the
			// time.
			vec0123	= getRandomValue (new int[]{ 0,1,2,3,1,2,3,1,2,3 });
			break;
		case 1:
			vec0123	= getRandomValue (new int[]{ 1,0,2,3,0,2,3,0,2,3 });
			break;
		case 2:
			vec0123	= getRandomValue (new int[]{ 2,0,1,3,0,1,3,0,1,3 });
			break;
		case 3:
			vec0123	= getRandomValue (new int[]{ 3,0,1,2,0,1,2,0,1,2 });
			break;
		}

		// Near the grid edge an outward heading is replaced. For example, at x block 4 heading +x
		// with z block 5, the pick is −z or −x. The z checks below run after these x checks.
		if (mtx >= 4 && vec0123 == 1) {
			if (mtz >= 4) {
				vec0123	= getRandomValue (new int[]{ 2,3 });
			} else if (mtz <= -4) {
				vec0123	= getRandomValue (new int[]{ 0,3 });
			} else {
				vec0123	= getRandomValue (new int[]{ 0,2,3 });
			}
		}
		if (mtx <= -4 && vec0123 == 3) {
			if (mtz >= 4) {
				vec0123	= getRandomValue (new int[]{ 1,2 });
			} else if (mtz <= -4) {
				vec0123	= getRandomValue (new int[]{ 0,1 });
			} else {
				vec0123	= getRandomValue (new int[]{ 0,1,2 });
			}
		}

		if (mtz >= 4 && vec0123 == 0) {
			vec0123	= getRandomValue (new int[]{ 1,2,3 });
		}
		if (mtz <= -4 && vec0123 == 2) {
			vec0123	= getRandomValue (new int[]{ 0,1,3 });
		}

		// A jitter of ±15° here, wider than the ±3° used at start.
		targetVec = Quaternion.Euler (0f, 90f * vec0123 + Random.Range(-15f, 15f) , 0f) * (Vector3.forward);
		transform.rotation = Quaternion.Euler (0f, -Mathf.Rad2Deg * Mathf.Atan2 (targetVec.z, targetVec.x) + 90f, 0f);
		// Records the block so the next turn happens only on the next crossing.
		myXZpos = getXZpos ();
	}

	public void setParticle(bool tf){
		// Only touches emission when the requested state differs from the current one.
		if (tf != parEmit) {
			parEmit = tf;
			particle.enableEmission = parEmit;
		}
	}

	public void catchBef(){
		// Only sets a flag; isCatch is set separately, by CatchOk.
		isCatchB = true;
	}
	public bool isCatchBef(){
		return isCatchB;
	}

	public bool isCatchOk(){
		return isCatch;
	}

	public void CatchOk(Transform par){
		Status = 98;
		parEmit = false;
		particle.enableEmission = parEmit;
		// Removing the Rigidbody and BoxCollider ends physics and trigger contact for the carried
		// chick.
		Destroy (GetComponent<Rigidbody> ());
		Destroy (GetComponent<BoxCollider> ());
		transform.parent = par;
		transform.localScale = Vector3.one;
		// Places it at the parent's position plus its original local offset, turned by the
		// parent's yaw only.
		transform.position = par.position + Quaternion.Euler (0f, par.rotation.eulerAngles.y, 0f) * (mypos1stLocal);
		mypos = transform.localPosition;
		// Raised by 1.2 so state 98 can lower it to 0.8.
		mypos.y += 1.2f;
		transform.localPosition = mypos;
		isCatch = true;
	}
	
	// Update is called once per frame
	void Update () {
		// |sin| lies in [0,1] and repeats every 1/happyTime seconds, so flapping doubles in speed
		// while happyTime is 2.
		uDeg = Mathf.Abs(Mathf.Sin ((addTime + Time.time * Mathf.PI * happyTime)));
		wingL.transform.localRotation = Quaternion.Euler (0, 0,Mathf.Lerp (-10,-150,uDeg));
		wingR.transform.localRotation = Quaternion.Euler (0, 0,Mathf.Lerp (10,150,uDeg));
		regL.transform.localRotation	= Quaternion.Euler (Mathf.Lerp (-20,+40,uDeg), 0, 0);
		regR.transform.localRotation	= Quaternion.Euler (Mathf.Lerp (+40,-20,uDeg), 0, 0);

		switch (Status) {
		case 0:
			// Bobs between 0.16 and 0.21 in height.
			mypos.y = 0.16f + uDeg * 0.05f;
			transform.position = mypos;
			break;
		case 10:
			tm = 0;
			Status = 11;
			break;
		case 11://飛翔１
			tm += Time.deltaTime;
			mypos = transform.position + targetVec * 0.4f * Time.deltaTime;
			// Over the 2 s of this state, sin(tm·90°) goes 0→1→0, so the chick arcs 0.2 up and
			// comes back to 0.16.
			mypos.y = 0.16f + Mathf.Sin (Mathf.Deg2Rad * tm * 90f) * 0.2f;
			transform.position = mypos;

			if(tm >= 2f){
				mypos = transform.position;
				tm = 0f;
				Status = 12;
			}
			break;
		case 12:
			tm += Time.deltaTime;
			mypos = transform.position + targetVec * 0.4f * Time.deltaTime;
			// Sinks from 0.16 to 0 over 1 s while the scale grows from 0.2 to 1.
			mypos.y = 0.16f * (1f - tm);
			transform.position = mypos;
			transform.localScale = Vector3.Lerp (Vector3.one * 0.2f, Vector3.one, tm);
			if (tm >= 1f) {
				myXZpos = getXZpos ();
				Status = 20;
			}
			break;
		case 13://飛翔後
			// Lands 4–5 units along its heading from its starting point, at full scale.
			mypos = mypos1st + targetVec * Random.Range(4f , 5f);
			mypos.y = 0;
			transform.position = mypos;
			transform.localScale = Vector3.one;
			myXZpos = getXZpos ();
			Status = 20;
			break;
		case 98:
			// Lowers at 1 unit per second; on reaching 0.8 it switches to bobbing in state 99.
			mypos.y = Mathf.MoveTowards (mypos.y, 0.8f, Time.deltaTime);
			if (mypos.y <= 0.8f) {
				mypos.y = 0.8f;
				Status = 99;
			}
			transform.localPosition = mypos;
			break;
		case 99:
			mypos = transform.localPosition;
			mypos.y = 0.8f + uDeg * 0.25f;
			transform.localPosition = mypos;
			break;
		default:
			break;
		}

		// Only state 20 wanders, jumps and turns.
		if (Status != 20)return;

		if (isJump) {
			// The hop lasts 2 s. Its height is sin(π·jumpTm)·0.6, which peaks at 0.6 one second
			// in, and the chick spins at 1080° per second.
			jumpTm += Time.deltaTime / 2f;
			mypos.y = Mathf.Sin (jumpTm * Mathf.PI) * 0.6f;
			transform.RotateAround (transform.position, Vector3.up, 1080f * Time.deltaTime);
			if (jumpTm >= 1f) {
				mypos.y = 0;
				// RotateAround changed the facing, so it is restored from targetVec.
				transform.rotation = Quaternion.Euler (0f, -Mathf.Rad2Deg * Mathf.Atan2 (targetVec.z, targetVec.x) + 90f, 0f);
				isJump = false;
			}
		} else {
			// A 0.2% chance per frame to double the speed; the decay below brings it back near 1
			// in about a second.
			if (Random.value >= 0.998f) {
				happyTime = 2;
			}
			if (happyTime > 1f) {
				happyTime -= Time.deltaTime;
			}
			mypos = transform.position + targetVec * mySpeed * happyTime * Time.deltaTime;
			mypos.y = uDeg * 0.05f;
		}
		transform.position = mypos;
		// Signed offset from the nearest road line (every 10 units), from -5 to 5, so the bounds
		// are checked on both sides.
		uV.x = (mypos.x % 10f + 15f) % 10f - 5f;
		uV.z = (mypos.z % 10f + 15f) % 10f - 5f;

		// Only the component across the road is mirrored, so the chick bounces back into its lane
		// and keeps going along it; vec0123 stays the same.
		switch (vec0123) {
		case 0:
			if (uV.x < -_RoadHaba || uV.x > _RoadHaba) {
				targetVec.x *= -1;
				transform.rotation = Quaternion.Euler (0f, -Mathf.Rad2Deg * Mathf.Atan2 (targetVec.z, targetVec.x) + 90f, 0f);
			}
			break;
		case 1:
			if (uV.z < -_RoadHaba || uV.z > _RoadHaba) {
				targetVec.z *= -1;
				transform.rotation = Quaternion.Euler (0f, -Mathf.Rad2Deg * Mathf.Atan2 (targetVec.z, targetVec.x) + 90f, 0f);
			}
			break;
		case 2:
			if (uV.x < -_RoadHaba || uV.x > _RoadHaba) {
				targetVec.x *= -1;
				transform.rotation = Quaternion.Euler (0f, -Mathf.Rad2Deg * Mathf.Atan2 (targetVec.z, targetVec.x) + 90f, 0f);
			}
			break;
		case 3:
			if (uV.z < -_RoadHaba || uV.z > _RoadHaba) {
				targetVec.z *= -1;
				transform.rotation = Quaternion.Euler (0f, -Mathf.Rad2Deg * Mathf.Atan2 (targetVec.z, targetVec.x) + 90f, 0f);
			}
			break;
		}

		// 現在位置の区画が変わったらターンするvec0123をランダム抽選するゾ
		if (myXZpos != getXZpos ()) {
			myTurn ();
		}
	}
}
