/*
 * Spawns one car on each road tile of a 7×7 grid and drives the cars along the road network with a
 * per-frame state machine. Init reads the road-type and rotation grids from objCtrler. From them
 * it works out each tile's openings and whether each neighbour links back. It then places each car
 * at a random opening, with a random other opening as its exit. Update moves every car toward its
 * current target. On arrival it calls makeMovingMethod to set up a straight run or a
 * quarter-circle turn, and makeMovingMethodEnd to hand the car to the next tile or start a U-turn
 * where the road stops. Init must run first, and Update stays idle until isUpdateOk is true.
 */
using UnityEngine;
using System.Collections.Generic;

public class carCtrler : MonoBehaviour
{

    public GameObject[] carMains;
    /// <summary>
    /// Prefabs to spawn; Init instantiates a randomly picked one for each car.
    /// </summary>
    public GameObject[] cars;
    /// <summary>
    /// Supplies roadData (road type per tile, -1 for empty) and roadDataDeg (quarter-turn rotation
    /// 0–3), both indexed [i, j] with i along x and j along z.
    /// </summary>
    private objCtrler objCon;

    /// <summary>
    /// Mutable state of one car; status holds a CAR_DRIVE value that selects the Update branch, and
    /// the curve fields are reused by whichever turn is active.
    /// </summary>
    private class cCarInfo
    {
        public GameObject car;
        public int status;
        /// <summary>
        /// Index into roadInfo of the tile the car is on, laid out as j * 7 + i.
        /// </summary>
        public int nowRoadInfoPos;
        /// <summary>
        /// Copy of that tile's centre, the origin for every target and curve point below.
        /// </summary>
        public Vector3 centerV;
        /// <summary>
        /// Side the car entered by; dstConnect is the side it will leave by, drawn from the tile's
        /// other openings.
        /// </summary>
        public int srcConnect;
        public int dstConnect;
        /// <summary>
        /// Point that MoveTowards heads for in the straight, rightend and next states.
        /// </summary>
        public Vector3 targetPos;
        /// <summary>
        /// Centre of the circle followed while turning: position is curvePoint + (cos curveDeg, 0,
        /// sin curveDeg) * curveLength, with curveDeg in radians and advanced by curveDegAdd per
        /// second.
        /// </summary>
        public Vector3 curvePoint;
        public float curveDeg;
        public float curveDegAdd;
        public float curveLength;
        /// <summary>
        /// curveTime counts down in seconds from curveTimeMax; the turn ends at zero, and the ratio
        /// of the two drives the rotation blend.
        /// </summary>
        public float curveTime;
        public float curveTimeMax;
        /// <summary>
        /// Heading at the start and end of a quarter turn, blended by curveTime / curveTimeMax.
        /// </summary>
        public Quaternion srcQue;
        public Quaternion dstQue;
    }

    /// <summary>
    /// Per-tile data derived once in Init from objCtrler's grids.
    /// </summary>
    private class cRoadInfo
    {
        public Vector3 centerV;
        /// <summary>
        /// True when the tile holds any road; only such tiles get a car.
        /// </summary>
        public bool isAliveRoad;
        /// <summary>
        /// Sides that have an opening, added in the order N, E, W, S; exits are drawn from this
        /// list.
        /// </summary>
        public List<int> edge;
        /// <summary>
        /// For each side: -1 means no opening, 0 an opening whose neighbour does not open back or
        /// lies off the grid, and 1 a link to the neighbour's matching side.
        /// </summary>
        public int connectN;
        public int connectE;
        public int connectW;
        public int connectS;
    }

    /// <summary>
    /// Tiles per grid side; an index converts with i = index % 7 and j = index / 7.
    /// </summary>
    private int henRoadInfo;
    private int maxRoadInfo;
    private List<cCarInfo> carInfo;
    private cRoadInfo[] roadInfo;
    /// <summary>
    /// Scratch buffer for getRandomNum; four slots suffice because a tile has at most four sides.
    /// </summary>
    private int[] randomNoGetter;

    //define
    private static float _RoadCenterLength = 1;
    private static float _RoadEdgeLength = _RoadCenterLength * 4.5f;
    private static Vector3 _RoadMoveLR = Vector3.left * 0.5f;
    /// <summary>
    /// Entry point on the tile edge, (-0.5, 0, -4.5) from the centre.
    /// </summary>
    private static Vector3 _RoadBasePos = _RoadMoveLR + Vector3.back * _RoadEdgeLength;
    /// <summary>
    /// Exit point on the far edge, (-0.5, 0, 4.5).
    /// </summary>
    private static Vector3 _RoadTrgtPos = _RoadMoveLR + Vector3.forward * _RoadEdgeLength;
    /// <summary>
    /// Stop point one unit short of the centre, (-0.5, 0, -1), where the car decides how to cross.
    /// </summary>
    private static Vector3 _RoadCenterPos = _RoadMoveLR + Vector3.back * _RoadCenterLength;

