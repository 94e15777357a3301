/*
 * Drives spawned cars around a 7-by-7 grid of road tiles. Init builds a tile table from
 * objCon.roadData and roadDataDeg. For each tile it records which sides are open and whether the
 * neighbour opens back, then places one car on each live tile at a random entry side. Update moves
 * each car through a status state machine: drive to a stop point short of the centre, go straight
 * or follow an arc set up by makeMovingMethod, then drive to the exit edge. There
 * makeMovingMethodEnd either hands the car to the adjacent tile or turns it round. The loop index
 * ui and the scratch buffer randomNoGetter are fields shared with these helpers, so the helpers
 * act on whichever car Update is processing at that moment.
 */
using UnityEngine;
using System.Collections.Generic;

public class carCtrler04 : MonoBehaviour
{
	public GameObject[] carMains;
	public GameObject[] cars;
	/// <summary>
	/// Supplies roadData and roadDataDeg, indexed [column, row]; Init must set it before chkRoad
	/// runs.
	/// </summary>
	private objCtrler04 objCon;
	/// <summary>
	/// Tiles per side; chkRoad bounds-checks against a literal 7, so the two must change together.
	/// </summary>
	private int henRoadInfo;
	private int maxRoadInfo;
	private List<cCarInfo> carInfo;
	private cRoadInfo[] roadInfo;
	/// <summary>
	/// Scratch buffer for getRandomNum; four slots suffice because a tile has at most four open
	/// sides and one is excluded.
	/// </summary>
	private int[] randomNoGetter;
	/// <summary>
	/// Init clears this and Update returns at once while it is false, so cars stay still until
	/// another component sets it.
	/// </summary>
	public bool isUpdateOk;
	// -------- --------
   
   static private float _RoadCenterLength = 1f;
	/// <summary>
	/// Half a tile's length; tile centres are 10 apart, so the facing edges of neighbouring tiles
	/// are 1 unit apart.
	/// </summary>
	static private float _RoadEdgeLength = 4.5f;
	/// <summary>
	/// Lane offset in the car's local frame, half a unit to its left, so opposite directions use
	/// separate lanes once rotated by getRoadQue.
	/// </summary>
	static private Vector3 _RoadMoveLR = Vector3.left * 0.5f;
	/// <summary>
	/// Static initialisers run in textual order, so these lines need the fields above declared
	/// first. With identity rotation _RoadBasePos is (-0.5, 0, -4.5): the south edge, in the lane
	/// heading north.
	/// </summary>
	static private Vector3 _RoadBasePos = _RoadMoveLR + Vector3.back * _RoadEdgeLength;
	/// <summary>
	/// Far edge, (-0.5, 0, 4.5) unrotated; rotated by the exit side's heading it gives the exit
	/// point.
	/// </summary>
	static private Vector3 _RoadTrgtPos = _RoadMoveLR + Vector3.forward * _RoadEdgeLength;
	/// <summary>
	/// Stop point (-0.5, 0, -1), one unit short of the centre, where the car chooses how to cross.
	/// </summary>
	static private Vector3 _RoadCenterPos = _RoadMoveLR + Vector3.back * _RoadCenterLength;

