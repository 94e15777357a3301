/*
 * Drives the player's car scene. Start reads saved settings, initialises the object and car
 * controllers, spawns a random car model and moves its collider onto this object. Update then runs
 * a three-phase state in isOpening: an orbiting intro shot (0), the camera settling onto its chase
 * position (1), and normal play (2 and above), where touch drag sets a steering value. FixedUpdate
 * turns that value and the climbing state into forces on the shared Rigidbody, and the collision
 * callbacks keep isClimbing up to date.
 */
using UnityEngine;
using UnityEngine.UI;

public class controller : MonoBehaviour {
	public const string _ClimbOkTagName = "ClimbOk";

	public Camera cam;
	public Canvas cnv;
	public mainSound csMainSound;
	public AudioSource asBgm;
	public AudioClip opEndBgm;
	public AdAndroid csAd;

	public RectTransform MyBannerFront;
	public RectTransform MyBannerBack;
	public RectTransform GUI_Lever;
	public Image GUI_Lever_Img;
	public Image GUI_Eye_Img;
	public Sprite[] sprite_lever;
	public RectTransform GUI_Handle;

	public GameObject openingRoll;

	public int TYPE;
	public string RDATA;
	public string ODATA;

	private AndroidInfo.ScreenInfo scrInfo;

	private bool isStop;
	private bool isLever;

	private int isHandleShowType;

	private carCtrler carCon;
	private objCtrler objCon;

	private Rigidbody rig;
	private bool isClimbing;

	private GameObject myCar;

	private bool isTouch;

	private int isOpening = 0;
	private float opTm = 0f;
	private Color iconCol;

	private int camPos;
	private Vector3 tarCamPos;
	private Quaternion tarCamQue;
	
	void Awake() {
		Application.targetFrameRate = 60;
	}

	void Start () {
		scrInfo = AndroidInfo.makeScreenInfo (cam, cnv, csMainSound);

		// BGM
		if (AndroidInfo.getBgm () == 0) {
			asBgm.Play ();
		}

		// Defaults to 1 when nothing is saved, so ButtonBack then returns to scene02 rather than
		// the title.
		TYPE = PlayerPrefs.GetInt( "TYPE", 1 );
		RDATA = PlayerPrefs.GetString( "RDATA", string.Empty );
		ODATA = PlayerPrefs.GetString( "ODATA", string.Empty );

		// ボール系初期化
		objCon = transform.GetComponent<objCtrler>();
		objCon.Init( this );

		// 車系初期化
		carCon = transform.GetComponent<carCtrler>();
		// carCon.Init receives objCon, so objCon is initialised first.
		carCon.Init( this, objCon );

		// 広告サイズ設定
		MyBannerBack.sizeDelta = new Vector2( 0f, scrInfo.AdSize2 );
		MyBannerFront.sizeDelta = new Vector2( 0f, scrInfo.AdSize3 );
		// Places the lever 5 units above the lower banner's height.
		GUI_Lever.anchoredPosition = new Vector2( GUI_Lever.anchoredPosition.x, scrInfo.AdSize2 + 5f );

		// 車作る
		myCar = Instantiate( carCon.carMains[UnityEngine.Random.Range( 0, carCon.carMains.Length )], Vector3.zero, Quaternion.identity ) as GameObject;
		myCar.transform.parent = transform;
		myCar.transform.localPosition = Vector3.zero;
		myCar.transform.localRotation = Quaternion.identity;

		// 当たり判定
		BoxCollider bc = myCar.GetComponent<BoxCollider>();
		// The car's collider is copied onto this object with its centre and size multiplied by 5,
		// and the original is destroyed. Collisions are then reported on this object, where the
		// OnCollision handlers and the Rigidbody live.
		BoxCollider bc2 = gameObject.AddComponent<BoxCollider>();
		bc2.material = bc.material;
		bc2.center = bc.center * 5f;
		bc2.size = bc.size * 5f;
		Destroy( bc );

		transform.position = new Vector3( 0f, 0f, 0f );

		// Rigidbodyつかむ
		rig = transform.GetComponent<Rigidbody>();

		camPos = 0;
		tarCamPos = cam.transform.localPosition;
		tarCamQue = cam.transform.localRotation;

		isClimbing = false;

		myCar.transform.localPosition = Vector3.zero;
		myCar.transform.localRotation = Quaternion.identity;

		isTouch = false;

		GUI_Handle.anchoredPosition = new Vector2( scrInfo.cnvW / 2f, scrInfo.AdSize2 + 200f );
		GUI_Handle.gameObject.SetActive( false );

		isStop = false;

		isLever = true;
		// The icons start fully transparent and hidden. They are shown once the intro ends and
		// faded in during play.
		iconCol = new Color( 1f, 1f, 1f, 0f );
		GUI_Eye_Img.color = iconCol;
		GUI_Lever_Img.color = iconCol;
		GUI_Eye_Img.gameObject.SetActive( false );
		GUI_Lever_Img.gameObject.SetActive( false );

		// During the intro the camera is parented to openingRoll, so rotating openingRoll in
		// Update orbits the camera around it.
		cam.transform.parent = openingRoll.transform;
		cam.transform.position = new Vector3( 0f, 35f, -60f );
		cam.transform.rotation = Quaternion.Euler( 40f, 0f, 0f );
		opTm = 0f;
		isOpening = 0;

		isHandleShowType = AndroidInfo.getHandleShowType();
	}

