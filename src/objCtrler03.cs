/*
 * Builds a city and handles objects being hit. Init takes the road and building layout from
 * makeRandomCity when con.TYPE is 0, and otherwise from AndroidInfo.makeArgsData. It places bases
 * and buildings on a MakeXY-square grid and road pieces plus gaitou props on the (MakeXY-1)-square
 * grid between them. The instance IDs of the buildings go into objCheck, and that count is
 * reported through con.setZanText. HitObj starts a decaying Y-scale bounce for objects tagged
 * "hitobj_car", which Update then animates. Any other hit object is swapped for objKaitai
 * fragments and destroyed, which lowers the count. Init must run before Update, because Init
 * creates hitLst.
 */
using UnityEngine;
using System.Collections.Generic;


public class objCtrler03 : MonoBehaviour
{
	public const int MakeXY = 8;
	
	[SerializeField]
	public GameObject parentGo;
	[SerializeField]
	public GameObject earth;
	[SerializeField]
	public GameObject[] objs;
	[SerializeField]
	public GameObject[] roads;
	[SerializeField]
	public GameObject[] bases;
	[SerializeField]
	public GameObject[] gaitou;


	[SerializeField]
	public GameObject particle_destroObj;

	private controller03 con;
	private List<hitUpdown>			hitLst;

	public int[,]					roadData;
	public int[,]					roadDataDeg;
	private List<int>				objCheck;

	public GameObject preObjKaitai;
	
	public void Init(controller03 _con){
		con = _con;
		
		hitLst = new List<hitUpdown>();
		objCheck = new List<int>();

		int[,] objPos;
		if(con.TYPE==0){
			makeRandomCity(out roadData,out roadDataDeg,out objPos);
		}else{
			AndroidInfo.makeArgsData(out roadData,out roadDataDeg,out objPos, con.RDATA,con.ODATA);
		}

		{
			// With MakeXY 8, w = 35, so buildings sit at -35 + 10i and the grid is centred on the
			// origin. h = 30 puts road i at -30 + 10i, which is the midpoint between building rows
			// i and i+1 (at -35 + 10i and -25 + 10i).
			float w = (MakeXY - 1) * 10 * 0.5f;
			float h = (MakeXY - 2) * 10 * 0.5f;

			earth.transform.position = new Vector3(0f,-0.2f,0f);

			Vector3 v;
			Quaternion q;
			GameObject go;
			int mkNo;
			for(int i = 0;i<MakeXY;i++){
				for(int j = 0;j<MakeXY;j++){
					// A value of -1 is an empty lot: it gets no base, no building and no count.
					if(objPos[i,j]==-1){
						continue;
					}
					
					//base作成
					q = Quaternion.Euler(0f, 90f * UnityEngine.Random.Range(0,4), 0f);
					v = new Vector3((-w + 10 * i),-0.1f, (-w + 10 * j));
					go = (GameObject)Instantiate(bases[UnityEngine.Random.Range(0,bases.Length)], v, q);
					go.transform.parent = parentGo.transform;
					//ビル作成 .
					mkNo = getModel(objPos[i,j]);
					q = Quaternion.Euler(0f, 90f * UnityEngine.Random.Range(0,4), 0f);
					v = new Vector3((-w + 10 * i),0f, (-w + 10 * j));
					go = (GameObject)Instantiate(objs[mkNo], v, q);
					go.transform.parent = parentGo.transform;
					// Only buildings are tracked. Bases, roads and gaitou props are never added,
					// so hitting them does not change the remaining count.
					objCheck.Add(go.GetInstanceID());
				}
			}

			
			for(int i = 0;i<MakeXY-1;i++){
				for(int j = 0;j<MakeXY-1;j++){
					if(roadData[i,j]==-1){
						continue;
					}
					// Puts the prop at one of the four diagonal corners, 1 unit off the road
					// centre along each axis, with a yaw that differs per corner.
					switch(UnityEngine.Random.Range(0,4)){
						case 0:
						v = new Vector3((-h + 10 * i )+1, 0f, (-h + 10 * j )+1);
						q = Quaternion.Euler(0f, 225f, 0f);
						break;
						case 1:
						v = new Vector3((-h + 10 * i )-1, 0f, (-h + 10 * j )+1);
						q = Quaternion.Euler(0f, 135f, 0f);
						break;
						case 2:
						v = new Vector3((-h + 10 * i )+1, 0f, (-h + 10 * j )-1);
						q = Quaternion.Euler(0f, 315f, 0f);
						break;
						default:
						v = new Vector3((-h + 10 * i )-1, 0f, (-h + 10 * j )-1);
						q = Quaternion.Euler(0f, 45f, 0f);
						break;
					}

					go = (GameObject)Instantiate(gaitou[UnityEngine.Random.Range(0,gaitou.Length)], v, q);
					go.transform.parent = parentGo.transform;

					// roadDataDeg counts quarter turns, and roadData indexes the roads array.
					q = Quaternion.Euler(0f, 90f * roadDataDeg[i,j], 0f);
					v = new Vector3((-h + 10 * i), 0.02f, (-h + 10 * j));
					go = (GameObject)Instantiate(roads[roadData[i,j]], v, q);
					go.transform.parent = parentGo.transform;
				}
			}
			// This reports the starting count. setObjKaitaiChecke later passes true instead.
			con.setZanText(objCheck.Count,false);
		}
	}
	

