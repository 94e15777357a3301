/*
 * Moves one car per road cell around a 7×7 grid of road pieces given by objCtrler03's roadData and
 * roadDataDeg. Init works out each cell's centre and open sides, and whether each open side meets
 * a facing opening next door, then spawns the cars. Once isUpdateOk is true, each car not blocked
 * by another car drives to its cell's approach point, turns or goes straight to an exit edge, then
 * crosses into the neighbour or U-turns. makeMovingMethod and makeMovingMethodEnd act on
 * carInfo[ui], so they rely on Update's loop setting ui.
 */
using System.Collections.Generic;
using UnityEngine;

public class carCtrler03 : MonoBehaviour
{
	/// <summary>
	/// One grid cell: world centre, whether a road piece sits there, its open sides as direction
	/// values in edge, and the -1/0/1 connection code for each side.
	/// </summary>
	class cRoadInfo
	{
		public Vector3 centerV;
		public bool isAliveRoad;
		public List<int> edge;
		public int connectN;
		public int connectE;
		public int connectW;
		public int connectS;
	}


	/// <summary>
	/// Driving state of one car: status picks the Update branch, srcConnect is the side it entered
	/// by and dstConnect the side it means to leave by. On arcs the car sits curveLength from
	/// curvePoint at angle curveDeg in radians, which changes by curveDegAdd per second while
	/// curveTime counts down from curveTimeMax.
	/// </summary>
	class cCarInfo
	{
		public GameObject car;
		public int status;
		public int nowRoadInfoPos;
		public Vector3 centerV;
		public int srcConnect;
		public int dstConnect;
		public Vector3 targetPos;
		public Vector3 curvePoint;
		public float curveDeg;
		public float curveDegAdd;
		public float curveLength;
		public float curveTime;
		public float curveTimeMax;
		public Quaternion srcQue;
		public Quaternion dstQue;

	}


	public GameObject[] carMains;
	public GameObject[] cars;


	objCtrler03					objCon;
	/// <summary>
	/// Cells per grid side; cell index n is column n % henRoadInfo and row n / henRoadInfo.
	/// </summary>
	int							henRoadInfo;
	int							maxRoadInfo;
	List<cCarInfo>				carInfo;
	cRoadInfo[]					roadInfo;
	/// <summary>
	/// Scratch buffer for getRandomNum, sized for the four sides a cell can have open.
	/// </summary>
	int[]						randomNoGetter;
	/// <summary>
	/// Update returns at once while this is false; Init clears it and nothing in this class sets it
	/// true.
	/// </summary>
	public bool					isUpdateOk;

	/// <summary>
	/// Distance from the cell centre back to the approach point where a car chooses its next move.
	/// </summary>
	private static float _RoadCenterLength = 1.0f;
	/// <summary>
	/// Distance from the cell centre to its edge, where cars enter, leave and U-turn.
	/// </summary>
	private static float _RoadEdgeLength = 4.5f;

	/// <summary>
	/// The offsets below are for a car facing +z and become world offsets when multiplied by a
	/// getRoadQue rotation; this half unit to the car's left puts every car in the left lane, e.g.
	/// the approach point is (-0.5, 0, -1) before rotation.
	/// </summary>
	private static Vector3 _RoadMoveLR = Vector3.left*0.5f;
	private static Vector3 _RoadBasePos = _RoadMoveLR + Vector3.back*_RoadEdgeLength;
	private static Vector3 _RoadTrgtPos = _RoadMoveLR + Vector3.forward*_RoadEdgeLength;
	private static Vector3 _RoadCenterPos = _RoadMoveLR + Vector3.back*_RoadCenterLength;