	// タッチ
	public void MDown( Vector3 v ){
		// A touch during the intro skips the orbit and goes to the settling phase. The check that
		// follows then ignores touches until play starts, including this first one.
		if (isOpening == 0) {
			cam.transform.parent = transform;
			isOpening = 1;
		}

		if (isOpening == 1) {
			return;
		}

		csMainSound.PlaySoundSE (17);

		// touchX keeps the viewport x (0 to 1) as the drag origin for steering, while mdV2 is
		// scaled to canvas units to place the handle graphic.
		mdV2 = cam.ScreenToViewportPoint(Input.mousePosition);
		touchX = mdV2.x;
		mdV2.x *= scrInfo.cnvW;
		mdV2.y *= scrInfo.cnvH;
		// Type 0 moves the handle to the finger, type 1 shows it enlarged at its fixed spot, and
		// type 2 keeps it hidden.
		switch ( isHandleShowType ) {
		case 0:
			GUI_Handle.anchoredPosition = mdV2;
			GUI_Handle.gameObject.SetActive( true );
			break;
		case 1:
			GUI_Handle.gameObject.transform.localScale = Vector3.one * 1.5f;
			GUI_Handle.gameObject.SetActive( true );
			break;
		case 2:
			break;
		}
		isTouch = true;
	}

	// タッチ
	public void MDrag( Vector3 v ){
	}

	// 指
	public void MOver( Vector3 v ){
		// Releasing the finger clears isTouch, so the next Update sets isHandle false and
		// FixedUpdate stops driving.
		GUI_Handle.gameObject.SetActive( false );
		isTouch = false;
	}

	// ボタン
	public void ChangeCamera(){
		csMainSound.PlaySoundSE (1);
		// Cycles 0 to 3 and wraps. For example, 3 becomes 4 and is reset to 0. Update eases the
		// camera toward the new target.
		camPos++;
		if( camPos > 3 ){
			camPos = 0;
		}

		if( camPos == 0 ){
			tarCamPos = new Vector3( 0f, 2f, -5f );
			tarCamQue = Quaternion.Euler( 12.5f, 0f, 0f );
		}else if ( camPos == 1 ) {
			tarCamPos = new Vector3( 0f, 1f, 0f );
			tarCamQue = Quaternion.Euler( -5f, 0f, 0f );
		}else if ( camPos == 2 ) {
			tarCamPos = new Vector3( 0f, 5f, -15f );
			tarCamQue = Quaternion.Euler( 0f, 0f, 0f );
		}else{
			tarCamPos = new Vector3( 0f, 30f, 0f );
			tarCamQue = Quaternion.Euler( 90f, 0f, 0f );
		}
	}

