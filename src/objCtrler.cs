/*
 * Builds an 8 by 8 grid of bases and buildings and a 7 by 7 grid of roads and gaitou pieces,
 * either at random or from data passed through AndroidInfo, then animates the buildings the player
 * runs into. Init must run first, because it creates the lists and the dictionary that HitObj and
 * Update read. HitObj counts hits per object in hitIdCount and queues a bounce, shake or collapse
 * entry. Update advances each queued entry every frame and drops it when its animation ends.
 * Hitting a tower takes control away from controller, moves its transform to the top of the tower,
 * then gives control back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class objCtrler : MonoBehaviour
{
	/// <summary>
	/// Side length of the building grid; the road grid is one cell smaller, so roads fall between
	/// building cells.
	/// </summary>
	public const int MakeXY = 8;
	public GameObject parentGo;
	public GameObject earth;
	public GameObject[] objs;
	public GameObject[] roads;
	public GameObject[] bases;
	public GameObject[] gaitou;
	public GameObject particle_destroObj;
	private controller con;
	
	/// <summary>
	/// One squash-and-stretch entry: Y scale swings around 1 and fades out as updownDeg goes from 0
	/// to endOfDeg at updownDegAdd per second. With 10π and 10π/3, that is five swings in 3
	/// seconds.
	/// </summary>
	private class hitUpdown
	{
		public GameObject g;
		public int gid;
		public Vector3 upDownVecY;
		public float  updownDeg;
		public float  endOfDeg;
		public float  updownDegAdd;
		public hitUpdown(GameObject _g)
		{
			g = _g;
			gid = g.GetInstanceID();
			// X and Z stay at 1, so a bounce also resets the object's X and Z scale to 1.
			upDownVecY = Vector3.one;
			updownDeg = 0f;
			endOfDeg = Mathf.PI*10f;
			updownDegAdd = endOfDeg/3f;
		}
	}
	private List<hitUpdown> hitLst;
	/// <summary>
	/// One tilt entry: the object rocks up to 10 degrees on X and Z with the same five-cycle, 3
	/// second timing, while localDegY keeps the yaw it had when it was hit.
	/// </summary>
	private class hitShake
	{
		public GameObject g;
		public int gid;
		public float shakeDeg;
		public float endOfDeg;
		public float shakeDegAdd;
		public float localDegY;
		public hitShake(GameObject _g)
		{
			g = _g;
			gid = g.GetInstanceID();
			shakeDeg = 0f;
			endOfDeg = Mathf.PI*10f;
			shakeDegAdd = endOfDeg/3f;
			localDegY = g.transform.localRotation.eulerAngles.y;
		}
	}
	private List<hitShake> shkLst;
	
	/// <summary>
	/// One collapse entry: the jitter is applied around clpPos, the position at hit time, and
	/// clpScale.y shrinks toward zero before the object is destroyed.
	/// </summary>
	private class hitCollapse
	{
		public GameObject g;
		public int gid;
		public Vector3 clpVec;
		public Vector3 clpPos;
		public float clpTime;
		public Vector3 clpScale;
		public hitCollapse(GameObject _g)
		{
			g = _g;
			gid = g.GetInstanceID();
			clpVec = Vector3.zero;
			clpPos = g.transform.position;
			clpTime = 0f;
			clpScale = Vector3.one;
		}
	}
	private List<hitCollapse> clpLst;
	
	/// <summary>
	/// Hit count per object instance ID. A value of -1 marks an object that has started collapsing,
	/// so HitObj ignores it and Update skips its bounce and shake entries.
	/// </summary>
	private Dictionary<int,int> hitIdCount;
	
	/// <summary>
	/// Road piece index for each cell of the 7 by 7 grid, or -1 for no road; roadDataDeg holds the
	/// matching rotation in quarter turns.
	/// </summary>
	public int[,] roadData;
	public int[,] roadDataDeg;
	/// <summary>
	/// Tower climb step run by Update: 0 idle, 1 moving to the tower base, 2 climbing, 3 returning
	/// control.
	/// </summary>
	private int statusTower = 0;
	private float towerY;
	
	// Use this for initialization
	public void Init( controller _con )
	{
		con = _con;
		hitLst = new List<hitUpdown>();
		shkLst = new List<hitShake>();
		clpLst = new List<hitCollapse>();
		hitIdCount = new Dictionary<int,int>();
		statusTower = 0;
		
		int[,] id;
		// 都市をつくる
		if( con.TYPE == 0 )
		{
			// A con.TYPE of 0 builds a random city; any other value takes road and building data
			// from con.RDATA and con.ODATA.
			makeRandomCity( out roadData, out roadDataDeg, out id );
		}
		else
		{
			AndroidInfo.makeArgsData( out roadData, out roadDataDeg, out id, con.RDATA, con.ODATA );
		}
		
		// 地面
		earth.transform.position = new Vector3(0,-0.2f,0);
		
		// 建物、土台
		float _oP = -(MakeXY-1)*10/2;
		// Cell (i, j) sits at _oP + 10i on X and _oP + 10j on Z. With MakeXY at 8, the integer
		// expression gives _oP = -35, so cell centers run from -35 to 35 around the origin.
		GameObject go;
		Vector3 vec;
		Quaternion qua;
		int resID;
		for( int i=0;i<MakeXY;i++ ) {
			for( int j=0;j<MakeXY;j++ ) {
				// A -1 id leaves the cell empty, with no base either.
				if( id[i,j] == -1 ) { continue; }
				
				// 土台
				qua = Quaternion.Euler(0,90*UnityEngine.Random.Range(0,4),0);
				vec = new Vector3(_oP+i*10,-0.1f,_oP+j*10);
				go = (GameObject)Instantiate( bases[UnityEngine.Random.Range(0,bases.Length)], vec, qua );
				go.transform.parent = parentGo.transform;
				
				// 建物
				resID = getModel(id[i,j]);
				qua = Quaternion.Euler(0,90*UnityEngine.Random.Range(0,4),0);
				vec = new Vector3(_oP+i*10,0f,_oP+j*10);
				go = (GameObject)Instantiate( objs[resID], vec, qua );
				go.transform.parent = parentGo.transform;
			}
		}
		
		// 道路
		int type;
		// _oP2 = -30 puts road (i, j) halfway between building cells i and i+1, e.g. at X -30,
		// between -35 and -25.
		float _oP2 = -(MakeXY-2)*10/2;
		for( int i=0;i<MakeXY-1;i++ ) {
			for( int j=0;j<MakeXY-1;j++ ) {
				if( roadData[i,j] == -1 ) { continue; }
				// The gaitou piece sits 1 unit from the road center toward one of the four
				// diagonal corners, turned 45 degrees plus the quarter turn that matches that
				// corner.
				type = UnityEngine.Random.Range(0,4);
				switch( type ) {
				case 0:
					vec = new Vector3(_oP2+i*10+1,0f,_oP2+j*10+1);
					qua = Quaternion.Euler(0,90*2+45,0);
					break;
				case 1:
					vec = new Vector3(_oP2+i*10-1,0f,_oP2+j*10+1);
					qua = Quaternion.Euler(0,90*1+45,0);
					break;
				case 2:
					vec = new Vector3(_oP2+i*10+1,0f,_oP2+j*10-1);
					qua = Quaternion.Euler(0,90*3+45,0);
					break;
				default:// 3
					vec = new Vector3(_oP2+i*10-1,0f,_oP2+j*10-1);
					qua = Quaternion.Euler(0,90*0+45,0);
					break;
				}
				go = (GameObject)Instantiate( gaitou[UnityEngine.Random.Range(0,gaitou.Length)], vec, qua );
				go.transform.parent = parentGo.transform;
				qua = Quaternion.Euler(0,90*roadDataDeg[i,j],0);
				vec = new Vector3(_oP2+i*10,0.02f,_oP2+j*10);
				// roadData values index roads directly, so they must be below roads.Length.
				go = (GameObject)Instantiate( roads[ roadData[i,j] ], vec, qua );
				go.transform.parent = parentGo.transform;
			}
		}
	}
	
	/// <summary>
	/// Random layout: each road gets a piece index from 0 to 3 and a rotation from 0 to 2, and
	/// about 10 percent of building cells are left empty.
	/// </summary>
	private void makeRandomCity( out int[,] r, out int[,] rd, out int[,] o )
	{
		r = new int[MakeXY-1,MakeXY-1];
		rd = new int[MakeXY-1,MakeXY-1];
		o = new int[MakeXY,MakeXY];
		
		for( int i=0;i<MakeXY-1;i++ ) {
			for( int j=0;j<MakeXY-1;j++ ) {
				r[i,j] = UnityEngine.Random.Range(0,4);
				rd[i,j] = UnityEngine.Random.Range(0,3);
			}
		}
		
		int a,b;
		for( int i=0;i<MakeXY;i++ ) {
			for( int j=0;j<MakeXY;j++ ) {
				if( UnityEngine.Random.value <= 0.1f ) {
					o[i,j] = -1;
				}
				else {
					// Range with int arguments excludes the upper bound, so a is 1 to 11, and b
					// stays below 3, 6 or 9 depending on a.
					a=UnityEngine.Random.Range(1,12);
					b=0;
					switch(a)
					{
					case 1: b=UnityEngine.Random.Range(0,6); break;
					case 2: b=UnityEngine.Random.Range(0,6); break;
					case 3: b=UnityEngine.Random.Range(0,3); break;
					case 4: b=UnityEngine.Random.Range(0,3); break;
					case 5: b=UnityEngine.Random.Range(0,3); break;
					case 6: b=UnityEngine.Random.Range(0,3); break;
					case 7: b=UnityEngine.Random.Range(0,3); break;
					case 8: b=UnityEngine.Random.Range(0,9); break;
					case 9: b=UnityEngine.Random.Range(0,6); break;
					case 10: b=UnityEngine.Random.Range(0,3); break;
					case 11: b=UnityEngine.Random.Range(0,3); break;
					}
					// Packs the group and the variant into one id, e.g. a = 8 and b = 5 give 8005.
					o[i,j] = a*1000 + b;
				}
			}
		}
	}
	/// <summary>
	/// Splits n into the group n/1000 and the variant n%1000, then adds a per-group offset, e.g.
	/// 8005 gives 9 + 5 = 14; an unknown group returns index 0.
	/// </summary>
	private int getModel( int n )
	{
		int _i = n/1000;
		int _j = n%1000;
		switch( _i )
		{
		case 1: return 18+_j;
		case 2: return 24+_j;
		case 3: return 30+_j;
		case 4: return 33+_j;
		case 5: return 0+_j;
		case 6: return 3+_j;
		case 7: return 6+_j;
		case 8: return 9+_j;
		case 9: return 36+_j;
		case 10: return 42+_j;
		case 11: return 45+_j;
		default: return 0;
		}
	}
	
	public void HitObj( Collision c, GameObject g )
	{
		int _id;
		
		// A hit on a child named "collider" is counted and animated on its parent.
		if( g.name == "collider" ) {
			Transform _tf = g.transform.parent;
			if( _tf != null ) { g = _tf.gameObject; }
		}
		
		_id = g.GetInstanceID();
		if( hitIdCount.ContainsKey( _id ) )
		{
			if( hitIdCount[_id] == -1 ) { return; }
			hitIdCount[_id]++;
		}
		else
		{
			hitIdCount[_id] = 1;
		}
		// A new hit restarts the bounce instead of running a second one beside it.
		hitLst.RemoveAll( h => h.gid == _id );
		
		// Tags with a threshold destroy the object on that hit count and bounce or shake it on
		// earlier hits, e.g. hitobj_updown bounces on hits 1 to 4 and collapses on the fifth.
		if( g.tag == "hitobj_updown" ) {
			if( hitIdCount[_id] >= 5 ) {
				con.csMainSound.PlaySoundSE2(6); destro_Obj( c, g, _id );
			} else {
				con.csMainSound.PlaySoundSE2(4); hitLst.Add( new hitUpdown( g ) );
			}
		} else
		if( g.tag == "hitobj_school" ) {
			if( hitIdCount[_id] >= 6 ) {
				con.csMainSound.PlaySoundSE2(6); destro_Obj( c, g, _id );
			} else {
				con.csMainSound.PlaySoundSE2(7); hitLst.Add( new hitUpdown( g ) );
			}
		} else
		if( g.tag == "hitobj_kyokai" ) {
			if( hitIdCount[_id] >= 10 ) {
				con.csMainSound.PlaySoundSE2(6); destro_Obj( c, g, _id );
			} else {
				con.csMainSound.PlaySoundSE(8); hitLst.Add( new hitUpdown( g ) );
			}
		} else
		if( g.tag == "hitobj_moai" ) {
			con.csMainSound.PlaySoundSE(9);
			// Any component on the object with a Hit method reacts; DontRequireReceiver keeps a
			// missing handler from raising an error.
			g.SendMessage("Hit", SendMessageOptions.DontRequireReceiver );
		} else
		if( g.tag == "hitobj_roll" ) {
			con.csMainSound.PlaySoundSE(10);
			g.SendMessage("Hit", SendMessageOptions.DontRequireReceiver );
		}else
		if( g.tag == "hitobj_funsui" ) {
			Transform _tf = g.transform.FindChild("funsui");
			if( _tf != null ) {
				// The sound plays only when the child is switched on, not when it is switched off.
				if( _tf.gameObject.activeSelf == false ) { con.csMainSound.PlaySoundSE(11); }
				_tf.gameObject.SetActive( !_tf.gameObject.activeSelf );
			}
			hitLst.Add( new hitUpdown( g ) );
		} else
		if( g.tag == "hitobj_gaitou" ) {
			if( hitIdCount[_id] >= 3 ) {
				con.csMainSound.PlaySoundSE2(6); destro_Obj( c, g, _id );
			} else {
				con.csMainSound.PlaySoundSE2(5); shkLst.Add( new hitShake( g ) );
			}
		} else
		if( g.tag == "hitobj_tower_outer" ) {
			if( hitIdCount[_id] >= 10 ) {
				con.csMainSound.PlaySoundSE2(6); destro_Obj( c, g, _id );
			} else {
				con.csMainSound.PlaySoundSE2(5); shkLst.Add( new hitShake( g ) );
			}
		} else
		if( g.tag == "hitobj_hospital" ) {
			con.csMainSound.PlaySoundSE(12); hitLst.Add( new hitUpdown( g ) ); g.SendMessage("Hit", SendMessageOptions.DontRequireReceiver );
		} else
		if( g.tag == "hitobj_police" ) {
			con.csMainSound.PlaySoundSE(13); hitLst.Add( new hitUpdown( g ) ); g.SendMessage("Hit", SendMessageOptions.DontRequireReceiver );
		} else
		if( g.tag == "hitobj_postoffice" ) {
			con.csMainSound.PlaySoundSE(14); hitLst.Add( new hitUpdown( g ) ); g.SendMessage("Hit", SendMessageOptions.DontRequireReceiver );
		} else
		if( g.tag == "hitobj_tower" ) {
			con.csMainSound.PlaySoundSE(15);
			BoxCollider bc = g.GetComponent<BoxCollider>();
			if( bc != null )
			{
				// tVec is the collider center's X and Z, at local height 0, in world space, so the
				// climb starts at the tower base.
				tVec = bc.transform.TransformPoint(Vector3.right * bc.center.x + Vector3.forward * bc.center.z);
				towerY = bc.size.y;
				// Control stays off until Update reaches step 3.
				con.stopControll();
				statusTower = 1;
			}
		} else
		if( g.tag == "hitobj_tree" ) {
			con.csMainSound.PlaySoundSE(16);
			shkLst.Add( new hitShake( g ) );
			g.SendMessage("Hit", SendMessageOptions.DontRequireReceiver );
		} else
		if( g.tag == "hitobj_car" ) {
			con.csMainSound.PlaySoundSE(3);
			hitLst.Add( new hitUpdown( g ) );
		}
	}
	
	/// <summary>
	/// Marks the id as collapsing so later hits are ignored, disables the collider reported by the
	/// collision, queues the collapse and spawns the destruction particle at the object's position.
	/// </summary>
	private void destro_Obj( Collision c, GameObject g, int i )
	{
		hitIdCount[i] = -1;
		c.collider.enabled = false;
		clpLst.Add( new hitCollapse( g ) );
		Instantiate( particle_destroObj, g.transform.position, Quaternion.Euler(-90,0,0) );
	}
	
	// Update is called once per frame
	private int ui;
	private float uf;
	private Vector3 tVec;
	private void Update ()
	{
		// Each list is walked from its end, so RemoveAt does not skip the entry that follows.
		ui = hitLst.Count-1;
		while( ui >= 0 ) {
			if( hitIdCount[hitLst[ui].gid] == -1 ) { ui--; continue; }
			if( hitLst[ui].g == null ) { ui--; continue; }
			hitLst[ui].updownDeg += hitLst[ui].updownDegAdd*Time.deltaTime;
			// The sine offset of 0.5 shrinks linearly with progress, e.g. at 5π the factor is 0.5,
			// so Y scale swings between 0.75 and 1.25.
			hitLst[ui].upDownVecY.y = 1+Mathf.Sin(hitLst[ui].updownDeg)*0.5f*((hitLst[ui].endOfDeg-hitLst[ui].updownDeg)/hitLst[ui].endOfDeg);
			hitLst[ui].g.transform.localScale = hitLst[ui].upDownVecY;
			
			// The final frame snaps the scale back to 1 before the entry is dropped.
			if( hitLst[ui].updownDeg >= hitLst[ui].endOfDeg ) {
				hitLst[ui].g.transform.localScale = Vector3.one;
				hitLst.RemoveAt(ui);
			}
			ui--;
		}
		
		ui = shkLst.Count-1;
		while( ui >= 0 ) {
			if( hitIdCount[shkLst[ui].gid] == -1 ) { ui--; continue; }
			if( shkLst[ui].g == null ) { ui--; continue; }
			shkLst[ui].shakeDeg += shkLst[ui].shakeDegAdd*Time.deltaTime;
			// uf falls from 1 to 0 over the shake; the X and Z tilts are a quarter cycle apart, so
			// the top sways in a shrinking circle.
			uf = (shkLst[ui].endOfDeg-shkLst[ui].shakeDeg)/shkLst[ui].endOfDeg;
			shkLst[ui].g.transform.localRotation = Quaternion.Euler(
				Mathf.Cos(shkLst[ui].shakeDeg-Mathf.PI)*10f*uf,
				shkLst[ui].localDegY,
				Mathf.Sin(shkLst[ui].shakeDeg)*10f*uf
			);
			
			if( shkLst[ui].shakeDeg >= shkLst[ui].endOfDeg ) {
				shkLst[ui].g.transform.localRotation = Quaternion.Euler(
				0,
				shkLst[ui].localDegY,
				0
			);
				shkLst.RemoveAt(ui);
			}
			ui--;
		}
		
		ui = clpLst.Count-1;
		while( ui >= 0 ) {
			clpLst[ui].clpTime += Time.deltaTime;
			// For the first 3 seconds the jitter grows linearly, up to 0.1 on X and Z.
			if( clpLst[ui].clpTime <= 3f ) {
				clpLst[ui].clpVec.x = UnityEngine.Random.Range(-0.1f,0.1f)*(clpLst[ui].clpTime/3f);
				clpLst[ui].clpVec.z = UnityEngine.Random.Range(-0.1f,0.1f)*(clpLst[ui].clpTime/3f);
				clpLst[ui].g.transform.position = clpLst[ui].clpPos + clpLst[ui].clpVec;
			} else {
				// After 3 seconds the jitter falls off as 3/clpTime, while Y scale drops by a
				// third per second and reaches 0.01 near 6 seconds.
				clpLst[ui].clpVec.x = UnityEngine.Random.Range(-0.1f,0.1f)*((3f/clpLst[ui].clpTime));
				clpLst[ui].clpVec.z = UnityEngine.Random.Range(-0.1f,0.1f)*((3f/clpLst[ui].clpTime));
				clpLst[ui].g.transform.position = clpLst[ui].clpPos + clpLst[ui].clpVec;
				if( clpLst[ui].clpScale.y > 0.01f ) {
					clpLst[ui].clpScale.y -= Time.deltaTime/3f;
					clpLst[ui].g.transform.localScale = clpLst[ui].clpScale;
				} else {
					// The shrunk object stays until 8 seconds after the hit; then it is destroyed
					// and its entry removed.
					if( clpLst[ui].clpTime >= 8.0f ) {
					Destroy( clpLst[ui].g );
					clpLst.RemoveAt(ui);
					}
				}
			}
			ui--;
		}
		
		switch (statusTower) 
		{
		case 0:
			break;
		case 1:
			// Step 1 moves the controller toward the base at 1 unit per second; being within 0.01
			// counts as arriving.
			con.transform.position = Vector3.MoveTowards(con.transform.position,tVec,1f*Time.deltaTime);
			if( Vector3.Distance(con.transform.position,tVec) <= 0.01f )
			{ statusTower = 2; }
			break;
		case 2:
			// Step 2 climbs at towerY/4 per second, so the climb takes about 4 seconds whatever
			// the tower's height.
			con.transform.position = Vector3.MoveTowards(con.transform.position,tVec+Vector3.up*towerY,towerY/4f*Time.deltaTime);
			if( Vector3.Distance(con.transform.position,tVec+Vector3.up*towerY) <= 0.01f )
			{ statusTower = 3; }
			break;
		case 3:
			// Step 3 gives control back and returns to idle.
			con.startControll();
			statusTower = 0;
			break;
		}
		
	}
}