	private void makeRandomCity(out int[,]r,out int[,]rd,out int[,]o){
		r = new int[MakeXY-1,MakeXY-1];
		rd = new int[MakeXY-1,MakeXY-1];
		o = new int[MakeXY,MakeXY];
		
		for(int i = 0;i<MakeXY-1;i++){
			for(int j = 0;j<MakeXY-1;j++){
				// The integer Range excludes its upper bound, so the road piece is 0 to 3 and the
				// quarter turns are 0 to 2.
				r[i,j]=UnityEngine.Random.Range(0,4);
				rd[i,j]=UnityEngine.Random.Range(0,3);
			}
		}
		int allObj;
		int objMax;
		for(int i = 0;i<MakeXY;i++){
			for(int j = 0;j<MakeXY;j++){
				// About 10% of lots are left empty.
				if(UnityEngine.Random.value<=0.1f){
					//空地
					o[i,j]=-1;
					continue;
				}
				
				// This gives a kind from 1 to 11. Each case draws a variant whose range matches
				// the number of prefabs that kind has in getModel; kind 8, for example, gets 0 to
				// 8.
				allObj = UnityEngine.Random.Range(1,12);//オブジェの種類
				objMax = 0;//オブジェの種類の数
				switch(allObj){
					case 1:
					objMax = UnityEngine.Random.Range(0,6);
					break;
					case 2:
					objMax = UnityEngine.Random.Range(0,6);
					break;
					case 3:
					objMax = UnityEngine.Random.Range(0,3);
					break;
					case 4:
					objMax = UnityEngine.Random.Range(0,3);
					break;
					case 5:
					objMax = UnityEngine.Random.Range(0,3);
					break;
					case 6:
					objMax = UnityEngine.Random.Range(0,3);
					break;
					case 7:
					objMax = UnityEngine.Random.Range(0,3);
					break;
					case 8:
					objMax = UnityEngine.Random.Range(0,9);
					break;
					case 9:
					objMax = UnityEngine.Random.Range(0,6);
					break;
					case 10:
					objMax = UnityEngine.Random.Range(0,3);
					break;
					case 11:
					objMax = UnityEngine.Random.Range(0,3);
					break;
				}
				
				// The code is kind × 1000 + variant, so kind 8 with variant 5 becomes 8005, which
				// getModel decodes.
				o[i,j]=(allObj*1000)+objMax;
			}
			
		}
	}

	private int gmi=0,gmj=0;
	/// <summary>
	/// Decodes kind × 1000 + variant into an index into objs: 8005 gives 9 + 5 = 14. The kinds take
	/// consecutive blocks: 5 takes 0–2, 6 takes 3–5, 7 takes 6–8, 8 takes 9–17, 1 takes 18–23, 2
	/// takes 24–29, 3 takes 30–32, 4 takes 33–35, 9 takes 36–41, 10 takes 42–44 and 11 takes 45–47.
	/// A random city therefore needs at least 48 prefabs, and unknown kinds fall back to index 0.
	/// </summary>
	private int getModel(int n){
		gmi=n/1000;
		gmj=n%1000;
		switch (gmi){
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
			
		}
		
		return 0;
	}
	


	private Transform hoTf;
	private GameObject hoG,hoGc;
	private objKaitai csObjKaitai;

	public bool HitObj(Collision c,GameObject g){
		// A hit on a child named "collider" or "elevator" is moved up to its parent, so the whole
		// object is handled.
		if(g.name=="collider" || g.name=="elevator"){
			hoTf = g.transform.parent;
			if(hoTf!=null){
				g = hoTf.gameObject;
			}
		}
		
		if(g.tag=="hitobj_car"){
			con.csMainSound.PlaySoundSE(3);
			// A new hit restarts the bounce instead of running a second one beside it.
			hitLst.RemoveAll(h => h.gid == g.GetInstanceID());
			hitLst.Add(new hitUpdown(g));
			// Cars are kept and return false. Every other branch destroys the object and returns
			// true.
			return false;
		}else if(g.tag=="hitobj_roll"){
			
			con.csMainSound.PlaySoundSE2(6);
			// Each child found under a name in multiMeshRenderers gets its own fragment object
			// built from that child's mesh, and names with no matching child are skipped.
			for(int i = 0;i<multiMeshRenderers.Length;i++){
				hoTf = g.transform.FindChild(multiMeshRenderers[i]);
				if(hoTf==null){
					continue;
				}
				hoGc = hoTf.gameObject;
				//カゴの動いてない所だけ作成
				if(multiMR_NonMovePos[i]){hoG = (GameObject)Instantiate(preObjKaitai, g.transform.position, g.transform.rotation);}
				//他のは動いてた所で作成
				else{hoG = (GameObject)Instantiate(preObjKaitai, hoGc.transform.position, g.transform.rotation);}
				
				csObjKaitai = hoG.GetComponent<objKaitai>();
				csObjKaitai.Init(hoGc);
			}
			
			Instantiate(particle_destroObj, g.transform.position, Quaternion.Euler(-90f,0f,0f));

			// The ID must be read before Destroy. IDs of objects that are not buildings are
			// ignored by the check.
			setObjKaitaiChecke(g.GetInstanceID());
			Destroy(g);
		}else{
			
			con.csMainSound.PlaySoundSE2(6);
			hoG = (GameObject)Instantiate(preObjKaitai, g.transform.position, g.transform.rotation);
			csObjKaitai = hoG.GetComponent<objKaitai>();
			csObjKaitai.Init(g);
			Instantiate(particle_destroObj, g.transform.position, Quaternion.Euler(-90f,0f,0f));
			setObjKaitaiChecke(g.GetInstanceID());
			Destroy(g);
		}
		
		return true;
	}