	public void LeverChange () {
		csMainSound.PlaySoundSE (2);
		isLever = !isLever;
		// Sprite 0 marks forward and sprite 1 marks reverse, matching how FixedUpdate reads
		// isLever.
		GUI_Lever_Img.sprite = sprite_lever[isLever ? 0 : 1];
	}

	// ボタン
	public void ButtonBack(){
		csMainSound.PlaySoundSE (0);

		// TYPE 0 returns to the title scene and any other value returns to scene02. Either way the
		// ad component handles the change when it exists, and otherwise a 0.5 second fade does.
		if (TYPE == 0) {
			if( csAd != null) {
				csAd.Backkey( "scene00Title" );
			} else {
				SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel( "scene00Title", 0.5f );
			}
		} else {
			if( csAd != null) {
				csAd.Backkey( "scene02" );
			} else {
				SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel( "scene02", 0.5f );
			}
		}
	}

	public void stopControll(){
		// Making the body kinematic freezes physics. isStop also makes Update return before
		// reading touch input.
		rig.isKinematic = true;
		isStop = true;
	}

	public void startControll(){
		rig.isKinematic = false;
		isStop = false;
	}

	void OnCollisionEnter( Collision col ){
		if( col.gameObject.tag == _ClimbOkTagName ){
			isClimbing = true;
		}else{
			if( col.gameObject.tag != "earth" ){
				// A near-stationary car (speed 0.1 or less) is pushed away from the other object's
				// centre, and a moving car gets an impulse of 5 against its own velocity. Each
				// case happens before objCon handles the hit.
				if( rig.velocity.magnitude <= 0.1f ){
					rig.AddForce( (transform.position - col.transform.position).normalized * 5f, ForceMode.Impulse );
				}else{
					rig.AddForce( rig.velocity.normalized * -5f, ForceMode.Impulse );
				}

				objCon.HitObj( col, col.gameObject );
			}
		}
	}

	void OnCollisionStay( Collision col ){
		if( col.gameObject.tag == _ClimbOkTagName ){
			isClimbing = true;
		}
	}
	void OnCollisionExit( Collision col ){
		if( col.gameObject.tag == _ClimbOkTagName ){
			isClimbing = false;
		}
	}

	void OnTriggerEnter( Collider col ){
	}
	
	public float _AddUpForce = 490f;
	private Vector2 mdV2;
	private float touchX;
	private float posY;
	private Vector3 uVec;
	private RaycastHit rayHit;
	private float uHandleX = 0f;
	private bool isHandle = false;
	private float fuRollDeg = 0f;