    /// <summary>
    /// objCon.roadData and roadDataDeg must be filled before this call, since both loops read them
    /// at once.
    /// </summary>
    public void Init(controller _con, objCtrler _objCon)
    {
        objCon = _objCon;
        isUpdateOk = false;

        this.henRoadInfo = 7;
        this.maxRoadInfo = this.henRoadInfo * this.henRoadInfo;
        this.randomNoGetter = new int[4];
        this.roadInfo = new cRoadInfo[this.maxRoadInfo];

        int _i, _j;
        float _pos;
        for (int _l = 0; _l < this.maxRoadInfo; ++_l)
        {
            // Tile index _l maps to column _i and row _j; for example _l = 16 gives _i = 2, _j =
            // 2.
            _i = _l % this.henRoadInfo;
            _j = _l / this.henRoadInfo;
            // _pos = -30 puts tile (3, 3) at the origin; tile (2, 2) lands at (-10, 0, -10).
            _pos = 10.0f * 3 * -1;
            this.roadInfo[_l] = new cRoadInfo();
            this.roadInfo[_l].centerV = new Vector3(_pos + _i * 10.0f, 0.0f, _pos + _j * 10.0f);
            // A side counts as linked only when this tile opens that way and the neighbour opens
            // back; an off-grid neighbour fails chkRoad, so border tiles get 0 on their outer
            // sides.
            this.roadInfo[_l].connectN = (this.chkRoad(_i, _j, (int)direction.N)) ? ((this.chkRoad(_i, _j + 1, (int)direction.S)) ? 1 : 0) : -1;
            this.roadInfo[_l].connectE = (this.chkRoad(_i, _j, (int)direction.E)) ? ((this.chkRoad(_i + 1, _j, (int)direction.W)) ? 1 : 0) : -1;
            this.roadInfo[_l].connectW = (this.chkRoad(_i, _j, (int)direction.W)) ? ((this.chkRoad(_i - 1, _j, (int)direction.E)) ? 1 : 0) : -1;
            this.roadInfo[_l].connectS = (this.chkRoad(_i, _j, (int)direction.S)) ? ((this.chkRoad(_i, _j - 1, (int)direction.N)) ? 1 : 0) : -1;
            this.roadInfo[_l].edge = new List<int>();
            if (this.roadInfo[_l].connectN != -1) { this.roadInfo[_l].edge.Add((int)direction.N); }
            if (this.roadInfo[_l].connectE != -1) { this.roadInfo[_l].edge.Add((int)direction.E); }
            if (this.roadInfo[_l].connectW != -1) { this.roadInfo[_l].edge.Add((int)direction.W); }
            if (this.roadInfo[_l].connectS != -1) { this.roadInfo[_l].edge.Add((int)direction.S); }
            this.roadInfo[_l].isAliveRoad = (this.objCon.roadData[_i, _j] != -1) ? true : false;
        }

        this.carInfo = new List<cCarInfo>();
        cCarInfo _ci;
        int _index;
        Vector3 _pv;
        Quaternion _q;
        for (int _l = 0; _l < this.roadInfo.Length; ++_l)
        {
            if (this.roadInfo[_l].isAliveRoad == false) { continue; }
            // Random.Range with ints excludes the upper bound, so any index of edge can be drawn
            // as the entry side.
            _index = this.roadInfo[_l].edge[Random.Range(0, this.roadInfo[_l].edge.Count)];
            _q = this.getRoadQue(_index);
            // Example: entering from W gives a 90° yaw, turning _RoadBasePos (-0.5, 0, -4.5) into
            // (-4.5, 0, 0.5), so the car starts on the west edge facing +x.
            _pv = this.roadInfo[_l].centerV + _q * _RoadBasePos;
            _ci = new cCarInfo();
            _ci.status = (int)(CAR_DRIVE.straight);
            _ci.nowRoadInfoPos = _l;
            _ci.centerV = this.roadInfo[_l].centerV;
            _ci.srcConnect = _index;
            _ci.dstConnect = this.getRandomNum(_index, this.roadInfo[_l].edge);
            // First stop is one unit before the centre, on the same lane the car entered on.
            _ci.targetPos = this.roadInfo[_l].centerV + _q * _RoadCenterPos;
            _ci.curvePoint = Vector3.zero;
            // The prefab is placed already facing into the tile, using the same yaw as its
            // position.
            _ci.car = (GameObject)Instantiate(this.cars[Random.Range(0, this.cars.Length)], _pv, _q);
            this.carInfo.Add(_ci);
        }
    }

    /// <summary>
    /// Yaw of a car that enters a tile from side news, facing away from it: N gives 180°, W 90°
    /// (facing +x), E 270° (facing -x), and S or any other value identity (facing +z).
    /// </summary>
    private Quaternion getRoadQue(int news)
    {
        switch (news)
        {
            case (int)direction.W: return Quaternion.Euler(0, 90, 0);
            case (int)direction.E: return Quaternion.Euler(0, 270, 0);
            case (int)direction.N: return Quaternion.Euler(0, 180, 0);
        }
        return Quaternion.identity;
    }

