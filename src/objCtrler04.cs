/*
 * Builds and animates an 8×8 city. Init gets road, road-rotation and lot-type grids, either from
 * makeRandomCity or from AndroidInfo.makeArgsData depending on con.TYPE. It then places a base and
 * a model for each lot, and a road plus a street light at each crossing, under parentGo. HitObj is
 * the collision entry point: it counts hits per object instance, plays sounds, and by tag queues
 * bounce, shake or collapse effects, or starts the tower climb. Update runs those queues and the
 * climb every frame. A hitIdCount value of −1 marks a destroyed object, and later hits on it are
 * ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class objCtrler04 : MonoBehaviour {

	public GameObject parentGo;

	/// <summary>
	/// Lots per side; the road grids are one smaller, one per crossing between lots.
	/// </summary>
	public const int MakeXY = 8;
	
	public GameObject earth;

	public GameObject[] objs;		// ビルとオブジェクトとか
	public GameObject[] roads;		// 道路
	public GameObject[] bases;		// 走れる道
	public GameObject[] gaitou;	//　外灯
	
	public GameObject particle_destroObj;	// ぶっこわすパーティクル

	controller04 con;

	List<hitUpdown> hitLst;
	List<hitShake> shkLst;
	List<hitCollapse> clpLst;

	/// <summary>
	/// Hit count per instance ID, or −1 once the object is destroyed.
	/// </summary>
	Dictionary<int,int> hitIdCount;
	
	/// <summary>
	/// Index into roads per crossing; −1 places no road there.
	/// </summary>
	public int[,] roadData;
	public int[,] roadDataDeg;	// 道路データの向き
	
	/// <summary>
	/// 0 idle, 1 sliding to the tower, 2 rising up it, 3 handing control back.
	/// </summary>
	int statusTower;
	float towerY;

	public void Init(controller04 _con){
		con = _con;
		hitLst = new List<hitUpdown> ();
		shkLst = new List<hitShake> ();
		clpLst = new List<hitCollapse> ();

		hitIdCount = new Dictionary<int, int> ();

		statusTower = 0;
		int n;
		GameObject go;
		Vector3 uVec;
		Quaternion uQue;

		// Centers the lots: i = 0 gives x = −35 and i = 7 gives 35, at 10-unit spacing.
		float rd = 35f;

		// Crossings run from −30 to 30, midway between lots.
		float rdr = 30f;

		int[,] types;

		if (con.TYPE == 0) {
			makeRandomCity (out roadData, out roadDataDeg, out types);
		} else {
			AndroidInfo.makeArgsData (out roadData, out roadDataDeg, out types, con.RDATA, con.ODATA);
		}

		earth.transform.position = new Vector3 (0f, -0.2f, 0f);
		for (int i = 0; i < MakeXY; i++) {
			for (int j = 0; j < MakeXY; j++) {
				// An empty lot gets neither a base nor a model.
				if(types[i,j] == -1)continue;
				uQue = Quaternion.Euler(0,90f * Random.Range(0,4),0);
				uVec = new Vector3(-rd + (i * 10),-0.1f , -rd + (j * 10));
				go = Instantiate (bases [Random.Range(0,bases.Length)], uVec, uQue) as GameObject;	go.transform.parent = parentGo.transform;
				n = getModel(types[i,j]);
				uQue = Quaternion.Euler(0,90f * Random.Range(0,4),0);
				uVec = new Vector3(-rd + (i * 10),0f , -rd + (j * 10));
				go = Instantiate (objs [n], uVec, uQue) as GameObject;	go.transform.parent = parentGo.transform;
			}
		}

		for (int i = 0; i < MakeXY - 1; i++) {
			for (int j = 0; j < MakeXY - 1; j++) {
				if (roadData [i, j] != -1) {
					// The street light goes at one of four diagonal offsets of ±1 from the
					// crossing, with a matching diagonal yaw.
					n = Random.Range (0, 4);
					switch (n) {
					case 0:
						uVec = new Vector3 (-rdr + (i * 10) + 1f, 0f, -rdr + (j * 10) + 1f);
						uQue = Quaternion.Euler (0f, 225f, 0f);
						break;
					case 1:
						uVec = new Vector3 (-rdr + (i * 10) - 1f, 0f, -rdr + (j * 10) + 1f);
						uQue = Quaternion.Euler (0f, 135f, 0f);
						break;
					case 2:
						uVec = new Vector3 (-rdr + (i * 10) + 1f, 0f, -rdr + (j * 10) - 1f);
						uQue = Quaternion.Euler (0f, 315f, 0f);
						break;
					default:
						uVec = new Vector3 (-rdr + (i * 10) - 1f, 0f, -rdr + (j * 10) - 1f);
						uQue = Quaternion.Euler (0f, 45f, 0f);
						break;
					}
					go = Instantiate (gaitou [Random.Range (0, gaitou.Length)], uVec, uQue) as GameObject;
					go.transform.parent = parentGo.transform;
					uQue = Quaternion.Euler (0f, 90f * roadDataDeg [i, j], 0f);
					// Raised 0.02 above the bases.
					uVec = new Vector3 (-rdr + (i * 10), 0.02f, -rdr + (j * 10));
					go = Instantiate (roads [roadData [i, j]], uVec, uQue) as GameObject;
					go.transform.parent = parentGo.transform;
				}
			}
		}
	}

	// ランダムに都市を作りますー
	void makeRandomCity(out int[,] r, out int[,] rd,out int[,] o){
		r = new int[MakeXY - 1, MakeXY - 1];
		rd = new int[MakeXY - 1, MakeXY - 1];
		o = new int[MakeXY,MakeXY];
		int n,n2;
		for (int i = 0; i < MakeXY - 1; i++) {
			for (int j = 0; j < MakeXY - 1; j++) {
				// Random roads are 0–3 and never −1, so every crossing gets one; rotations are 0–2
				// quarter turns.
				r [i, j] = Random.Range (0, 4);
				rd [i, j] = Random.Range (0,3);
			}
		}
		for (int i = 0; i < MakeXY; i++) {
			for (int j = 0; j < MakeXY; j++) {
				if (Random.value <= 0.1f) {// 10%の確率で空き地
					o [i, j] = -1;
				} else {
					// Lot code = category·1000 + variant; for example category 8 with variant 4
					// gives 8004.
					n = Random.Range (1, 12);
					n2 = 0;
					switch (n) {
					case 1:
						n2 = Random.Range (0, 6);
						break;
					case 2:
						n2 = Random.Range (0, 6);
						break;
					case 3:
						n2 = Random.Range (0, 3);
						break;
					case 4:
						n2 = Random.Range (0, 3);
						break;
					case 5:
						n2 = Random.Range (0, 3);
						break;
					case 6:
						n2 = Random.Range (0, 3);
						break;
					case 7:
						n2 = Random.Range (0, 3);
						break;
					case 8:
						n2 = Random.Range (0, 9);
						break;
					case 9:
						n2 = Random.Range (0, 6);
						break;
					case 10:
						n2 = Random.Range (0, 3);
						break;
					case 11:
						n2 = Random.Range (0, 3);
						break;
					}
					o [i, j] = n * 1000 + n2;
				}
			}
		}
	}
	int gmi,gmj;
	int getModel(int n){
		// Thousands digit picks a base index in objs and the remainder adds the variant: 8004
		// gives 9+4 = 13 and 1005 gives 23. Random codes reach indices 0–47. An unknown category
		// gives 0.
		gmi = n / 1000;
		gmj = n % 1000;
		switch (gmi) {
		case 1:
			return 18+gmj;
		case 2:
			return 24+gmj;
		case 3:
			return 30+gmj;
		case 4:
			return 33+gmj;
		case 5:
			return 0+gmj;
		case 6:
			return 3+gmj;
		case 7:
			return 6+gmj;
		case 8:
			return 9+gmj;
		case 9:
			return 36+gmj;
		case 10:
			return 42+gmj;
		case 11:
			return 45+gmj;
		default:
			return 0;
		}
	}

	Transform hoTf;

	int id;

	public void HitObj(Collision c,GameObject g){

		// A hit on a child named "collider" is counted for its parent object.
		if (g.name == "collider") {
			hoTf = g.transform.parent;
			if (hoTf != null) {
				g = hoTf.gameObject;
			}
		}

		id = g.GetInstanceID ();
		if (hitIdCount.ContainsKey (id)) {
			// Destroyed objects ignore further hits.
			if (hitIdCount[id] == -1)return;
			hitIdCount[id]++;
		} else {
			hitIdCount.Add(id,1);
		}
		// A new hit restarts the bounce instead of running a second one beside it.
		hitLst.RemoveAll (h => h.gid == id);

		if(g.tag =="hitobj_updown"){
			// Earlier hits bounce; this hit destroys. Thresholds by tag: updown 5, school 6,
			// kyokai 10, gaitou 3, tower_outer 10.
			if (hitIdCount[id] >= 5) {
				con.csMainSound.PlaySoundSE2 (6);
				destro_Obj (c, g, id);
			} else {
				con.csMainSound.PlaySoundSE2 (4);
				hitLst.Add (new hitUpdown (g));
			}
		}
		if(g.tag =="hitobj_school"){
			if (hitIdCount[id] >= 6) {
				con.csMainSound.PlaySoundSE2 (6);
				destro_Obj (c, g, id);
			} else {
				con.csMainSound.PlaySoundSE2 (7);
				hitLst.Add (new hitUpdown (g));
			}
		}
		if(g.tag =="hitobj_kyokai"){
			if (hitIdCount[id] >= 10) {
				con.csMainSound.PlaySoundSE2 (6);
				destro_Obj (c, g, id);
			} else {
				con.csMainSound.PlaySoundSE (8);
				hitLst.Add (new hitUpdown (g));
			}
		}
		if(g.tag =="hitobj_moai"){
			// Only plays a sound and sends Hit; nothing is queued here.
			con.csMainSound.PlaySoundSE (9);
			g.SendMessage ("Hit", SendMessageOptions.DontRequireReceiver);
		}
		if(g.tag =="hitobj_roll"){
			con.csMainSound.PlaySoundSE (10);
			g.SendMessage ("Hit", SendMessageOptions.DontRequireReceiver);
		}
		if(g.tag =="hitobj_funsui"){
			hoTf = g.transform.FindChild ("funsui");
			if (hoTf != null) {
				if(hoTf.gameObject.activeSelf==false){
					con.csMainSound.PlaySoundSE(11);
				}
				// Toggles the fountain child; the sound plays only when turning it on.
				hoTf.gameObject.SetActive (hoTf.gameObject.activeSelf == false);
			}
			hitLst.Add (new hitUpdown (g));
		}
		if(g.tag =="hitobj_gaitou"){
			// おワイの電柱をゆらす
			if (hitIdCount[id] >= 3) {
				con.csMainSound.PlaySoundSE2 (6);
				destro_Obj (c, g, id);
			} else {
				con.csMainSound.PlaySoundSE2 (5);
				shkLst.Add (new hitShake (g));
			}
		}
		if(g.tag =="hitobj_tower_outer"){
			if (hitIdCount[id] >= 10) {
				con.csMainSound.PlaySoundSE2 (6);
				destro_Obj (c, g, id);
			} else {
				con.csMainSound.PlaySoundSE2 (5);
				shkLst.Add (new hitShake (g));
			}
		}
		if(g.tag =="hitobj_hospital"){
			con.csMainSound.PlaySoundSE (12);
			hitLst.Add (new hitUpdown (g));
			g.SendMessage ("Hit", SendMessageOptions.DontRequireReceiver);
		}
		if(g.tag =="hitobj_police"){
			con.csMainSound.PlaySoundSE (13);
			hitLst.Add (new hitUpdown (g));
			g.SendMessage ("Hit", SendMessageOptions.DontRequireReceiver);
		}
		if(g.tag =="hitobj_postoffice"){
			con.csMainSound.PlaySoundSE (14);
			hitLst.Add (new hitUpdown (g));
			g.SendMessage ("Hit", SendMessageOptions.DontRequireReceiver);

		}
		if(g.tag =="hitobj_tower"){
			con.csMainSound.PlaySoundSE (15);
			bc = g.GetComponent<BoxCollider>();
			if (bc != null) {
				// Collider center at the object's base (center y dropped), in world space; the
				// collider height becomes the climb distance.
				tVec = bc.transform.TransformPoint (Vector3.right * bc.center.x + Vector3.forward * bc.center.z);
				towerY = bc.size.y;
				con.stopControll ();
				statusTower = 1;
			}
		}
		if (g.tag == "hitobj_tree") {
			con.csMainSound.PlaySoundSE (16);
			shkLst.Add (new hitShake (g));
			g.SendMessage ("Hit", SendMessageOptions.DontRequireReceiver);
		}
		
		if(g.tag =="hitobj_car"){
			con.csMainSound.PlaySoundSE (3);
			hitLst.Add (new hitUpdown (g));
		}
	}

	BoxCollider bc;

	void destro_Obj(Collision c,GameObject g,int i){
		// −1 stops further hits and the bounce and shake updates for this object.
		hitIdCount [i] = -1;
		c.collider.enabled = false;
		clpLst.Add (new hitCollapse (g));
		Instantiate (particle_destroObj, g.transform.position, Quaternion.Euler (-90f, 0f, 0f));
	}

	Vector3 tVec;




	class hitUpdown{
		public GameObject g;
		public int gid;

		public Vector3 upDownVecY;
		public float updownDeg;
		public float endOfDeg;
		public float updownDegAdd;
		public hitUpdown(GameObject _g){
			g = _g;
			gid = g.GetInstanceID ();
			upDownVecY = Vector3.one;
			updownDeg = 0;
			// 10π is five sine cycles; adding a third of it per second makes the bounce last 3 s.
			endOfDeg = 2f * Mathf.PI * 5f;
			updownDegAdd = endOfDeg / 3f;
		}
	}
	int ui;

	class hitShake{
		public GameObject g;
		public int gid;

		public float shakeDeg,endOfDeg,shakeDegAdd,localDegY;
		public hitShake(GameObject _g){
			g = _g;
			gid = g.GetInstanceID ();
			shakeDeg = 0;
			endOfDeg = 2f * Mathf.PI * 5f;
			shakeDegAdd = endOfDeg / 3f;
			// Keeps the yaw so the wobble only tilts about X and Z.
			localDegY = g.transform.localRotation.eulerAngles.y;
		}
	}
	class hitCollapse{
		public GameObject g;
		public int gid;
		public Vector3 clpVec,clpPos,clpScale;
		public float clpTime;
		public hitCollapse(GameObject _g){
			g = _g;
			gid = g.GetInstanceID();
			clpVec = Vector3.zero;
			clpPos = g.transform.position;
			clpTime = 0;
			clpScale = Vector3.one;
		}
	}
	float uf;

	// Update is called once per frame
	void Update () {
		ui = hitLst.Count - 1;
		// Runs backwards so RemoveAt does not skip the next entry.
		for (; ui >= 0; ui--) {
			if (hitIdCount [hitLst [ui].gid] == -1)continue;
			if (hitLst [ui].g == null)continue;

			hitLst [ui].updownDeg += hitLst [ui].updownDegAdd * Time.deltaTime;
			// Y scale is 1 + 0.5·sin, with an amplitude that falls linearly to 0; halfway through,
			// after 2.5 cycles, it is 0.25.
			hitLst [ui].upDownVecY.y = 1f + Mathf.Sin (hitLst [ui].updownDeg) * 0.5f * ((hitLst [ui].endOfDeg - hitLst [ui].updownDeg) / hitLst [ui].endOfDeg);
			hitLst [ui].g.transform.localScale = hitLst [ui].upDownVecY;
			if (hitLst [ui].updownDeg >= hitLst [ui].endOfDeg) {
				hitLst [ui].g.transform.localScale = Vector3.one;
				hitLst.RemoveAt (ui);
			}
		}


		ui = shkLst.Count - 1;
		for (; ui >= 0; ui--) {
			if (hitIdCount [shkLst [ui].gid] == -1)continue;
			if (shkLst [ui].g == null)continue;

			shkLst [ui].shakeDeg += shkLst [ui].shakeDegAdd * Time.deltaTime;

			// Fades the 10° tilt down to 0 across the 3 s.
			uf = (shkLst [ui].endOfDeg - shkLst [ui].shakeDeg) / shkLst [ui].endOfDeg;
			shkLst [ui].g.transform.localRotation = Quaternion.Euler (
				Mathf.Cos (shkLst [ui].shakeDeg - Mathf.PI) * 10f * uf,
				shkLst [ui].localDegY,
				Mathf.Sin (shkLst [ui].shakeDeg) * 10f * uf);
			if (shkLst [ui].shakeDeg >= shkLst [ui].endOfDeg) {
				shkLst [ui].g.transform.localRotation = Quaternion.Euler (0f, shkLst [ui].localDegY, 0f);
				shkLst.RemoveAt (ui);
			}
		}

		ui = clpLst.Count - 1;

		for (;ui>=0;) {
			clpLst[ui].clpTime += Time.deltaTime;

			// Jitter grows to ±0.1 over 3 s, then shrinks as 3/t while the height scales down by a
			// third per second, reaching 0.01 about 3 s later; the object is destroyed once that
			// holds and 8 s have passed.
			if (clpLst[ui].clpTime <= 3f) {
				clpLst[ui].clpVec.x = Random.Range (-0.1f, 0.1f) * (clpLst[ui].clpTime / 3f);
				clpLst[ui].clpVec.z = Random.Range (-0.1f, 0.1f) * (clpLst[ui].clpTime / 3f);
				clpLst[ui].g.transform.position = clpLst[ui].clpPos + clpLst[ui].clpVec;
			} else {
				clpLst[ui].clpVec.x = Random.Range (-0.1f, 0.1f) * (3f / clpLst[ui].clpTime);
				clpLst[ui].clpVec.z = Random.Range (-0.1f, 0.1f) * (3f / clpLst[ui].clpTime);
				clpLst[ui].g.transform.position = clpLst[ui].clpPos + clpLst[ui].clpVec;
				if (clpLst[ui].clpScale.y > 0.01f) {
					clpLst[ui].clpScale.y -= Time.deltaTime / 3f;
					clpLst[ui].g.transform.localScale = clpLst[ui].clpScale;
				} else {
					// 8秒以上たっているなら剥除する
					if (clpLst[ui].clpTime >= 8f) {
						Destroy (clpLst[ui].g);
						clpLst.RemoveAt (ui);
					}
				}
			}
			ui--;
		}

		switch (statusTower) {
		case 0:
			break;
		case 1:
			// Slides the controller to the tower base at 1 unit per second.
			con.transform.position = Vector3.MoveTowards (con.transform.position, tVec, 1f * Time.deltaTime);
			if (Vector3.Distance (con.transform.position, tVec) <= 0.01f) {
				statusTower = 2;
			}
			break;
		case 2:
			// Climbs at towerY/4 per second, so the rise takes about 4 s whatever the height.
			con.transform.position = Vector3.MoveTowards (con.transform.position, tVec + Vector3.up * towerY, towerY / 4f * Time.deltaTime);
			if (Vector3.Distance (con.transform.position, tVec + Vector3.up * towerY) <= 0.01f) {
				statusTower = 3;
			}
			break;
		case 3:
			con.startControll ();
			statusTower = 0;
			break;
		default:
			break;
		}
	}
}