	void Update () {
		if (Application.platform == RuntimePlatform.Android) {
			if( Input.GetKeyDown( KeyCode.Home ) || Input.GetKeyDown(KeyCode.Escape) ){
				ButtonBack();
				return;
			}
		}

		switch (isOpening) {
		case 0:
			// Dividing by 13 makes opTm reach 1 after 13 seconds, which is one full 360 degree
			// orbit.
			opTm += Time.deltaTime / 13f;
			openingRoll.transform.rotation = Quaternion.Euler( 0f, opTm * 360f, 0f );
			// Goes from (0,35,-60) toward tarCamPos divided by 5 as opTm runs from 0 to 1.
			cam.transform.localPosition = Vector3.Lerp( Vector3.back * 60f + Vector3.up * 35f, tarCamPos / 5f, opTm );
			if( opTm >= 1f ){
				cam.transform.parent = transform;
				isOpening = 1;
			}
			break;
		case 1:
			cam.transform.localPosition = Vector3.MoveTowards( cam.transform.localPosition, tarCamPos, 200f * Time.deltaTime );
			// The camera first moves at 200 units per second and starts rotating only within 3
			// units of the target. Play begins once it is within 0.01 units and its yaw is within
			// 0.01 degrees.
			if( Vector3.Distance (cam.transform.localPosition, tarCamPos) <= 3f ){
				cam.transform.localRotation = Quaternion.RotateTowards( cam.transform.localRotation, tarCamQue, 360f * Time.deltaTime );
				if( Vector3.Distance (cam.transform.localPosition, tarCamPos) <= 0.01f &&
				   Mathf.Abs( Mathf.DeltaAngle( cam.transform.localRotation.eulerAngles.y, tarCamQue.eulerAngles.y ) ) <= 0.01f ){
					carCon.isUpdateOk = true;

					// BGM
					asBgm.clip = opEndBgm;
					if (AndroidInfo.getBgm () == 0) {
						asBgm.loop = true;
						asBgm.Play ();
					}

					GUI_Eye_Img.gameObject.SetActive( true );
					GUI_Lever_Img.gameObject.SetActive( true );
					isOpening = 2;
				}
			}
			break;
		default:
			if( iconCol.a < 0.9f ){
				// Alpha rises by 0.5 per second, so the icons go from 0 to 0.9 in about 1.8
				// seconds.
				iconCol.a = Mathf.MoveTowards( iconCol.a, 0.9f, Time.deltaTime / 2f );
				if( iconCol.a >= 0.9f ){
					iconCol.a = 0.9f;
				}
				GUI_Eye_Img.color = iconCol;
				GUI_Lever_Img.color = iconCol;
			}
			// In play the camera follows ChangeCamera targets more slowly than while settling: 30
			// units and 90 degrees per second.
			cam.transform.localPosition = Vector3.MoveTowards( cam.transform.localPosition, tarCamPos, 30f * Time.deltaTime );
			cam.transform.localRotation = Quaternion.RotateTowards( cam.transform.localRotation, tarCamQue, 90f * Time.deltaTime );

			if( isStop ){
				return;
			}

			if ( isTouch ) {
				isHandle = true;
				// This is the horizontal drag since touch-down in viewport widths. For example,
				// dragging a quarter of the screen right gives 0.25 and tilts the handle by -15
				// degrees.
				uHandleX = cam.ScreenToViewportPoint( Input.mousePosition ).x - touchX;
				GUI_Handle.transform.rotation = Quaternion.Euler( 0f, 0f, uHandleX * -60f );
			}else{
				isHandle = false;
			}
			break;
		}
	}

	void FixedUpdate () {
		if (rig.IsSleeping()) {
			rig.WakeUp();
		}

		// The roll target resets to 0 each step, so the car levels out whenever no climbable
		// surface is found.
		fuRollDeg = 0f;

		if (isClimbing) {
			rig.AddForce(transform.up * _AddUpForce * Time.deltaTime, ForceMode.Acceleration); // 坂登る・・・

			// 横傾き表現
			if (Physics.Raycast(transform.position, transform.forward, out rayHit, 0.5f)) {
				if (rayHit.collider.tag == _ClimbOkTagName) {
					fuRollDeg = -25f;
				}
			} else if (Physics.Raycast(transform.position, transform.forward * -1f, out rayHit, 0.5f)) {
				if (rayHit.collider.tag == _ClimbOkTagName) {
					fuRollDeg = 25f;
				}
			}
		}

		// 自分の表現
		myCar.transform.localRotation = Quaternion.Lerp( myCar.transform.localRotation, Quaternion.Euler( fuRollDeg, 0f, 0f ), Time.deltaTime );

		if ( isHandle ) {
			if( isLever ){
				rig.AddForce(transform.forward * 60f * Time.deltaTime, ForceMode.Acceleration);
				// Torque scales with drag distance, so a drag of 0.5 viewport widths gives the
				// full 150. In reverse the force and torque are both negated.
				rig.AddTorque(Vector3.up * 150f * (uHandleX / 0.5f) * Time.deltaTime, ForceMode.Acceleration);
			}else{
				rig.AddForce(transform.forward * -60f * Time.deltaTime, ForceMode.Acceleration);
				rig.AddTorque(Vector3.up * -150f * (uHandleX / 0.5f) * Time.deltaTime, ForceMode.Acceleration);
			}
		}
	}
}
