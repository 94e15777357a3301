/*
 * Breaks the mesh of a given object into loose triangles that each spin and fall. Init copies the
 * material, gives every triangle index its own vertex, and adds a reversed copy of each triangle
 * so both faces show. Update waits out a random delay for each triangle, then turns it about its
 * centre and drops it with growing speed, and destroys this object once every triangle is below y
 * = -300. Init must be called right after instantiation, because Update reads the arrays it fills.
 */
using UnityEngine;
using System.Collections.Generic;

public class objKaitai : MonoBehaviour {
	
	public MeshFilter	ms;
	public MeshRenderer msR;
	
	private MeshFilter	ms2;
	private MeshRenderer msR2;
	
	private Vector3[] vers;
	private Vector3[] v3s;
	private Vector3[] v3c;
	public void Init(GameObject g){
		//マテリアル
		msR2 = g.GetComponent<MeshRenderer>();
		msR.material = msR2.material;
		
		//頂点を分解.
		ms2 = g.GetComponent<MeshFilter>();
		List<Vector3> verLst = new List<Vector3>();
		//UVも.
		List<Vector2> uvLst = new List<Vector2>();
		//インデックスを .
		List<int> triLst = new List<int>();
		// Every index gets its own copy of the vertex, so vertices 3k to 3k+2 belong only to
		// triangle k and can move on their own. triLst is just 0, 1, 2, and so on.
		for(int i=0;i<ms2.mesh.triangles.Length;i++){
			verLst.Add(ms2.mesh.vertices[ ms2.mesh.triangles[i] ]);
			uvLst.Add(ms2.mesh.uv[ ms2.mesh.triangles[i] ]);
			triLst.Add(i);
		}
		if(ms2.mesh.triangles.Length%3!=0){
			Debug.Log("OUT!");
			Debug.Break();
			Destroy(gameObject);
			return;
		}
		
		//面クリクリ情報
		v3s = new Vector3[(ms2.mesh.triangles.Length/3)];
		//中間保存
		v3c = new Vector3[(ms2.mesh.triangles.Length/3)];
		for(int i=0;i<v3s.Length;i++){
			// x is a delay of 0.5 to 1.5 s, y is a starting drop of 0 to 0.15 per frame, and z is
			// a spin of 30 to 360 degrees per second.
			v3s[i].x = UnityEngine.Random.Range(0.5f,1.5f);
			v3s[i].y = UnityEngine.Random.Range(0f,0.15f);
			v3s[i].z = UnityEngine.Random.Range(30f,360f);
			v3c[i] = (verLst[(i*3)+0]+verLst[(i*3)+1]+verLst[(i*3)+2])/ 3f;
		}
		// Appends each triangle again with its second and third index swapped, which reverses the
		// winding: triangle 0 adds 0, 2, 1.
		for(int i=0;i<ms2.mesh.triangles.Length;i+=3){
			triLst.Add(triLst[i]);
			triLst.Add(triLst[i+2]);
			triLst.Add(triLst[i+1]);
		}
		//リストを配列に .
		vers = verLst.ToArray();
		ms.mesh.vertices = vers;
		ms.mesh.triangles = triLst.ToArray();
		ms.mesh.uv = uvLst.ToArray();
		ms.mesh.RecalculateNormals();
		ms.mesh.Optimize();
	}
	
	
	/////////////////////////////////////////////
	private bool isDestroy;
	private int ui;
	private float uDown;
	void Update ()
	{
		// isDestroy is cleared by any triangle still waiting or above -300, so it stays true only
		// when all of them have passed -300.
		isDestroy = true;
		for(ui = 0;ui<v3s.Length;ui++){
			if(v3s[ui].x>0f){
			v3s[ui].x -= Time.deltaTime;
			isDestroy = false;
			}else{
			// The drop grows by 0.098 per second and is subtracted from the triangle every frame,
			// so the fall speeds up.
			v3s[ui].y += 9.8f*0.01f * Time.deltaTime;
			
			vers[(ui*3)+0] = (Quaternion.Euler(0,v3s[ui].z * Time.deltaTime,0 ) * (vers[(ui*3)+0] - v3c[ui])) + v3c[ui];
			vers[(ui*3)+1] = (Quaternion.Euler(0,v3s[ui].z * Time.deltaTime,0 ) * (vers[(ui*3)+1] - v3c[ui])) + v3c[ui];
			vers[(ui*3)+2] = (Quaternion.Euler(0,v3s[ui].z * Time.deltaTime,0 ) * (vers[(ui*3)+2] - v3c[ui])) + v3c[ui];
			vers[(ui*3)+0].y -= v3s[ui].y;
			vers[(ui*3)+1].y -= v3s[ui].y;
			vers[(ui*3)+2].y -= v3s[ui].y;
			// The centre drops with its triangle, so the next frame's turn still pivots inside it.
			v3c[ui].y -= v3s[ui].y;
			
			if(vers[(ui*3)+0].y > -300f
			|| vers[(ui*3)+1].y > -300f
			|| vers[(ui*3)+2].y > -300f
			){
				isDestroy=false;
			}
			
			}
		}
		// The whole vertex array is written back every frame, including triangles that are still
		// waiting.
		ms.mesh.vertices = vers;
		if(isDestroy){
			Destroy(gameObject);
		}
	}
}