	public void Init( controller04 _con, objCtrler04 _objCon )
	{
		objCon = _objCon;
		isUpdateOk = false;
		
		henRoadInfo = 7;
		maxRoadInfo = henRoadInfo * henRoadInfo;
		randomNoGetter = new int[4];
		roadInfo = new cRoadInfo[maxRoadInfo];
		
		int _i, _j;
		float _basePos = 30f;
		
		// ---- ord road info
		
		for( int _n=0; _n<maxRoadInfo; _n++ ){
			// Index n = j*7 + i, with i the column along x and j the row along z; n = 10 gives i =
			// 3, j = 1.
			_i = _n % henRoadInfo;
			_j = _n / henRoadInfo;
			
			roadInfo[_n] = new cRoadInfo();
			
			// Centres run from -30 to +30 in steps of 10; n = 10 gives (0, 0, -20).
			roadInfo[_n].centerV = new Vector3( -_basePos + _i*10, 0f, -_basePos + _j*10 );
			
			// Each connect value is -1 when this tile has no opening on that side, 1 when the
			// neighbour opens back, and 0 otherwise, including a neighbour off the grid, since
			// chkRoad returns false outside 0..6.
			roadInfo[_n].connectN = chkRoad(_i,_j,(int)direction.N) ? chkRoad( _i, _j+1, (int)direction.S ) ? 1 : 0 : -1;
			roadInfo[_n].connectE = chkRoad(_i,_j,(int)direction.E) ? chkRoad( _i+1, _j, (int)direction.W ) ? 1 : 0 : -1;
			roadInfo[_n].connectW = chkRoad(_i,_j,(int)direction.W) ? chkRoad( _i-1, _j, (int)direction.E ) ? 1 : 0 : -1;
			roadInfo[_n].connectS = chkRoad(_i,_j,(int)direction.S) ? chkRoad( _i, _j-1, (int)direction.N ) ? 1 : 0 : -1;
			
			
			// Open sides in N, E, W, S order; entry and exit sides are drawn from this list.
			roadInfo[_n].edge = new List<int>();
			if( roadInfo[_n].connectN != -1 ){ roadInfo[_n].edge.Add( (int)direction.N ); }
			if( roadInfo[_n].connectE != -1 ){ roadInfo[_n].edge.Add( (int)direction.E ); }
			if( roadInfo[_n].connectW != -1 ){ roadInfo[_n].edge.Add( (int)direction.W ); }
			if( roadInfo[_n].connectS != -1 ){ roadInfo[_n].edge.Add( (int)direction.S ); }
			
			
			roadInfo[_n].isAliveRoad = objCon.roadData[_i,_j] != -1 ? true : false;
		}
		
		// -------- make car
		
		carInfo = new List<cCarInfo>();
		cCarInfo _carP;
		
		int _srcCn;
		Vector3 _pos;
		Quaternion _que;
		for( int _n=0; _n<roadInfo.Length; _n++ ){
			if( !roadInfo[_n].isAliveRoad ){ continue; }
			
			// A random open side becomes the entry side; the car is placed at that side's edge in
			// its lane, rotated to face inward.
			_srcCn = roadInfo[_n].edge[ Random.Range( 0, roadInfo[_n].edge.Count ) ];
			_que = getRoadQue( _srcCn );
			_pos = roadInfo[_n].centerV + _que * _RoadBasePos;
			
			
			_carP = new cCarInfo();
			
			_carP.status = (int)CAR_DRIVE.straight;
			_carP.nowRoadInfoPos = _n;
			
			_carP.centerV = roadInfo[_n].centerV;
			_carP.srcConnect = _srcCn;
			// Exit side: a random open side other than the entry side.
			_carP.dstConnect = getRandomNum( _srcCn, roadInfo[_n].edge );
			
			_carP.targetPos = roadInfo[_n].centerV + _que * _RoadCenterPos;
			_carP.curvePoint = Vector3.zero;
			
			// The prefab is picked at random from cars, and the instance is kept so Update can
			// move it.
			_carP.car = (GameObject)Instantiate( cars[ Random.Range( 0, cars.Length ) ], _pos, _que );
			carInfo.Add( _carP );
		}
	}
	
	/// <summary>
	/// Gives the heading of a car entering from side news: S gives identity (facing +z), N 180, W
	/// 90 and E 270. Any other value also gives identity. Rotating a local offset by it maps the
	/// offset to that side; for W, (-0.5, 0, -4.5) becomes (-4.5, 0, 0.5).
	/// </summary>
	Quaternion getRoadQue( int news )
	{
		switch( news ){
		case (int)direction.W:	return Quaternion.Euler( 0,  90, 0 );		// _RoadQueW
		case (int)direction.E: return Quaternion.Euler( 0, 270, 0 );		// _RoadQueE
		case (int)direction.N: return Quaternion.Euler( 0, 180, 0 );		// _RoadQueN
		default:			return Quaternion.identity;	// _RoadQueS
		}
	}