	/// <summary>
	/// Builds roadInfo and carInfo, which Update and both movement methods index, so it has to run
	/// before isUpdateOk is set true.
	/// </summary>
	public void Init( controller03 _con, objCtrler03 _objCon )
	{
		objCon = _objCon;
		isUpdateOk = false;

			//道の中心地点になる座標のリスト(道路マップ, 7*7)
		henRoadInfo = 7;
		maxRoadInfo = henRoadInfo * henRoadInfo;
		randomNoGetter = new int[4];
		roadInfo = new cRoadInfo[ maxRoadInfo ];
		int i, j;
		float	wide = 30f;
		for ( int n=0; n<maxRoadInfo; n++ )
		{
			i = n % henRoadInfo;	// x,0〜
			j = n / henRoadInfo;	// y,0〜

			roadInfo[ n ] = new cRoadInfo();
			// Cells sit 10 units apart around the origin; e.g. n = 10 gives i = 3, j = 1 and
			// centre (0, 0, -20).
			roadInfo[ n ].centerV	= new Vector3( -wide + (i*10), 0, -wide + (j*10) );	// 道路の中心地点座標
			// A side is 1 only when the neighbour has the facing opening, for north that is row
			// j+1 open to the south. chkRoad reports off-grid cells as closed, so openings on the
			// border get 0.
			roadInfo[ n ].connectN	= chkRoad( i, j, (int)direction.N ) ? ( chkRoad( i, j+1, (int)direction.S ) ? 1:0 ):-1;
			roadInfo[ n ].connectE	= chkRoad( i, j, (int)direction.E ) ? ( chkRoad( i+1, j, (int)direction.W ) ? 1:0 ):-1;
			roadInfo[ n ].connectW	= chkRoad( i, j, (int)direction.W ) ? ( chkRoad( i-1, j, (int)direction.E ) ? 1:0 ):-1;
			roadInfo[ n ].connectS	= chkRoad( i, j, (int)direction.S ) ? ( chkRoad( i, j-1, (int)direction.N ) ? 1:0 ):-1;
			roadInfo[ n ].edge		= new List<int>();
			// Cars pick entry and exit sides only from edge.
			if ( roadInfo[ n ].connectN != -1 ) { roadInfo[ n ].edge.Add( (int)direction.N ); }
			if ( roadInfo[ n ].connectE != -1 ) { roadInfo[ n ].edge.Add( (int)direction.E ); }
			if ( roadInfo[ n ].connectW != -1 ) { roadInfo[ n ].edge.Add( (int)direction.W ); }
			if ( roadInfo[ n ].connectS != -1 ) { roadInfo[ n ].edge.Add( (int)direction.S ); }
					// -1 , その方向に道はない
					//  0 , その方向に道はあるが隣とつながっていない
					//  1 , 隣の道とつながっている
			roadInfo[ n ].isAliveRoad = (objCon.roadData[ i, j ] != -1 ? true : false);
		}

		//車のオブジェクトとその管理情報
		carInfo = new List<cCarInfo>();
		cCarInfo	newCar;
		int			randomRoadNo;
		Vector3		newPos;
		Quaternion	dir;
		for ( int n=0; n<roadInfo.Length; n++ )
		{
			if ( roadInfo[ n ].isAliveRoad == false ) { continue; }
			randomRoadNo	= roadInfo[ n ].edge[ Random.Range( 0, roadInfo[ n ].edge.Count ) ];	//8,6,4,2の中から1つランダム
			dir				= getRoadQue( randomRoadNo );
			// Spawn on the entry edge, facing into the cell; e.g. side S at centre (0, 0, -20)
			// gives (-0.5, 0, -24.5) facing +z.
			newPos			= roadInfo[ n ].centerV + dir*_RoadBasePos;
			newCar			= new cCarInfo();
			newCar.status 			= (int)CAR_DRIVE.straight;
			newCar.nowRoadInfoPos	= n;
			newCar.centerV			= roadInfo[ n ].centerV;
			newCar.srcConnect		= randomRoadNo;
			// The exit is drawn from the cell's open sides other than the entry.
			newCar.dstConnect		= getRandomNum( randomRoadNo, roadInfo[ n ].edge );
			// First goal is the approach point in the same lane, 3.5 units ahead of the spawn
			// point.
			newCar.targetPos		= roadInfo[ n ].centerV + dir*_RoadCenterPos;
			newCar.curvePoint		= Vector3.zero;
			newCar.car = (GameObject)Instantiate( cars[ Random.Range( 0, cars.Length ) ], newPos, dir );
			carInfo.Add( newCar );
		}
	}


	//ある地点から見て上下左右を向く
	Quaternion getRoadQue( int news )
	{
		// Heading of a car that came in by side news: S faces +z, W faces +x, N faces -z, E faces
		// -x; any other value gives identity.
		if ( news == (int)direction.W )		{ return Quaternion.Euler( 0f, 90f, 0f ); }
		else if ( news == (int)direction.E )	{ return Quaternion.Euler( 0f, 270f, 0f ); }
		else if ( news == (int)direction.N )	{ return Quaternion.Euler( 0f, 180f, 0f ); }
		else					{ return Quaternion.identity; }
	}