    /// <summary>
    /// Reports whether tile (i, j) opens on the given side, from its road type and its rotation in
    /// roadDataDeg. Off-grid cells, empty cells and unlisted types or rotations return false.
    /// Example: a curve at rotation 1 opens S and E, so asking for W returns false.
    /// </summary>
    private bool chkRoad(int i, int j, int direction)
    {
        if (i < 0 || i >= 7 || j < 0 || j >= 7) { return false; }
        if (this.objCon.roadData[i, j] == -1) { return false; }

        switch (this.objCon.roadData[i, j])
        {
            case (int)ROAD.straight:
                switch (this.objCon.roadDataDeg[i, j])
                {
                    // The parameter named direction hides the enum type, so the enum is reached
                    // through global::.
                    case 0: return (direction == (int)global::direction.E || direction == (int)global::direction.W) ? true : false;
                    case 1: return (direction == (int)global::direction.S || direction == (int)global::direction.N) ? true : false;
                    case 2: return (direction == (int)global::direction.E || direction == (int)global::direction.W) ? true : false;
                    case 3: return (direction == (int)global::direction.S || direction == (int)global::direction.N) ? true : false;
                }
                break;

            case (int)ROAD.curve:
                switch (this.objCon.roadDataDeg[i, j])
                {
                    case 0: return (direction == (int)global::direction.E || direction == (int)global::direction.N) ? true : false;
                    case 1: return (direction == (int)global::direction.S || direction == (int)global::direction.E) ? true : false;
                    case 2: return (direction == (int)global::direction.S || direction == (int)global::direction.W) ? true : false;
                    case 3: return (direction == (int)global::direction.W || direction == (int)global::direction.N) ? true : false;
                }
                break;

            // A T junction opens three sides; the rotation picks the closed one (0 W, 1 N, 2 E, 3
            // S).
            case (int)ROAD.T:
                switch (this.objCon.roadDataDeg[i, j])
                {
                    case 0: return (direction != (int)global::direction.W) ? true : false;
                    case 1: return (direction != (int)global::direction.N) ? true : false;
                    case 2: return (direction != (int)global::direction.E) ? true : false;
                    case 3: return (direction != (int)global::direction.S) ? true : false;
                }
                break;

            case (int)ROAD.cross:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Loop counters for getRandomNum, kept as fields.
    /// </summary>
    private int gi, gj;

    /// <summary>
    /// Returns a random element of l other than num by copying the others into randomNoGetter and
    /// drawing one of the first gj slots. Example: l = {N, E, S} and num = S copy N and E, so gj =
    /// 2 and each comes back with equal chance.
    /// </summary>
    private int getRandomNum(int num, List<int> l)
    {
        gi = 0;
        gj = 0;
        for (; gi < l.Count; ++gi)
        {
            if (l[gi] == num) { continue; }
            this.randomNoGetter[gj++] = l[gi];
        }
        return this.randomNoGetter[Random.Range(0, gj)];
    }

    /// <summary>
    /// Shared loop index of Update; makeMovingMethod and makeMovingMethodEnd act on carInfo[ui], so
    /// they only work when called from inside that loop.
    /// </summary>
    private int ui;
    private Vector3 uV;
    private RaycastHit uRayHit;

    /// <summary>
    /// Moves each car one frame by its status: straight heads to the stop point, right follows an
    /// arc, rightend drives to the exit edge, next crosses into the new tile, and uturn follows a
    /// half circle. Straight-line moves run at 1 unit per second.
    /// </summary>
    private void Update()
    {
        //実行フラグがfalseのときはreturn
        if (this.isUpdateOk == false) { return; }

        for (ui = 0; ui < this.carInfo.Count; ++ui)
        {
            // A car with a collider tagged hitobj_car within 2 units ahead skips its whole step
            // this frame and waits in place; a turn in progress pauses too, because curveTime is
            // not reduced.
            if (Physics.Raycast(
                this.carInfo[ui].car.transform.position,
                this.carInfo[ui].car.transform.forward,
                out this.uRayHit,
                2f)
            )
            {
                if (this.uRayHit.collider.tag == "hitobj_car") { continue; }
            }

            switch (this.carInfo[ui].status)
            {
                //移動量
                case (int)CAR_DRIVE.straight:
                    // MoveTowards never overshoots, so the 0.001 check below is met once the car
                    // sits on targetPos.
                    this.carInfo[ui].car.transform.position = Vector3.MoveTowards(
                        this.carInfo[ui].car.transform.position,
                        this.carInfo[ui].targetPos,
                        1.0f * Time.deltaTime
                    );

                    if (Vector3.Distance(this.carInfo[ui].car.transform.position, this.carInfo[ui].targetPos) < 0.001f)
                    {
                        this.makeMovingMethod();
                    }
                    break;

                //右左折
                case (int)CAR_DRIVE.right:
                    // Position is recomputed from the circle each frame rather than accumulated,
                    // so uneven frame times do not drift the path radius.
                    this.carInfo[ui].curveDeg += this.carInfo[ui].curveDegAdd * Time.deltaTime;
                    this.uV = this.carInfo[ui].curvePoint;
                    this.uV.x += Mathf.Cos(this.carInfo[ui].curveDeg) * this.carInfo[ui].curveLength;
                    this.uV.z += Mathf.Sin(this.carInfo[ui].curveDeg) * this.carInfo[ui].curveLength;
                    this.carInfo[ui].car.transform.position = uV;

                    // The weight runs from 1 down to 0 as curveTime drops, so the rotation starts
                    // at srcQue and ends at dstQue.
                    this.carInfo[ui].car.transform.rotation = Quaternion.Lerp(
                        this.carInfo[ui].dstQue,
                        this.carInfo[ui].srcQue,
                        this.carInfo[ui].curveTime / this.carInfo[ui].curveTimeMax
                    );

                    this.carInfo[ui].curveTime -= Time.deltaTime;
                    // The last frame may carry curveDeg a little past its end angle; rightend then
                    // pulls the car onto targetPos.
                    if (this.carInfo[ui].curveTime <= 0.0f)
                    {
                        this.carInfo[ui].status = (int)(CAR_DRIVE.rightend);
                    }
                    break;

                //右左折後
                case (int)CAR_DRIVE.rightend:
                    // Drives from the end of a turn, or from the stop point when going straight
                    // on, to the exit point on the tile edge.
                    this.carInfo[ui].car.transform.position = Vector3.MoveTowards(
                        this.carInfo[ui].car.transform.position,
                        this.carInfo[ui].targetPos,
                        1.0f * Time.deltaTime
                    );
                    if (Vector3.Distance(this.carInfo[ui].car.transform.position, this.carInfo[ui].targetPos) < 0.001f)
                    {
                        this.makeMovingMethodEnd();
                    }
                    break;

                //次の道
                case (int)CAR_DRIVE.next:
                    // Once the car is on the new stop point, straight takes over and calls
                    // makeMovingMethod on the next frame, because the distance is already zero.
                    this.carInfo[ui].car.transform.position = Vector3.MoveTowards(
                        this.carInfo[ui].car.transform.position,
                        this.carInfo[ui].targetPos,
                        1.0f * Time.deltaTime
                    );
                    if (Vector3.Distance(this.carInfo[ui].car.transform.position, this.carInfo[ui].targetPos) < 0.001f)
                    {
                        this.carInfo[ui].status = (int)(CAR_DRIVE.straight);
                    }
                    break;

                //Uターン
                case (int)CAR_DRIVE.uturn:
                    // -60° per second for 3 s sweeps -180°, a half circle of radius 0.5 whose
                    // diameter of 1 moves the car from one lane to the other.
                    this.carInfo[ui].curveDeg += this.carInfo[ui].curveDegAdd * Time.deltaTime;
                    this.uV = this.carInfo[ui].curvePoint;
                    this.uV.x += Mathf.Cos(this.carInfo[ui].curveDeg) * this.carInfo[ui].curveLength;
                    this.uV.z += Mathf.Sin(this.carInfo[ui].curveDeg) * this.carInfo[ui].curveLength;
                    this.carInfo[ui].car.transform.position = uV;
                    // Yaw turns 180 / curveTimeMax degrees per second, about 180° in total; the
                    // exact heading is set when the turn ends.
                    this.carInfo[ui].car.transform.Rotate(Vector3.up, 180.0f / this.carInfo[ui].curveTimeMax * Time.deltaTime);
                    this.carInfo[ui].curveTime -= Time.deltaTime;
                    if (this.carInfo[ui].curveTime <= 0.0f)
                    {
                        // After turning back, the car re-enters its tile from the side it tried to
                        // leave by and draws a new exit from the other sides.
                        this.carInfo[ui].srcConnect = this.carInfo[ui].dstConnect;
                        this.carInfo[ui].dstConnect = this.getRandomNum(this.carInfo[ui].srcConnect, this.roadInfo[this.carInfo[ui].nowRoadInfoPos].edge);
                        this.carInfo[ui].targetPos = this.carInfo[ui].centerV + this.getRoadQue(this.carInfo[ui].srcConnect) * _RoadCenterPos;
                        // Snapping to the entry yaw removes any excess from the per-frame Rotate
                        // calls.
                        this.carInfo[ui].car.transform.rotation = this.getRoadQue(this.carInfo[ui].srcConnect);
                        this.carInfo[ui].status = (int)(CAR_DRIVE.straight);
                    }
                    break;
            }
        }
    }

    //曲がり角ごとの処理
    private void makeMovingMethod()
    {
        // Sets up the crossing from srcConnect and dstConnect. Straight-on only retargets the far
        // edge and goes to rightend; each turn places a circle that starts exactly at the stop
        // point and ends on the exit lane. Tight turns use radius 0.5 at 90°/s for 1 s, and wide
        // ones radius 1.5 at 45°/s for 2 s, a quarter circle either way. A pair not listed leaves
        // status at straight, so this runs again next frame.
        switch (this.carInfo[ui].srcConnect)
        {
            case (int)direction.S: //南からの道
                switch (this.carInfo[ui].dstConnect)
                {
                    case (int)direction.N: //北へ直進
                        this.carInfo[ui].targetPos = this.carInfo[ui].centerV + Quaternion.Euler(0, 0, 0) * _RoadTrgtPos;
                        this.carInfo[ui].status = (int)(CAR_DRIVE.rightend);
                        break;

                    case (int)direction.W: //西へ右折
                        this.carInfo[ui].srcQue = this.carInfo[ui].car.transform.rotation;
                        this.carInfo[ui].dstQue = Quaternion.Euler(0, 270, 0);
                        // Worked case: curvePoint = centre + (-1, 0, -1); at 0 rad the car is at
                        // centre + (-0.5, 0, -1), the stop point, and at 90° it is at (-1, 0,
                        // -0.5), in line with the west exit.
                        this.carInfo[ui].curvePoint = this.carInfo[ui].centerV + Vector3.back * _RoadCenterLength + Vector3.left * _RoadCenterLength;
                        this.carInfo[ui].curveDeg = 0.0f;
                        this.carInfo[ui].curveDegAdd = 90.0f * Mathf.Deg2Rad;
                        this.carInfo[ui].curveLength = 0.5f;
                        this.carInfo[ui].curveTime = 1.0f;
                        this.carInfo[ui].curveTimeMax = 1.0f;
                        // Euler(0, 270, 0) turns _RoadTrgtPos into (-4.5, 0, -0.5), the west edge
                        // on the lane heading -x.
                        this.carInfo[ui].targetPos = this.carInfo[ui].centerV + Quaternion.Euler(0, 270, 0) * _RoadTrgtPos;
                        this.carInfo[ui].status = (int)(CAR_DRIVE.right);
                        break;

                    case (int)direction.E: //東へ左折
                        this.carInfo[ui].srcQue = this.carInfo[ui].car.transform.rotation;
                        this.carInfo[ui].dstQue = Quaternion.Euler(0, 90, 0);
                        // Worked case: curvePoint = centre + (1, 0, -1); 180° at radius 1.5 gives
                        // the stop point (-0.5, 0, -1), and 90° gives (1, 0, 0.5), in line with
                        // the east exit (4.5, 0, 0.5).
                        this.carInfo[ui].curvePoint = this.carInfo[ui].centerV + Vector3.back * _RoadCenterLength + Vector3.right * _RoadCenterLength;
                        this.carInfo[ui].curveDeg = 180.0f * Mathf.Deg2Rad;
                        this.carInfo[ui].curveDegAdd = -45.0f * Mathf.Deg2Rad;
                        this.carInfo[ui].curveLength = _RoadCenterLength * 1.5f;
                        this.carInfo[ui].curveTime = 2.0f;
                        this.carInfo[ui].curveTimeMax = 2.0f;
                        this.carInfo[ui].targetPos = this.carInfo[ui].centerV + Quaternion.Euler(0, 90, 0) * _RoadTrgtPos;
                        this.carInfo[ui].status = (int)(CAR_DRIVE.right);
                        break;
                }
                break;

            case (int)direction.W: //西からの道
                switch (this.carInfo[ui].dstConnect)
                {
                    case (int)direction.E: //東へ直進
                        this.carInfo[ui].targetPos = this.carInfo[ui].centerV + Quaternion.Euler(0, 90, 0) * _RoadTrgtPos;
                        this.carInfo[ui].status = (int)(CAR_DRIVE.rightend);
                        break;

                    case (int)direction.N: //北へ右折
                        this.carInfo[ui].srcQue = this.carInfo[ui].car.transform.rotation;
                        this.carInfo[ui].dstQue = Quaternion.Euler(0, 0, 0);
                        // A car from W stops at centre + (-1, 0, 0.5), which is 270° around (-1,
                        // 0, 1); 360° ends at (-0.5, 0, 1), below the north exit.
                        this.carInfo[ui].curvePoint = this.carInfo[ui].centerV + Vector3.forward * _RoadCenterLength + Vector3.left * _RoadCenterLength;
                        this.carInfo[ui].curveDeg = 270.0f * Mathf.Deg2Rad;
                        this.carInfo[ui].curveDegAdd = 90.0f * Mathf.Deg2Rad;
                        this.carInfo[ui].curveLength = 0.5f;
                        this.carInfo[ui].curveTime = 1.0f;
                        this.carInfo[ui].curveTimeMax = 1.0f;
                        this.carInfo[ui].targetPos = this.carInfo[ui].centerV + Quaternion.Euler(0, 0, 0) * _RoadTrgtPos;
                        this.carInfo[ui].status = (int)(CAR_DRIVE.right);
                        break;

                    case (int)direction.S: //南へ左折
                        this.carInfo[ui].srcQue = this.carInfo[ui].car.transform.rotation;
                        this.carInfo[ui].dstQue = Quaternion.Euler(0, 180, 0);
                        // At 90°, (-1, 0, -1) + (0, 0, 1.5) gives the stop point (-1, 0, 0.5);
                        // sweeping down to 0° ends at (0.5, 0, -1), above the south exit (0.5, 0,
                        // -4.5).
                        this.carInfo[ui].curvePoint = this.carInfo[ui].centerV + Vector3.back * _RoadCenterLength + Vector3.left * _RoadCenterLength;
                        this.carInfo[ui].curveDeg = 90.0f * Mathf.Deg2Rad;
                        this.carInfo[ui].curveDegAdd = -45.0f * Mathf.Deg2Rad;
                        this.carInfo[ui].curveLength = _RoadCenterLength * 1.5f;
                        this.carInfo[ui].curveTime = 2.0f;
                        this.carInfo[ui].curveTimeMax = 2.0f;
                        this.carInfo[ui].targetPos = this.carInfo[ui].centerV + Quaternion.Euler(0, 180, 0) * _RoadTrgtPos;
                        this.carInfo[ui].status = (int)(CAR_DRIVE.right);
                        break;
                }
                break;

            case (int)direction.E: //東からの道
                switch (this.carInfo[ui].dstConnect)
                {
                    case (int)direction.W: //西へ直進
                        this.carInfo[ui].targetPos = this.carInfo[ui].centerV + Quaternion.Euler(0, 270, 0) * _RoadTrgtPos;
                        this.carInfo[ui].status = (int)(CAR_DRIVE.rightend);
                        break;

                    case (int)direction.S: //南へ右折
                        this.carInfo[ui].srcQue = this.carInfo[ui].car.transform.rotation;
                        this.carInfo[ui].dstQue = Quaternion.Euler(0, 180, 0);
                        // A car from E stops at centre + (1, 0, -0.5); 90° to 180° around (1, 0,
                        // -1) ends at (0.5, 0, -1).
                        this.carInfo[ui].curvePoint = this.carInfo[ui].centerV + Vector3.back * _RoadCenterLength + Vector3.right * _RoadCenterLength;
                        this.carInfo[ui].curveDeg = 90.0f * Mathf.Deg2Rad;
                        this.carInfo[ui].curveDegAdd = 90.0f * Mathf.Deg2Rad;
                        this.carInfo[ui].curveLength = 0.5f;
                        this.carInfo[ui].curveTime = 1.0f;
                        this.carInfo[ui].curveTimeMax = 1.0f;
                        this.carInfo[ui].targetPos = this.carInfo[ui].centerV + Quaternion.Euler(0, 180, 0) * _RoadTrgtPos;
                        this.carInfo[ui].status = (int)(CAR_DRIVE.right);
                        break;

                    case (int)direction.N: //北へ左折
                        this.carInfo[ui].srcQue = this.carInfo[ui].car.transform.rotation;
                        this.carInfo[ui].dstQue = Quaternion.Euler(0, 0, 0);
                        // 270° around (1, 0, 1) at radius 1.5 is the stop point (1, 0, -0.5); 180°
                        // ends at (-0.5, 0, 1), on the north lane.
                        this.carInfo[ui].curvePoint = this.carInfo[ui].centerV + Vector3.forward * _RoadCenterLength + Vector3.right * _RoadCenterLength;
                        this.carInfo[ui].curveDeg = 270.0f * Mathf.Deg2Rad;
                        this.carInfo[ui].curveDegAdd = -45.0f * Mathf.Deg2Rad;
                        this.carInfo[ui].curveLength = _RoadCenterLength * 1.5f;
                        this.carInfo[ui].curveTime = 2.0f;
                        this.carInfo[ui].curveTimeMax = 2.0f;
                        this.carInfo[ui].targetPos = this.carInfo[ui].centerV + Quaternion.Euler(0, 0, 0) * _RoadTrgtPos;
                        this.carInfo[ui].status = (int)(CAR_DRIVE.right);
                        break;
                }
                break;

            case (int)direction.N: //北からの道
                switch (this.carInfo[ui].dstConnect)
                {
                    case (int)direction.S: //南へ直進
                        this.carInfo[ui].targetPos = this.carInfo[ui].centerV + Quaternion.Euler(0, 180, 0) * _RoadTrgtPos;
                        this.carInfo[ui].status = (int)(CAR_DRIVE.rightend);
                        break;

                    case (int)direction.E: //東へ右折
                        this.carInfo[ui].srcQue = this.carInfo[ui].car.transform.rotation;
                        this.carInfo[ui].dstQue = Quaternion.Euler(0, 90, 0);
                        // A car from N stops at centre + (0.5, 0, 1); 180° to 270° around (1, 0,
                        // 1) ends at (1, 0, 0.5).
                        this.carInfo[ui].curvePoint = this.carInfo[ui].centerV + Vector3.forward * _RoadCenterLength + Vector3.right * _RoadCenterLength;
                        this.carInfo[ui].curveDeg = 180.0f * Mathf.Deg2Rad;
                        this.carInfo[ui].curveDegAdd = 90.0f * Mathf.Deg2Rad;
                        this.carInfo[ui].curveLength = 0.5f;
                        this.carInfo[ui].curveTime = 1.0f;
                        this.carInfo[ui].curveTimeMax = 1.0f;
                        this.carInfo[ui].targetPos = this.carInfo[ui].centerV + Quaternion.Euler(0, 90, 0) * _RoadTrgtPos;
                        this.carInfo[ui].status = (int)(CAR_DRIVE.right);
                        break;

                    case (int)direction.W: //西へ左折
                        this.carInfo[ui].srcQue = this.carInfo[ui].car.transform.rotation;
                        this.carInfo[ui].dstQue = Quaternion.Euler(0, 270, 0);
                        // 0° around (-1, 0, 1) at radius 1.5 is the stop point (0.5, 0, 1); -90°
                        // ends at (-1, 0, -0.5), on the west lane.
                        this.carInfo[ui].curvePoint = this.carInfo[ui].centerV + Vector3.forward * _RoadCenterLength + Vector3.left * _RoadCenterLength;
                        this.carInfo[ui].curveDeg = 0.0f;
                        this.carInfo[ui].curveDegAdd = -45.0f * Mathf.Deg2Rad;
                        this.carInfo[ui].curveLength = _RoadCenterLength * 1.5f;
                        this.carInfo[ui].curveTime = 2.0f;
                        this.carInfo[ui].curveTimeMax = 2.0f;
                        this.carInfo[ui].targetPos = this.carInfo[ui].centerV + Quaternion.Euler(0, 270, 0) * _RoadTrgtPos;
                        this.carInfo[ui].status = (int)(CAR_DRIVE.right);
                        break;
                }
                break;
        }
    }


    /// <summary>
    /// Grid column, row and neighbour index used by makeMovingMethodEnd.
    /// </summary>
    private int mi, mj, mpos;
    //曲がり終わったあとの処理（次の日の角まで進んでから曲がる）
    private void makeMovingMethodEnd()
    {
        // Runs when the car reaches the exit edge and decides whether the neighbour on that side
        // continues the road.
        this.mi = this.carInfo[ui].nowRoadInfoPos % this.henRoadInfo;
        this.mj = this.carInfo[ui].nowRoadInfoPos / this.henRoadInfo;

        switch (this.carInfo[ui].dstConnect)
        {
            case (int)direction.S: //南に進む
                // Example: tile 16 (i 2, j 2) heading S gives mpos 9, the tile at (2, 1).
                this.mpos = (this.mj - 1) * this.henRoadInfo + this.mi;
                // dstConnect comes from the tile's own edge list, so connectS is 0 or 1 here, and
                // 0 means the road stops at this edge.
                if (this.roadInfo[this.carInfo[ui].nowRoadInfoPos].connectS == 0 || mpos < 0 || mpos >= this.maxRoadInfo)
                {
                    // The car stands at centre + (0.5, 0, -4.5), angle 0 on a radius-0.5 circle
                    // around the edge midpoint; ending at -180° puts it at (-0.5, 0, -4.5), the
                    // entry point for side S.
                    this.carInfo[ui].curvePoint = this.carInfo[ui].centerV + Vector3.back * _RoadEdgeLength;
                    this.carInfo[ui].curveDeg = 0.0f;
                    this.carInfo[ui].curveDegAdd = -60.0f * Mathf.Deg2Rad;
                    this.carInfo[ui].curveLength = 0.5f;
                    this.carInfo[ui].curveTime = 3.0f;
                    this.carInfo[ui].curveTimeMax = 3.0f;
                    this.carInfo[ui].targetPos = this.carInfo[ui].centerV + this.getRoadQue((int)(direction.S)) * _RoadTrgtPos;
                    this.carInfo[ui].status = (int)CAR_DRIVE.uturn;
                }
                else
                {
                    // Hand-over: the car now belongs to the tile below and, relative to it,
                    // entered from N.
                    this.carInfo[ui].status = (int)(CAR_DRIVE.next);
                    this.carInfo[ui].nowRoadInfoPos = mpos;
                    this.carInfo[ui].centerV = this.roadInfo[mpos].centerV;
                    this.carInfo[ui].srcConnect = (int)direction.N;
                    this.carInfo[ui].dstConnect = this.getRandomNum((int)direction.N, this.roadInfo[mpos].edge);
                    // Example: from the old tile's (0.5, 0, -4.5) the new target, new centre +
                    // (0.5, 0, 1), lies 4.5 units further south, reached in the next state.
                    this.carInfo[ui].targetPos = this.roadInfo[mpos].centerV + this.getRoadQue((int)(direction.N)) * _RoadCenterPos;
                }
                break;

            case (int)direction.W: //西に進む
                // At i = 0 this would land on the previous row, but connectW is then 0 because
                // chkRoad rejects i = -1, so the U-turn branch is taken.
                this.mpos = this.mj * this.henRoadInfo + (this.mi - 1);
                if (this.roadInfo[this.carInfo[ui].nowRoadInfoPos].connectW == 0 || mpos < 0 || mpos >= this.maxRoadInfo)
                {
                    // 270° around the west edge midpoint is (-4.5, 0, -0.5), where a car leaving
                    // west stands, and 90° ends at (-4.5, 0, 0.5).
                    this.carInfo[ui].curvePoint = this.carInfo[ui].centerV + Vector3.left * _RoadEdgeLength;
                    this.carInfo[ui].curveDeg = 270.0f * Mathf.Deg2Rad;
                    this.carInfo[ui].curveDegAdd = -60.0f * Mathf.Deg2Rad;
                    this.carInfo[ui].curveLength = 0.5f;
                    this.carInfo[ui].curveTime = 3.0f;
                    this.carInfo[ui].curveTimeMax = 3.0f;
                    this.carInfo[ui].targetPos = this.carInfo[ui].centerV + this.getRoadQue((int)(direction.W)) * _RoadTrgtPos;
                    this.carInfo[ui].status = (int)CAR_DRIVE.uturn;
                }
                else
                {
                    this.carInfo[ui].status = (int)(CAR_DRIVE.next);
                    this.carInfo[ui].nowRoadInfoPos = mpos;
                    this.carInfo[ui].centerV = this.roadInfo[mpos].centerV;
                    this.carInfo[ui].srcConnect = (int)direction.E;
                    this.carInfo[ui].dstConnect = this.getRandomNum((int)direction.E, this.roadInfo[mpos].edge);
                    this.carInfo[ui].targetPos = this.roadInfo[mpos].centerV + this.getRoadQue((int)(direction.E)) * _RoadCenterPos;
                }
                break;

            case (int)direction.E: //東に進む
                // At i = 6, mi + 1 would wrap to the next row; connectE is 0 there because chkRoad
                // rejects i = 7.
                this.mpos = this.mj * this.henRoadInfo + (this.mi + 1);
                if (this.roadInfo[this.carInfo[ui].nowRoadInfoPos].connectE == 0 || mpos < 0 || mpos >= this.maxRoadInfo)
                {
                    // 90° to -90° around (4.5, 0, 0) moves the car from (4.5, 0, 0.5) to (4.5, 0,
                    // -0.5).
                    this.carInfo[ui].curvePoint = this.carInfo[ui].centerV + Vector3.right * _RoadEdgeLength;
                    this.carInfo[ui].curveDeg = 90.0f * Mathf.Deg2Rad;
                    this.carInfo[ui].curveDegAdd = -60.0f * Mathf.Deg2Rad;
                    this.carInfo[ui].curveLength = 0.5f;
                    this.carInfo[ui].curveTime = 3.0f;
                    this.carInfo[ui].curveTimeMax = 3.0f;
                    this.carInfo[ui].targetPos = this.carInfo[ui].centerV + this.getRoadQue((int)(direction.E)) * _RoadTrgtPos;
                    this.carInfo[ui].status = (int)CAR_DRIVE.uturn;
                }
                else
                {
                    this.carInfo[ui].status = (int)(CAR_DRIVE.next);
                    this.carInfo[ui].nowRoadInfoPos = mpos;
                    this.carInfo[ui].centerV = this.roadInfo[mpos].centerV;
                    this.carInfo[ui].srcConnect = (int)direction.W;
                    this.carInfo[ui].dstConnect = this.getRandomNum((int)direction.W, this.roadInfo[mpos].edge);
                    this.carInfo[ui].targetPos = this.roadInfo[mpos].centerV + this.getRoadQue((int)(direction.W)) * _RoadCenterPos;
                }
                break;

            case (int)direction.N: //北に進む
                // The north neighbour is one row up, index + 7.
                this.mpos = (this.mj + 1) * this.henRoadInfo + this.mi;
                if (this.roadInfo[this.carInfo[ui].nowRoadInfoPos].connectN == 0 || mpos < 0 || mpos >= this.maxRoadInfo)
                {
                    // 180° to 0° around (0, 0, 4.5) moves the car from (-0.5, 0, 4.5) to (0.5, 0,
                    // 4.5).
                    this.carInfo[ui].curvePoint = this.carInfo[ui].centerV + Vector3.forward * _RoadEdgeLength;
                    this.carInfo[ui].curveDeg = 180.0f * Mathf.Deg2Rad;
                    this.carInfo[ui].curveDegAdd = -60.0f * Mathf.Deg2Rad;
                    this.carInfo[ui].curveLength = 0.5f;
                    this.carInfo[ui].curveTime = 3.0f;
                    this.carInfo[ui].curveTimeMax = 3.0f;
                    this.carInfo[ui].targetPos = this.carInfo[ui].centerV + this.getRoadQue((int)(direction.N)) * _RoadTrgtPos;
                    this.carInfo[ui].status = (int)CAR_DRIVE.uturn;
                }
                else
                {
                    this.carInfo[ui].status = (int)(CAR_DRIVE.next);
                    this.carInfo[ui].nowRoadInfoPos = mpos;
                    this.carInfo[ui].centerV = this.roadInfo[mpos].centerV;
                    this.carInfo[ui].srcConnect = (int)direction.S;
                    this.carInfo[ui].dstConnect = this.getRandomNum((int)direction.S, this.roadInfo[mpos].edge);
                    this.carInfo[ui].targetPos = this.roadInfo[mpos].centerV + this.getRoadQue((int)(direction.S)) * _RoadCenterPos;
                }
                break;
        }
    }

    /// <summary>
    /// Gate for Update; Init sets it false, and it must be set true elsewhere before any car moves.
    /// </summary>
    public bool isUpdateOk;
}