	/// <summary>
	/// Tells whether tile (i, j) has an opening on side direction, from its road type and
	/// quarter-turn rotation roadDataDeg 0 to 3. Returns false off the grid, on an empty tile, or
	/// for an unmatched type or rotation.
	/// </summary>
	bool chkRoad( int i, int j, int direction )
	{
		if( i<0 || 7<=i
		 || j<0 || 7<=j ){ return false; }
		
		if( objCon.roadData[ i, j ] == -1 ){ return false; }
		
		switch( objCon.roadData[ i, j ] ){
		case (int)ROAD.straight:	// straight
			// Straight: rotations 0 and 2 run W–E, 1 and 3 run N–S.
			switch( objCon.roadDataDeg[ i, j ] ){
			case 0:	return direction == (int)global::direction.W || direction == (int)global::direction.E ? true : false;
			case 1:	return direction == (int)global::direction.S || direction == (int)global::direction.N ? true : false;
			case 2:	return direction == (int)global::direction.W || direction == (int)global::direction.E ? true : false;
			case 3:	return direction == (int)global::direction.S || direction == (int)global::direction.N ? true : false;
			}
			break;
		
		case (int)ROAD.curve:	// L
			// Curve: 0 opens E and N, 1 S and E, 2 S and W, 3 W and N.
			switch( objCon.roadDataDeg[ i, j ] ){
			case 0:	return direction == (int)global::direction.E || direction == (int)global::direction.N ? true : false;
			case 1:	return direction == (int)global::direction.S || direction == (int)global::direction.E ? true : false;
			case 2:	return direction == (int)global::direction.S || direction == (int)global::direction.W ? true : false;
			case 3:	return direction == (int)global::direction.W || direction == (int)global::direction.N ? true : false;
			}
			break;

		case (int)ROAD.T:	// T
			// T-junction: open on every side but one, the closed side being W, N, E, S for
			// rotations 0 to 3.
			switch( objCon.roadDataDeg[ i, j ] ){
			case 0:	return direction !=  (int)global::direction.W ? true : false;
			case 1:	return direction !=  (int)global::direction.N ? true : false;
			case 2:	return direction !=  (int)global::direction.E ? true : false;
			case 3:	return direction !=  (int)global::direction.S ? true : false;
			}
			break;

		case (int)ROAD.cross:	// +
			return true;

		}
		
		return false;
	}
	
	int gi, gj;
	/// <summary>
	/// Copies every entry of l except num into randomNoGetter and returns one at random.
	/// Random.Range with ints excludes the upper bound, so the index is 0 to gj-1. gi and gj are
	/// scratch fields.
	/// </summary>
	int getRandomNum( int num, List<int> l )
	{
		gj = 0;
		for( gi=0; gi<l.Count; gi++ ){
			if( l[gi] == num ){ continue; }
			randomNoGetter[gj++] = l[gi];
		}
		return randomNoGetter[ Random.Range( 0, gj ) ];
	}
	

	// -------- --------
	
	int ui;
	Vector3 uV;
	RaycastHit uRayHit;
	