	//ある道路の道路図の方向が合っているか調べる
	bool chkRoad( int i, int j, int direction )	// 8,6,4,2
	{
		// Bounds match the 7 cells per side set in Init.
		if ( i < 0 || i >= 7 || j < 0 || j >= 7 ) { return false; }
		if ( objCon.roadData[ i, j ] == -1 ) { return false; }
		// roadDataDeg picks one of four orientations, 0 to 3. The parameter named direction hides
		// the enum type, which is why the enum is reached through global::.
		switch ( objCon.roadData[ i, j ] )
		{
			case (int)ROAD.straight:	// まっすぐな道
				switch ( objCon.roadDataDeg[ i, j ] )
				{
					case 0: return ( (direction == (int)global::direction.W) || (direction == (int)global::direction.E) ) ? true : false;
					case 1: return ( (direction == (int)global::direction.S) || (direction == (int)global::direction.N) ) ? true : false;
					case 2: return ( (direction == (int)global::direction.W) || (direction == (int)global::direction.E) ) ? true : false;
					case 3: return ( (direction == (int)global::direction.S) || (direction == (int)global::direction.N) ) ? true : false;
					default: break;	//ありえない
				}
				break;
			case (int)ROAD.curve:	// 地点を中心に丸みを帯びた道はそれぞれ2方向分マッチすればいい！！
				switch ( objCon.roadDataDeg[ i, j ] )
				{
					// Curve pieces open on two neighbouring sides that move clockwise with
					// orientation: N+E, E+S, S+W, W+N.
					case 0: return ( (direction == (int)global::direction.E) || (direction == (int)global::direction.N) ) ? true : false;
					case 1: return ( (direction == (int)global::direction.S) || (direction == (int)global::direction.E) ) ? true : false;
					case 2: return ( (direction == (int)global::direction.S) || (direction == (int)global::direction.W) ) ? true : false;
					case 3: return ( (direction == (int)global::direction.W) || (direction == (int)global::direction.N) ) ? true : false;
					default: break;	//ありえない
				}
				break;
			case (int)ROAD.T:	// T字路
				switch ( objCon.roadDataDeg[ i, j ] )
				{
					// The closed side is W, N, E, S for orientations 0 to 3.
					case 0: return ( direction != (int)global::direction.W ) ? true : false;
					case 1: return ( direction != (int)global::direction.N ) ? true : false;
					case 2: return ( direction != (int)global::direction.E ) ? true : false;
					case 3: return ( direction != (int)global::direction.S ) ? true : false;
					default: break; //ありえない
				}
				break;
			case (int)ROAD.cross:	// 十字路
				return true;
			default:
				//ありえない
				break;
		}
		// Unknown piece types or orientations count as closed.
		return false;
	}

	int		gi, gj;
	/// <summary>
	/// Copies every entry of l other than num into randomNoGetter and draws an index below their
	/// count gj, Random.Range's int upper bound being exclusive. E.g. l = {N, E, S} with num = S
	/// returns N or E with equal chance.
	/// </summary>
	int getRandomNum( int num, List<int> l )
	{
		gi = 0;
		gj = 0;
		for ( ; gi<l.Count; ++gi )
		{
			if ( l[ gi ] == num ) { continue; }
			randomNoGetter[ gj++ ] = l[ gi ];
		}
		return randomNoGetter[ Random.Range( 0, gj ) ];	//8,6,4,2から現在とは違うランダムな値
	}