	//回- カゴみたいな細かい物はパーツを集めて計測は大変なので木の枝に対応したいと思います
	private string[] multiMeshRenderers = new string[]{"etc","wing","kago01","kago02","kago03","kago04","kago05","kago06","kago07","kago08"};
	/// <summary>
	/// This array matches multiMeshRenderers by index. Only "wing" is true, and its fragments are
	/// placed at the parent's position.
	/// </summary>
	private bool[] multiMR_NonMovePos = new bool[]{false,true,false,false,false,false,false,false,false,false};
	//etc
	//wing - がれきの翼
	//kago01 - 鳥籠の吊り下げ部分
	//kago02 - 鳥籠の一番下
	//kago03 - カゴの装飾
	//kago04 - カゴの太い柱
	//kago05 - カゴの上
	//kago06 - カゴの上、下
	//kago07 - サイコロさん確保
	//kago08 - サイコロさん


	private void setObjKaitaiChecke(int id){
		// The count is only refreshed when a tracked building is removed, so a repeated ID changes
		// nothing.
		if(objCheck.Contains(id)){
			objCheck.Remove(id);
			
			con.setZanText(objCheck.Count,true);
			
		}
	}


	////////// update

	private int ui;
	
	private class hitUpdown{
		public GameObject g;
		public int gid;
		public Vector3 upDownVecY;
		public float updownDeg,endOfDeg,updownDegAdd;
		
		public hitUpdown(GameObject _g){
			g = _g;
			gid = g.GetInstanceID();
			upDownVecY = new Vector3(1f,1f,1f);
			// endOfDeg is five full sine cycles (10π). Adding endOfDeg/3 per second makes the
			// bounce last 3 seconds.
			updownDeg = 0f;endOfDeg = Mathf.PI * 2 * 5;
			updownDegAdd = endOfDeg/3;
		}
	}
	
	private class hitShake{
		public GameObject g;
		public int gid;
		public float shakeDeg,endOfDeg,shakeDegAdd,localDegY;

		public hitShake(GameObject _g){
			g = _g;
			gid = g.GetInstanceID();
			//shake
			shakeDeg = 0f;endOfDeg = Mathf.PI * 2 * 5;
			shakeDegAdd = endOfDeg/3;
			// This keeps the same 3-second, five-cycle timing as hitUpdown, and also stores the
			// starting yaw.
			localDegY = g.transform.localRotation.eulerAngles.y;
		}
	}

	private class hitCollapse{
		public GameObject g;
		public int gid;
		public Vector3 clpVec,clpPos;
		public float clpTime;
		public Vector3 clpScale;
		public hitCollapse(GameObject _g){
			g = _g;
			gid = g.GetInstanceID();
			
			clpVec = new Vector3(0f,0f,0f);
			clpPos = g.transform.position;
			clpTime = 0f;
			clpScale = new Vector3(1f,1f,1f);
		}
	}
	
	void Update ()
	{
		//車ヒットの物
		for(ui= hitLst.Count-1;ui>=0 ;ui--){
			if(hitLst[ui].g==null){
				continue;
			}
			hitLst[ui].updownDeg += hitLst[ui].updownDegAdd*Time.deltaTime;
			// The Y scale is 1 + 0.5·sin(deg)·(1 − deg/end), so the amplitude falls linearly from
			// 0.5 to 0. At deg = π/2, about 0.15 s in, the scale is 1 + 0.5·0.95 = 1.475.
			hitLst[ui].upDownVecY.y = 1f + (Mathf.Sin(hitLst[ui].updownDeg)*0.5f) * ((hitLst[ui].endOfDeg-hitLst[ui].updownDeg)/hitLst[ui].endOfDeg) ;
			hitLst[ui].g.transform.localScale = hitLst[ui].upDownVecY;
			if(hitLst[ui].updownDeg >= hitLst[ui].endOfDeg){
				// The last step can overshoot endOfDeg, so the scale is snapped back to exactly 1
				// before the entry is dropped.
				hitLst[ui].g.transform.localScale = new Vector3(1f,1f,1f);
				hitLst.RemoveAt(ui);
			}
		}
	}
}