	void Update()
	{
		if( !isUpdateOk ){ return; }
		
		for( ui=0; ui<carInfo.Count; ui++ ){
			// Casts a ray two units along the car's heading. If it hits a collider tagged
			// hitobj_car, the car skips its whole update this frame and waits behind the car
			// ahead; other hits are ignored.
			if( Physics.Raycast( carInfo[ui].car.transform.position, carInfo[ui].car.transform.forward, out uRayHit, 2f ) ){
				if( uRayHit.collider.tag == "hitobj_car" ){
					continue;
				}
			}
			
			switch( carInfo[ui].status ){
			case (int)CAR_DRIVE.straight:	// ==== stright
				// Speed is 1 unit per second.
				carInfo[ui].car.transform.position = Vector3.MoveTowards(
					carInfo[ui].car.transform.position, carInfo[ui].targetPos, 1f*Time.deltaTime );
				if( Vector3.Distance( carInfo[ui].car.transform.position, carInfo[ui].targetPos ) < 0.001f ){
					// At the stop point the crossing is chosen from srcConnect and dstConnect.
					makeMovingMethod();
				}
				break;
			
			case (int)CAR_DRIVE.right:	// ==== curve
				// curveDeg advances by curveDegAdd radians per second, and the car sits at
				// curvePoint + curveLength*(cos, 0, sin).
				carInfo[ui].curveDeg += carInfo[ui].curveDegAdd*Time.deltaTime;
				
				uV = carInfo[ui].curvePoint;
				uV.x += Mathf.Cos( carInfo[ui].curveDeg )*carInfo[ui].curveLength;
				uV.z += Mathf.Sin( carInfo[ui].curveDeg )*carInfo[ui].curveLength;
				
				carInfo[ui].car.transform.position = uV;
				// curveTime counts down from curveTimeMax, so the ratio falls from 1 to 0 and the
				// rotation moves from srcQue to dstQue.
				carInfo[ui].car.transform.rotation = Quaternion.Lerp(
					carInfo[ui].dstQue, carInfo[ui].srcQue,
					carInfo[ui].curveTime / carInfo[ui].curveTimeMax );
				
				carInfo[ui].curveTime -= Time.deltaTime;
				if( carInfo[ui].curveTime <= 0f ){
					// Any overshoot in the last frame is absorbed by rightend, whose MoveTowards
					// pulls the car onto the exit point.
					carInfo[ui].status = (int)CAR_DRIVE.rightend;
					break;
				}
				break;

			case (int)CAR_DRIVE.rightend:	// ==== straight
				carInfo[ui].car.transform.position = Vector3.MoveTowards(
					carInfo[ui].car.transform.position, carInfo[ui].targetPos, 1f*Time.deltaTime );
				if( Vector3.Distance( carInfo[ui].car.transform.position, carInfo[ui].targetPos ) < 0.001f ){
					// At the exit edge, the car is either handed to the neighbouring tile or
					// turned round.
					makeMovingMethodEnd();
				}
				break;
			
			case (int)CAR_DRIVE.next:	// ==== straight

				carInfo[ui].car.transform.position = Vector3.MoveTowards(
					carInfo[ui].car.transform.position, carInfo[ui].targetPos, 1f*Time.deltaTime );
				if( Vector3.Distance( carInfo[ui].car.transform.position, carInfo[ui].targetPos ) < 0.001f ){
					// With targetPos already reached, straight calls makeMovingMethod on the next
					// frame.
					carInfo[ui].status = (int)CAR_DRIVE.straight;
				}
				break;
			
			case (int)CAR_DRIVE.uturn:	// ==== curve

				carInfo[ui].curveDeg += carInfo[ui].curveDegAdd*Time.deltaTime;
				
				uV = carInfo[ui].curvePoint;
				uV.x += Mathf.Cos( carInfo[ui].curveDeg )*carInfo[ui].curveLength;
				uV.z += Mathf.Sin( carInfo[ui].curveDeg )*carInfo[ui].curveLength;
				
				carInfo[ui].car.transform.position = uV;
				// Turns 180/curveTimeMax degrees per second, about 180 over the whole U-turn.
				carInfo[ui].car.transform.Rotate( Vector3.up, 180f/carInfo[ui].curveTimeMax*Time.deltaTime );
				
				carInfo[ui].curveTime -= Time.deltaTime;
				if( carInfo[ui].curveTime <= 0f ){
					// After the U-turn the car is still on the same tile, now entering from the
					// side it meant to leave by. A new exit is drawn, and the rotation is snapped
					// to the entry heading to remove per-frame error.
					carInfo[ui].srcConnect = carInfo[ui].dstConnect;
					carInfo[ui].dstConnect = getRandomNum( carInfo[ui].srcConnect, roadInfo[carInfo[ui].nowRoadInfoPos].edge );
					carInfo[ui].targetPos = carInfo[ui].centerV + getRoadQue( carInfo[ui].srcConnect )*_RoadCenterPos;
					carInfo[ui].car.transform.rotation = getRoadQue( carInfo[ui].srcConnect );
					
					carInfo[ui].status = (int)CAR_DRIVE.straight;
					break;
				}
				break;
				
			}
		}
	}
	