	/// <summary>
	/// ui is the car index shared with makeMovingMethod and makeMovingMethodEnd, which read
	/// carInfo[ui] rather than take a parameter.
	/// </summary>
	int		ui;
	Vector3	uV;
	RaycastHit uRayHit;
	void Update()
	{
		if ( isUpdateOk == false ) { return; }

		for ( ui=0; ui<carInfo.Count; ++ui )
		{
			// A blocked car is skipped before its state is touched, so it halts in place; mid-arc
			// its curveTime stops running down and the turn resumes later.
			if ( Physics.Raycast( carInfo[ ui ].car.transform.position, carInfo[ ui ].car.transform.forward, out uRayHit, 2f ) )
			{
				if ( uRayHit.collider.tag == "hitobj_car" ) { continue; }
			}
			switch ( carInfo[ ui ].status )
			{
				case (int)CAR_DRIVE.straight:	// 車の位置が中心の座標にぴったりついてから次の方向決める
					// MoveTowards never overshoots, so at 1 unit per second the car lands exactly
					// on targetPos and the 0.001 test fires.
					carInfo[ ui ].car.transform.position = Vector3.MoveTowards( carInfo[ ui ].car.transform.position, carInfo[ ui ].targetPos, 1f*Time.deltaTime );
					//動き終わったので動きを変える
					if ( Vector3.Distance( carInfo[ ui ].car.transform.position, carInfo[ ui ].targetPos ) < 0.001f ) { makeMovingMethod(); }
					break;

				case (int)CAR_DRIVE.right:	// カーブしながらで中心に向かう
					// Place the car on the circle of radius curveLength around curvePoint in the
					// x–z plane.
					carInfo[ ui ].curveDeg += carInfo[ ui ].curveDegAdd*Time.deltaTime;
					uV = carInfo[ ui ].curvePoint;
					uV.x += Mathf.Cos( carInfo[ ui ].curveDeg )*carInfo[ ui ].curveLength;
					uV.z += Mathf.Sin( carInfo[ ui ].curveDeg )*carInfo[ ui ].curveLength;
					carInfo[ ui ].car.transform.position = uV;
					// curveTime/curveTimeMax falls from 1 to 0, so the heading blends from srcQue
					// at the start of the arc to dstQue at its end.
					carInfo[ ui ].car.transform.rotation = Quaternion.Lerp( carInfo[ ui ].dstQue, carInfo[ ui ].srcQue, carInfo[ ui ].curveTime/carInfo[ ui ].curveTimeMax );
					carInfo[ ui ].curveTime -= Time.deltaTime;
					// The last frame can carry the angle slightly past the arc's end; rightend
					// then pulls the car onto targetPos.
					if ( carInfo[ ui ].curveTime <= 0f )
					{
						carInfo[ ui ].status = (int)CAR_DRIVE.rightend;
					}
					break;

				case (int)CAR_DRIVE.rightend:	// カーブしながら中心に到着してから次の方向決める
					carInfo[ ui ].car.transform.position = Vector3.MoveTowards( carInfo[ ui ].car.transform.position, carInfo[ ui ].targetPos, 1f*Time.deltaTime );
					//動き終わったので動きを変える
					if ( Vector3.Distance( carInfo[ ui ].car.transform.position, carInfo[ ui ].targetPos ) < 0.001f ) { makeMovingMethodEnd(); }
					break;

				case (int)CAR_DRIVE.next:	// 別の道へ移動中
					// Carries the car 4.5 units from the old exit edge to the new cell's approach
					// point; the straight branch then chooses its move on the next frame.
					carInfo[ ui ].car.transform.position = Vector3.MoveTowards( carInfo[ ui ].car.transform.position, carInfo[ ui ].targetPos, 1f*Time.deltaTime );
					//動き終わったので動きを変える
					if ( Vector3.Distance( carInfo[ ui ].car.transform.position, carInfo[ ui ].targetPos ) < 0.001f )
					{
						carInfo[ ui ].status = (int)CAR_DRIVE.straight;
					}
					break;

				case (int)CAR_DRIVE.uturn:	// カーブしながらその場でUターン
					// Half circle while the body turns 180/curveTimeMax degrees per second, 60°
					// per second over the 3 s set in makeMovingMethodEnd.
					carInfo[ ui ].curveDeg += carInfo[ ui ].curveDegAdd*Time.deltaTime;
					uV = carInfo[ ui ].curvePoint;
					uV.x += Mathf.Cos( carInfo[ ui ].curveDeg )*carInfo[ ui ].curveLength;
					uV.z += Mathf.Sin( carInfo[ ui ].curveDeg )*carInfo[ ui ].curveLength;
					carInfo[ ui ].car.transform.position = uV;
					carInfo[ ui ].car.transform.Rotate( Vector3.up, 180f/carInfo[ ui ].curveTimeMax * Time.deltaTime );
					carInfo[ ui ].curveTime-=Time.deltaTime;
					if ( carInfo[ ui ].curveTime <= 0f )
					{
						// The side it failed to leave by becomes its entry side; rotation is
						// snapped to getRoadQue so per-frame Rotate steps leave no drift.
						carInfo[ ui ].srcConnect = carInfo[ ui ].dstConnect;
						carInfo[ ui ].dstConnect = getRandomNum( carInfo[ ui ].srcConnect, roadInfo[ carInfo[ ui ].nowRoadInfoPos ].edge );
						carInfo[ ui ].targetPos = carInfo[ ui ].centerV + getRoadQue( carInfo[ ui ].srcConnect ) * _RoadCenterPos;
						carInfo[ ui ].car.transform.rotation = getRoadQue( carInfo[ ui ].srcConnect );
						carInfo[ ui ].status = (int)CAR_DRIVE.straight;
					}
					break;
			}
		}
	}