	/// <summary>
	/// Reads carInfo[ui], so it is valid only while Update's loop is on that car. It either sends
	/// the car straight to the exit edge (rightend) or sets up an arc (right). Turns toward the
	/// car's lane side use radius 0.5 over 1 s; the others use radius 1.5 over 2 s.
	/// </summary>
	void makeMovingMethod()
	{
		switch( carInfo[ui].srcConnect ){
		case (int)direction.S:
			switch( carInfo[ui].dstConnect ){
			case (int)direction.N:
				carInfo[ui].targetPos = carInfo[ui].centerV + Quaternion.Euler( 0, 0, 0 )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.rightend;
				break;
			
			case (int)direction.W:
				carInfo[ui].srcQue = carInfo[ui].car.transform.rotation;
				carInfo[ui].dstQue = Quaternion.Euler( 0, 270, 0 );
				// S to W: the centre is centre + (-1, 0, -1). At angle 0 with radius 0.5 the car
				// starts at (-0.5, 0, -1), the stop point. After 1 s at π/2 per second it reaches
				// (-1, 0, -0.5), the westbound lane.
				carInfo[ui].curvePoint = carInfo[ui].centerV + Vector3.back*_RoadCenterLength + Vector3.left*_RoadCenterLength;
				carInfo[ui].curveDeg = 0f;
				carInfo[ui].curveDegAdd	= Mathf.PI / 2;
				carInfo[ui].curveLength = 0.5f;
				carInfo[ui].curveTime = 1f;
				carInfo[ui].curveTimeMax = 1f;
				
				carInfo[ui].targetPos = carInfo[ui].centerV + Quaternion.Euler( 0, 270, 0 )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.right;
				break;

			case (int)direction.E:
				carInfo[ui].srcQue = carInfo[ui].car.transform.rotation;
				carInfo[ui].dstQue = Quaternion.Euler( 0, 90, 0 );
				// S to E: centre (1, 0, -1), radius 1.5, angle π down to π/2 over 2 s, taking the
				// car from (-0.5, 0, -1) to (1, 0, 0.5), the eastbound lane.
				carInfo[ui].curvePoint = carInfo[ui].centerV + Vector3.back*_RoadCenterLength + Vector3.right*_RoadCenterLength;
				carInfo[ui].curveDeg = Mathf.PI;
				carInfo[ui].curveDegAdd = -Mathf.PI / 4;
				carInfo[ui].curveLength = 1.5f;
				carInfo[ui].curveTime = 2f;
				carInfo[ui].curveTimeMax = 2f;
				
				carInfo[ui].targetPos = carInfo[ui].centerV + Quaternion.Euler( 0, 90, 0 )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.right;
				break;
			}
			break;
		
		case (int)direction.W:
			switch( carInfo[ui].dstConnect ){
			case (int)direction.E:
				carInfo[ui].targetPos = carInfo[ui].centerV + Quaternion.Euler( 0, 90, 0 )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.rightend;
				break;
			
			case (int)direction.N:
				carInfo[ui].srcQue = carInfo[ui].car.transform.rotation;
				carInfo[ui].dstQue = Quaternion.Euler( 0, 0, 0 );
				carInfo[ui].curvePoint = carInfo[ui].centerV + Vector3.forward*_RoadCenterLength + Vector3.left*_RoadCenterLength;
				carInfo[ui].curveDeg = Mathf.PI * 1.5f;
				carInfo[ui].curveDegAdd = Mathf.PI / 2;
				carInfo[ui].curveLength = 0.5f;
				carInfo[ui].curveTime = 1f;
				carInfo[ui].curveTimeMax = 1f;
				
				carInfo[ui].targetPos = carInfo[ui].centerV + Quaternion.Euler( 0, 0, 0 )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.right;
				break;

			case (int)direction.S:
				carInfo[ui].srcQue = carInfo[ui].car.transform.rotation;
				carInfo[ui].dstQue = Quaternion.Euler( 0, 180, 0 );
				carInfo[ui].curvePoint = carInfo[ui].centerV + Vector3.back*_RoadCenterLength + Vector3.left*_RoadCenterLength;
				carInfo[ui].curveDeg = Mathf.PI / 2;
				carInfo[ui].curveDegAdd = -Mathf.PI / 4;
				carInfo[ui].curveLength = 1.5f;
				carInfo[ui].curveTime = 2f;
				carInfo[ui].curveTimeMax = 2f;
				
				carInfo[ui].targetPos = carInfo[ui].centerV + Quaternion.Euler( 0, 180, 0 )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.right;
				break;
			}
			break;

		case (int)direction.E:
			switch( carInfo[ui].dstConnect ){
			case (int)direction.W:
				carInfo[ui].targetPos = carInfo[ui].centerV + Quaternion.Euler( 0, 270, 0 )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.rightend;
				break;
			
			case (int)direction.S:
				carInfo[ui].srcQue = carInfo[ui].car.transform.rotation;
				carInfo[ui].dstQue = Quaternion.Euler( 0, 180, 0 );
				carInfo[ui].curvePoint = carInfo[ui].centerV + Vector3.back*_RoadCenterLength + Vector3.right*_RoadCenterLength;
				carInfo[ui].curveDeg = Mathf.PI / 2;
				carInfo[ui].curveDegAdd = Mathf.PI / 2;
				carInfo[ui].curveLength = 0.5f;
				carInfo[ui].curveTime = 1f;
				carInfo[ui].curveTimeMax = 1f;
				
				carInfo[ui].targetPos = carInfo[ui].centerV + Quaternion.Euler( 0, 180, 0 )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.right;
				break;

			case (int)direction.N:
				carInfo[ui].srcQue = carInfo[ui].car.transform.rotation;
				carInfo[ui].dstQue = Quaternion.Euler( 0, 0, 0 );
				carInfo[ui].curvePoint = carInfo[ui].centerV + Vector3.forward*_RoadCenterLength + Vector3.right*_RoadCenterLength;
				carInfo[ui].curveDeg = Mathf.PI * 1.5f;
				carInfo[ui].curveDegAdd = -Mathf.PI / 4;
				carInfo[ui].curveLength = 1.5f;
				carInfo[ui].curveTime = 2f;
				carInfo[ui].curveTimeMax = 2f;
				
				carInfo[ui].targetPos = carInfo[ui].centerV + Quaternion.Euler( 0, 0, 0 )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.right;
				break;
			}
			break;

		case (int)direction.N:
			switch( carInfo[ui].dstConnect ){
			case (int)direction.S:
				carInfo[ui].targetPos = carInfo[ui].centerV + Quaternion.Euler( 0, 180, 0 )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.rightend;
				break;
			
			case (int)direction.E:
				carInfo[ui].srcQue = carInfo[ui].car.transform.rotation;
				carInfo[ui].dstQue = Quaternion.Euler( 0, 90, 0 );
				carInfo[ui].curvePoint = carInfo[ui].centerV + Vector3.forward*_RoadCenterLength + Vector3.right*_RoadCenterLength;
				carInfo[ui].curveDeg = Mathf.PI;
				carInfo[ui].curveDegAdd = Mathf.PI / 2;
				carInfo[ui].curveLength = 0.5f;
				carInfo[ui].curveTime = 1f;
				carInfo[ui].curveTimeMax = 1f;
				
				carInfo[ui].targetPos = carInfo[ui].centerV + Quaternion.Euler( 0, 90, 0 )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.right;
				break;

			case (int)direction.W:
				carInfo[ui].srcQue = carInfo[ui].car.transform.rotation;
				carInfo[ui].dstQue = Quaternion.Euler( 0, 270, 0 );
				carInfo[ui].curvePoint = carInfo[ui].centerV + Vector3.forward*_RoadCenterLength + Vector3.left*_RoadCenterLength;
				carInfo[ui].curveDeg = 0f;
				carInfo[ui].curveDegAdd = -Mathf.PI / 4;
				carInfo[ui].curveLength = 1.5f;
				carInfo[ui].curveTime = 2f;
				carInfo[ui].curveTimeMax = 2f;
				
				carInfo[ui].targetPos = carInfo[ui].centerV + Quaternion.Euler( 0, 270, 0 )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.right;
				break;
			}
			break;
		}
	}
	