	/// <summary>
	/// Runs when a car reaches its approach point. Straight-through pairs aim at the far edge and
	/// go to rightend; turns set a quarter-circle arc, left-hand ones with radius 0.5 over 1 s,
	/// right-hand ones radius 1.5 over 2 s.
	/// </summary>
	void makeMovingMethod()	//乱数でランダムで次の方向に従う為のスイッチ宣言文
	{
		// Each start angle puts the circle through the approach point for srcConnect; e.g. S→W
		// with curvePoint centre+(-1, 0, -1), angle 0, radius 0.5 starts at centre+(-0.5, 0, -1)
		// and after 1 s, at π/2, ends on centre+(-1, 0, -0.5), the west-bound lane.
		switch ( carInfo[ ui ].srcConnect )
		{
			case (int)direction.S:
				switch ( carInfo[ ui ].dstConnect )//2が下、8が上、4が左、6が右
				{
					case (int)direction.N:
						// Straight through: aim at the far edge in the same lane and skip the arc.
						carInfo[ ui ].targetPos = carInfo[ ui ].centerV + Quaternion.Euler( 0f, 0f, 0f ) * _RoadTrgtPos;
						carInfo[ ui ].status = (int)CAR_DRIVE.rightend;
						break;
					case (int)direction.W:
						carInfo[ ui ].srcQue = carInfo[ ui ].car.transform.rotation;
						carInfo[ ui ].dstQue = Quaternion.Euler( 0f, 270f, 0f );
						carInfo[ ui ].curvePoint = carInfo[ ui ].centerV + Vector3.back*_RoadCenterLength + Vector3.left*_RoadCenterLength;
						carInfo[ ui ].curveDeg = 0f;
						carInfo[ ui ].curveDegAdd = Mathf.PI/2;
						carInfo[ ui ].curveLength = 0.5f;
						carInfo[ ui ].curveTime = 1f;
						carInfo[ ui ].curveTimeMax = 1f;
						carInfo[ ui ].targetPos = carInfo[ ui ].centerV + Quaternion.Euler( 0f, 270f, 0f ) * _RoadTrgtPos;
						carInfo[ ui ].status = (int)CAR_DRIVE.right;
						break;
					case (int)direction.E:
						carInfo[ ui ].srcQue = carInfo[ ui ].car.transform.rotation;
						carInfo[ ui ].dstQue = Quaternion.Euler( 0f, 90f, 0f );
						// S→E runs from angle π down to π/2, ending at centre+(1, 0, 0.5) in the
						// east-bound lane.
						carInfo[ ui ].curvePoint = carInfo[ ui ].centerV + Vector3.back*_RoadCenterLength + Vector3.right*_RoadCenterLength;
						carInfo[ ui ].curveDeg = Mathf.PI;
						carInfo[ ui ].curveDegAdd = -Mathf.PI/4;
						carInfo[ ui ].curveLength = 1.5f;
						carInfo[ ui ].curveTime = 2f;
						carInfo[ ui ].curveTimeMax = 2f;
						carInfo[ ui ].targetPos = carInfo[ ui ].centerV + Quaternion.Euler( 0f, 90f, 0f ) * _RoadTrgtPos;
						carInfo[ ui ].status = (int)CAR_DRIVE.right;
						break;
				}
				break;
			//
			case (int)direction.W:
				switch ( carInfo[ ui ].dstConnect )
				{
					case (int)direction.E:
						carInfo[ ui ].targetPos = carInfo[ ui ].centerV + Quaternion.Euler( 0f, 90f, 0f ) * _RoadTrgtPos;
						carInfo[ ui ].status = (int)CAR_DRIVE.rightend;
						break;
					case (int)direction.N:
						carInfo[ ui ].srcQue = carInfo[ ui ].car.transform.rotation;
						carInfo[ ui ].dstQue = Quaternion.Euler( 0f, 0f, 0f );
						carInfo[ ui ].curvePoint = carInfo[ ui ].centerV + Vector3.forward*_RoadCenterLength + Vector3.left*_RoadCenterLength;
						carInfo[ ui ].curveDeg = Mathf.PI*1.5f;
						carInfo[ ui ].curveDegAdd = Mathf.PI/2;
						carInfo[ ui ].curveLength = 0.5f;
						carInfo[ ui ].curveTime = 1f;
						carInfo[ ui ].curveTimeMax = 1f;
						carInfo[ ui ].targetPos = carInfo[ ui ].centerV + Quaternion.Euler( 0f, 0f, 0f ) * _RoadTrgtPos;
						carInfo[ ui ].status = (int)CAR_DRIVE.right;
						break;

					case (int)direction.S:
						carInfo[ ui ].srcQue = carInfo[ ui ].car.transform.rotation;
						carInfo[ ui ].dstQue = Quaternion.Euler( 0f, 180f, 0f );
						carInfo[ ui ].curvePoint = carInfo[ ui ].centerV + Vector3.back* _RoadCenterLength + Vector3.left*_RoadCenterLength;
						carInfo[ ui ].curveDeg = Mathf.PI/2;
						carInfo[ ui ].curveDegAdd = -Mathf.PI/4;
						carInfo[ ui ].curveLength = 1.5f;
						carInfo[ ui ].curveTime = 2f;
						carInfo[ ui ].curveTimeMax = 2f;
						carInfo[ ui ].targetPos = carInfo[ ui ].centerV + Quaternion.Euler( 0f, 180f, 0f ) * _RoadTrgtPos;
						carInfo[ ui ].status = (int)CAR_DRIVE.right;
						break;
				}
				break;
			//
			case (int)direction.E:
				switch ( carInfo[ ui ].dstConnect )
				{
					case (int)direction.W:
						carInfo[ ui ].targetPos = carInfo[ ui ].centerV + Quaternion.Euler( 0f, 270f, 0f ) * _RoadTrgtPos;
						carInfo[ ui ].status = (int)CAR_DRIVE.rightend;
						break;
					case (int)direction.S:
						carInfo[ ui ].srcQue = carInfo[ ui ].car.transform.rotation;
						carInfo[ ui ].dstQue = Quaternion.Euler( 0f, 180f, 0f );
						carInfo[ ui ].curvePoint = carInfo[ ui ].centerV + Vector3.back*_RoadCenterLength + Vector3.right*_RoadCenterLength;
						carInfo[ ui ].curveDeg = Mathf.PI/2;
						carInfo[ ui ].curveDegAdd = Mathf.PI/2;
						carInfo[ ui ].curveLength = 0.5f;
						carInfo[ ui ].curveTime = 1f;
						carInfo[ ui ].curveTimeMax = 1f;
						carInfo[ ui ].targetPos = carInfo[ ui ].centerV + Quaternion.Euler( 0f, 180f, 0f ) * _RoadTrgtPos;
						carInfo[ ui ].status = (int)CAR_DRIVE.right;
						break;
					case (int)direction.N:
						carInfo[ ui ].srcQue = carInfo[ ui ].car.transform.rotation;
						carInfo[ ui ].dstQue = Quaternion.Euler( 0f, 0f, 0f );
						carInfo[ ui ].curvePoint = carInfo[ ui ].centerV + Vector3.forward* _RoadCenterLength + Vector3.right* _RoadCenterLength;
						carInfo[ ui ].curveDeg = Mathf.PI*1.5f;
						carInfo[ ui ].curveDegAdd = -Mathf.PI/4;
						carInfo[ ui ].curveLength = 1.5f;
						carInfo[ ui ].curveTime = 2f;
						carInfo[ ui ].curveTimeMax = 2f;
						carInfo[ ui ].targetPos = carInfo[ ui ].centerV + Quaternion.Euler( 0f, 0f, 0f ) * _RoadTrgtPos;
						carInfo[ ui ].status = (int)CAR_DRIVE.right;
						break;
				}
				break;
			//
			case (int)direction.N:
				switch ( carInfo[ ui ].dstConnect )
				{
					case (int)direction.S:
						carInfo[ ui ].targetPos = carInfo[ ui ].centerV + Quaternion.Euler( 0f, 180f, 0f ) * _RoadTrgtPos;
						carInfo[ ui ].status = (int)CAR_DRIVE.rightend;
						break;
					case (int)direction.E:
						carInfo[ ui ].srcQue = carInfo[ ui ].car.transform.rotation;
						carInfo[ ui ].dstQue = Quaternion.Euler( 0f, 90f, 0f );
						carInfo[ ui ].curvePoint = carInfo[ ui ].centerV + Vector3.forward* _RoadCenterLength + Vector3.right* _RoadCenterLength;
						carInfo[ ui ].curveDeg = Mathf.PI;
						carInfo[ ui ].curveDegAdd = Mathf.PI/2;
						carInfo[ ui ].curveLength = 0.5f;
						carInfo[ ui ].curveTime = 1f;
						carInfo[ ui ].curveTimeMax = 1f;
						carInfo[ ui ].targetPos = carInfo[ ui ].centerV + Quaternion.Euler( 0f, 90f, 0f ) * _RoadTrgtPos;
						carInfo[ ui ].status = (int)CAR_DRIVE.right;
						break;
					case (int)direction.W:
						carInfo[ ui ].srcQue = carInfo[ ui ].car.transform.rotation;
						carInfo[ ui ].dstQue = Quaternion.Euler( 0f, 270f, 0f );
						carInfo[ ui ].curvePoint = carInfo[ ui ].centerV + Vector3.forward* _RoadCenterLength + Vector3.left* _RoadCenterLength;
						carInfo[ ui ].curveDeg = 0f;
						carInfo[ ui ].curveDegAdd = -Mathf.PI/4;
						carInfo[ ui ].curveLength = 1.5f;
						carInfo[ ui ].curveTime = 2f;
						carInfo[ ui ].curveTimeMax = 2f;
						carInfo[ ui ].targetPos = carInfo[ ui ].centerV + Quaternion.Euler( 0f, 270f, 0f ) * _RoadTrgtPos;
						carInfo[ ui ].status = (int)CAR_DRIVE.right;
						break;
				}
				break;
		}
	}