	int mi, mj, mpos;
	/// <summary>
	/// Also reads carInfo[ui]. It recovers column mi and row mj from nowRoadInfoPos and computes
	/// the neighbour's index through the exit side.
	/// </summary>
	void makeMovingMethodEnd()
	{
		mi = carInfo[ui].nowRoadInfoPos % henRoadInfo;
		mj = carInfo[ui].nowRoadInfoPos / henRoadInfo;
		
		switch( carInfo[ui].dstConnect ){
		case (int)direction.S:
			// Moving south is one row down, 7 less in index.
			mpos = (mj-1)*henRoadInfo + mi;
			// A U-turn follows when the neighbour does not open back, which includes off-grid
			// neighbours, or the index leaves the table. For E and W, the 0 from chkRoad's bounds
			// check is what stops a wrap into the adjacent row.
			if( roadInfo[carInfo[ui].nowRoadInfoPos].connectS == 0
			 || mpos < 0
			 || maxRoadInfo <= mpos ){
				// U-turn arc centred on the south edge, radius 0.5, angle 0 down to -π over 3 s.
				// It takes the car from (0.5, 0, -4.5) to (-0.5, 0, -4.5), the northbound lane.
				carInfo[ui].curvePoint = carInfo[ui].centerV + Vector3.back*_RoadEdgeLength;
				carInfo[ui].curveDeg = 0f;
				carInfo[ui].curveDegAdd = -Mathf.PI / 3;
				carInfo[ui].curveLength = 0.5f;
				carInfo[ui].curveTime = 3f;
				carInfo[ui].curveTimeMax = 3f;
				
				carInfo[ui].targetPos = carInfo[ui].centerV + getRoadQue( (int)direction.S )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.uturn;
			} else {
				// The car joins the neighbour, entering from the opposite side (north when leaving
				// south), and a fresh exit is drawn there.
				carInfo[ui].status = (int)CAR_DRIVE.next;
				carInfo[ui].nowRoadInfoPos = mpos;
				carInfo[ui].centerV = roadInfo[mpos].centerV;
				carInfo[ui].srcConnect = (int)direction.N;
				carInfo[ui].dstConnect = getRandomNum( (int)direction.N, roadInfo[mpos].edge );
				carInfo[ui].targetPos = roadInfo[mpos].centerV + getRoadQue( (int)direction.N )*_RoadCenterPos;
			}
			break;
			
		case (int)direction.W:
			mpos = 	mj*henRoadInfo + (mi-1);
			if( roadInfo[carInfo[ui].nowRoadInfoPos].connectW == 0
			 || mpos < 0
			 || maxRoadInfo <= mpos ){
				carInfo[ui].curvePoint = carInfo[ui].centerV + Vector3.left*_RoadEdgeLength;
				// West edge: the angle runs 3π/2 down to π/2, from (-4.5, 0, -0.5) to (-4.5, 0,
				// 0.5).
				carInfo[ui].curveDeg = Mathf.PI * 1.5f;
				carInfo[ui].curveDegAdd = -Mathf.PI / 3;
				carInfo[ui].curveLength = 0.5f;
				carInfo[ui].curveTime = 3f;
				carInfo[ui].curveTimeMax = 3f;
				
				carInfo[ui].targetPos = carInfo[ui].centerV + getRoadQue( (int)direction.W )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.uturn;
			} else {
				carInfo[ui].status = (int)CAR_DRIVE.next;
				carInfo[ui].nowRoadInfoPos = mpos;
				carInfo[ui].centerV = roadInfo[mpos].centerV;
				carInfo[ui].srcConnect = (int)direction.E;
				carInfo[ui].dstConnect = getRandomNum( (int)direction.E, roadInfo[mpos].edge );
				carInfo[ui].targetPos = roadInfo[mpos].centerV + getRoadQue( (int)direction.E )*_RoadCenterPos;
			}
			break;
		
		case (int)direction.E:
			mpos = 	mj*henRoadInfo + (mi+1);
			if( roadInfo[carInfo[ui].nowRoadInfoPos].connectE == 0
			 || mpos < 0
			 || maxRoadInfo <= mpos ){
				carInfo[ui].curvePoint = carInfo[ui].centerV + Vector3.right*_RoadEdgeLength;
				carInfo[ui].curveDeg = Mathf.PI / 2;
				carInfo[ui].curveDegAdd = -Mathf.PI / 3;
				carInfo[ui].curveLength = 0.5f;
				carInfo[ui].curveTime = 3f;
				carInfo[ui].curveTimeMax = 3f;
				
				carInfo[ui].targetPos = carInfo[ui].centerV + getRoadQue( (int)direction.E )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.uturn;
			} else {
				carInfo[ui].status = (int)CAR_DRIVE.next;
				carInfo[ui].nowRoadInfoPos = mpos;
				carInfo[ui].centerV = roadInfo[mpos].centerV;
				carInfo[ui].srcConnect = (int)direction.W;
				carInfo[ui].dstConnect = getRandomNum( (int)direction.W, roadInfo[mpos].edge );
				carInfo[ui].targetPos = roadInfo[mpos].centerV + getRoadQue( (int)direction.W )*_RoadCenterPos;
			}
			break;
		
		case (int)direction.N:
			mpos = 	(mj+1)*henRoadInfo + mi;
			if( roadInfo[carInfo[ui].nowRoadInfoPos].connectN == 0
			 || mpos < 0
			 || maxRoadInfo <= mpos ){
				carInfo[ui].curvePoint = carInfo[ui].centerV + Vector3.forward*_RoadEdgeLength;
				carInfo[ui].curveDeg = Mathf.PI;
				carInfo[ui].curveDegAdd = -Mathf.PI / 3;
				carInfo[ui].curveLength = 0.5f;
				carInfo[ui].curveTime = 3f;
				carInfo[ui].curveTimeMax = 3f;
				
				carInfo[ui].targetPos = carInfo[ui].centerV + getRoadQue( (int)direction.N )*_RoadTrgtPos;
				carInfo[ui].status = (int)CAR_DRIVE.uturn;
			} else {
				carInfo[ui].status = (int)CAR_DRIVE.next;
				carInfo[ui].nowRoadInfoPos = mpos;
				carInfo[ui].centerV = roadInfo[mpos].centerV;
				carInfo[ui].srcConnect = (int)direction.S;
				carInfo[ui].dstConnect = getRandomNum( (int)direction.S, roadInfo[mpos].edge );
				carInfo[ui].targetPos = roadInfo[mpos].centerV + getRoadQue( (int)direction.S )*_RoadCenterPos;
			}
			break;
		}
	}

	// -------- --------
	
	private class cCarInfo
	{
		public GameObject car;
		
		/// <summary>
		/// Holds a CAR_DRIVE value stored as int.
		/// </summary>
		public int status;
		/// <summary>
		/// Index into roadInfo of the tile the car is on.
		/// </summary>
		public int nowRoadInfoPos;
		
		/// <summary>
		/// Copy of that tile's centre, the origin for targets and arc centres.
		/// </summary>
		public Vector3 centerV;
		public int srcConnect;	// 方向
		/// <summary>
		/// Side the car will leave by; the side in srcConnect is its entry.
		/// </summary>
		public int dstConnect;
		/// <summary>
		/// Current goal for MoveTowards in the straight, rightend and next states.
		/// </summary>
		public Vector3 targetPos;
		/// <summary>
		/// Arc centre; the arc fields are used only in the right and uturn states.
		/// </summary>
		public Vector3 curvePoint;
		public float curveDeg;
		public float curveDegAdd;
		public float curveLength;
		/// <summary>
		/// Seconds left on the arc, counting down from curveTimeMax.
		/// </summary>
		public float curveTime;
		public float curveTimeMax;
		/// <summary>
		/// Rotations at the start and end of a turn, blended by Lerp.
		/// </summary>
		public Quaternion srcQue;
		public Quaternion dstQue;
	}
	
	// -------- --------
	
	private class cRoadInfo
	{
		public Vector3 centerV;
		public bool isAliveRoad;
		/// <summary>
		/// Entry and exit sides are drawn only from this list.
		/// </summary>
		public List<int> edge;
			// 接続位置。車の侵入可能な方向として使用する
			// 2,4,6,8の値が入ります
		public int connectN;
		/// <summary>
		/// Like connectN, each holds -1, 0 or 1 as set in Init.
		/// </summary>
		public int connectE;
		public int connectW;
		public int connectS;
	}
}