	int		mi, mj, mpos;
	/// <summary>
	/// Runs when a car reaches its exit edge: when this cell's connection toward dstConnect is 0 or
	/// the neighbour index leaves the grid the car U-turns, otherwise it enters the neighbour by
	/// the opposite side with a fresh random exit.
	/// </summary>
	void makeMovingMethodEnd()	//やる事は一緒だが次の方から動くと予想され為のスイッチ宣言文
	{
		// E.g. index 24 is column 3, row 3.
		mi = carInfo[ ui ].nowRoadInfoPos % henRoadInfo;
		mj = carInfo[ ui ].nowRoadInfoPos / henRoadInfo;

		switch ( carInfo[ ui ].dstConnect )
		{
			case (int)direction.S:	// 下を見る
				mpos = ((mj-1) * henRoadInfo) + mi;
				// A 0 connection means the neighbour below lacks a north-facing opening.
				if ( roadInfo[ carInfo[ ui ].nowRoadInfoPos ].connectS == 0 || mpos < 0 || mpos >= maxRoadInfo )
				{
					// U-turn on a radius 0.5 circle at the edge midpoint, half a turn over 3 s;
					// for S it runs from centre+(0.5, 0, -4.5) to centre+(-0.5, 0, -4.5).
					carInfo[ ui ].curvePoint = carInfo[ ui ].centerV + Vector3.back* _RoadEdgeLength + Vector3.zero;
					carInfo[ ui ].curveDeg = 0f;
					carInfo[ ui ].curveDegAdd = -Mathf.PI/3;
					carInfo[ ui ].curveLength = 0.5f;
					carInfo[ ui ].curveTime = 3f;
					carInfo[ ui ].curveTimeMax = 3f;
					// Update replaces this target with the approach point when the U-turn ends.
					carInfo[ ui ].targetPos = carInfo[ ui ].centerV + getRoadQue( (int)direction.S ) * _RoadTrgtPos;
					carInfo[ ui ].status = (int)CAR_DRIVE.uturn;
				}
				else
				{
					carInfo[ ui ].status = (int)CAR_DRIVE.next;
					carInfo[ ui ].nowRoadInfoPos = mpos;
					carInfo[ ui ].centerV = roadInfo[ mpos ].centerV;
					carInfo[ ui ].srcConnect = (int)direction.N;
					carInfo[ ui ].dstConnect = getRandomNum( (int)direction.N, roadInfo[ mpos ].edge );
					carInfo[ ui ].targetPos = roadInfo[ mpos ].centerV + getRoadQue( (int)direction.N ) * _RoadCenterPos;
				}
				break;
			case (int)direction.W:	// 左を見る
				// Moving off column 0 can wrap into the previous row while staying in range, so
				// the 0 connection value is what stops it.
				mpos = (mj * henRoadInfo) + (mi - 1);
				if ( roadInfo[ carInfo[ ui ].nowRoadInfoPos ].connectW == 0 || mpos < 0 || mpos >= maxRoadInfo )
				{
					carInfo[ ui ].curvePoint = carInfo[ ui ].centerV + Vector3.left* _RoadEdgeLength + Vector3.zero;
					carInfo[ ui ].curveDeg = Mathf.PI*1.5f;
					carInfo[ ui ].curveDegAdd = -Mathf.PI/3;
					carInfo[ ui ].curveLength = 0.5f;
					carInfo[ ui ].curveTime = 3f;
					carInfo[ ui ].curveTimeMax = 3f;
					carInfo[ ui ].targetPos = carInfo[ ui ].centerV + getRoadQue( (int)direction.W ) * _RoadTrgtPos;
					carInfo[ ui ].status = (int)CAR_DRIVE.uturn;
				}
				else
				{
					carInfo[ ui ].status = (int)CAR_DRIVE.next;
					carInfo[ ui ].nowRoadInfoPos = mpos;
					carInfo[ ui ].centerV = roadInfo[ mpos ].centerV;
					carInfo[ ui ].srcConnect = (int)direction.E;
					carInfo[ ui ].dstConnect = getRandomNum( (int)direction.E, roadInfo[ mpos ].edge );
					carInfo[ ui ].targetPos = roadInfo[ mpos ].centerV + getRoadQue( (int)direction.E ) * _RoadCenterPos;
				}
				break;
			case (int)direction.E:	// 右を見る
				mpos = (mj * henRoadInfo) + (mi + 1);
				if ( roadInfo[ carInfo[ ui ].nowRoadInfoPos ].connectE == 0 || mpos < 0 || mpos >= maxRoadInfo )
				{
					carInfo[ ui ].curvePoint = carInfo[ ui ].centerV + Vector3.right* _RoadEdgeLength + Vector3.zero;
					carInfo[ ui ].curveDeg = Mathf.PI/2;
					carInfo[ ui ].curveDegAdd = -Mathf.PI/3;
					carInfo[ ui ].curveLength = 0.5f;
					carInfo[ ui ].curveTime = 3f;
					carInfo[ ui ].curveTimeMax = 3f;
					carInfo[ ui ].targetPos = carInfo[ ui ].centerV + getRoadQue( (int)direction.E ) * _RoadTrgtPos;
					carInfo[ ui ].status = (int)CAR_DRIVE.uturn;
				}
				else
				{
					carInfo[ ui ].status = (int)CAR_DRIVE.next;
					carInfo[ ui ].nowRoadInfoPos = mpos;
					carInfo[ ui ].centerV = roadInfo[ mpos ].centerV;
					carInfo[ ui ].srcConnect = (int)direction.W;
					carInfo[ ui ].dstConnect = getRandomNum( (int)direction.W, roadInfo[ mpos ].edge );
					carInfo[ ui ].targetPos = roadInfo[ mpos ].centerV + getRoadQue( (int)direction.W ) * _RoadCenterPos;
				}
				break;

			case (int)direction.N:	// 上を見る
				// From row 6 this index reaches 49 or more and fails the range test.
				mpos = ((mj+1) * henRoadInfo) + mi;
				if ( roadInfo[ carInfo[ ui ].nowRoadInfoPos ].connectN == 0 || mpos < 0 || mpos >= maxRoadInfo )
				{
					carInfo[ ui ].curvePoint = carInfo[ ui ].centerV + Vector3.forward* _RoadEdgeLength + Vector3.zero;
					carInfo[ ui ].curveDeg = Mathf.PI;
					carInfo[ ui ].curveDegAdd = -Mathf.PI/3;
					carInfo[ ui ].curveLength = 0.5f;
					carInfo[ ui ].curveTime = 3f;
					carInfo[ ui ].curveTimeMax = 3f;
					carInfo[ ui ].targetPos = carInfo[ ui ].centerV + getRoadQue( (int)direction.N ) * _RoadTrgtPos;
					carInfo[ ui ].status = (int)CAR_DRIVE.uturn;
					//回転する時間作る
				}
				else
				{
					//道がある場合は、プログラムが見ている向きと指定する
					carInfo[ ui ].status = (int)CAR_DRIVE.next;
					carInfo[ ui ].nowRoadInfoPos = mpos;
					carInfo[ ui ].centerV = roadInfo[ mpos ].centerV;
					carInfo[ ui ].srcConnect = (int)direction.S;
					carInfo[ ui ].dstConnect = getRandomNum( (int)direction.S, roadInfo[ mpos ].edge );
					carInfo[ ui ].targetPos = roadInfo[ mpos ].centerV + getRoadQue( (int)direction.S ) * _RoadCenterPos;
				}
				break;
		}
	}
}
