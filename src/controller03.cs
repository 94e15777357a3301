/*
 * Runs a driving scene in which the player's car knocks into objects. Start reads saved
 * preferences, spawns a random car model under this object and moves its box collider, scaled by
 * 5, onto the root Rigidbody. It also parks the camera on an orbiting opening rig. Update steps
 * through the opening (isOpening 0 spin, 1 glide, 2 play) and an end state (KaitaiStatus 0, 1, 2).
 * MDown and MOver set the touch state, Update turns the drag into uHandleX and isHandle, and
 * FixedUpdate turns those into force and yaw torque. Collisions go to objCon.HitObj, and
 * setZanText reaching zero starts the end countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class controller03 : MonoBehaviour
{
	//継続時間
	const float _zanTxtRoll = AndroidInfo.PI2 * 8; //8周期

	//GameObjectのTag
	public const string _ClimbOkTagName = "ClimbOk";

	//大元
	public Camera cam;
	public Canvas cnv;
	public mainSound csMainSound;
	public AudioSource asBgm;
	public AudioClip opEndBgm;
	public AdAndroid csAd;

	//GUI
	public RectTransform MyBannerFront;
	public RectTransform MyBannerBack;
	public RectTransform GUI_Lever;
	public Image GUI_Lever_Img;
	public Image GUI_Eye_Img;
	public Sprite[] sprite_lever;
	public RectTransform GUI_Handle;
	public GameObject openingRoll;
	public Image GUI_titleImage;

	public RectTransform GUI_endTitleImage;
	public RectTransform GUI_endTitleBtn;

	public Text GUI_txt; //残りN個

	//From StartUp
	public int TYPE;
	public string RDATA;
	public string ODATA;

	//コンポーネント
	private AndroidInfo.ScreenInfo scrInfo;
	private bool isStop;
	private bool isLever;
	private int isHandleShowType; //0,no 1,expansion 2,non always
	private carCtrler03 carCon;
	private objCtrler03 objCon;
	private Rigidbody rig;

	//自機パターン
	private bool isClimbing;
	/// <summary>
	/// Acceleration along local up applied each physics step while isClimbing, scaled by
	/// Time.deltaTime in FixedUpdate.
	/// </summary>
	public float _AddUpForce = 490f;
	private GameObject myCar;

	//タッチ
	private bool isTouch;

	//演出
	private int isOpening; //0,半回転 1,移動 2,開始
	private float opTm;
	private Color iconCol;

	//カメラ
	private int camPos;
	private Vector3 tarCamPos;
	private Quaternion tarCamQue;

	/// <summary>
	/// Shake state set by OnCollisionEnter and consumed by the play branch of Update.
	/// </summary>
	private bool camHit;
	private float camHitDeg;
	private Vector3 tarCamPosHit;

	//テキスト
	private bool isTitleImg;
	private bool isZanTextMove;
	private float zanTextDeg;
	private string zanText;

	private int KaitaiStatus; //解体ステータス
	/// <summary>
	/// Seconds Update counts down after the count reaches zero, before the end screen shows.
	/// </summary>
	private float kaitaiEndWait;

	//その他
	private Vector2 mdV2;
	/// <summary>
	/// Viewport x at touch-down; steering is the horizontal viewport distance from this point.
	/// </summary>
	private float touchX;
	private float posY;

	private void Awake()
	{
		Application.targetFrameRate = 60;
	}

	void Start()
	{
		//ルートオブジェクト
		this.scrInfo = AndroidInfo.makeScreenInfo(this.cam, this.cnv, this.csMainSound);

		// Background music starts only when AndroidInfo.getBgm returns 0.
		if(AndroidInfo.getBgm() == 0)
			this.asBgm.Play();

		// TYPE defaults to 1 when unset, which sends ButtonBack to "scene02".
		this.TYPE = PlayerPrefs.GetInt("TYPE", 1);
		this.RDATA = PlayerPrefs.GetString("RDATA", string.Empty);
		this.ODATA = PlayerPrefs.GetString ("ODATA", string.Empty);

		this.zanText = ((this.scrInfo.isJp) ? ("かいたい のこり ") : ("Remaining the building : "));
		this.isZanTextMove = false;

		this.kaitaiEndWait = 7f;
		this.KaitaiStatus = 0;

		//カー
		this.objCon = base.GetComponent<objCtrler03>();
		// objCon is initialised first because carCon.Init receives it.
		this.objCon.Init(this);
		this.carCon = base.GetComponent<carCtrler03>();
		this.carCon.Init(this, this.objCon);

		//GUI
		this.MyBannerBack.sizeDelta = new Vector2(0f, this.scrInfo.AdSize2);
		this.MyBannerFront.sizeDelta = new Vector2(0f, this.scrInfo.AdSize3);
		GUI_Lever.anchoredPosition = new Vector2(GUI_Lever.anchoredPosition.x , this.scrInfo.AdSize2 + 5f);

		//自機情報作成
		//pattern
		GameObject defPat = this.carCon.carMains[Random.Range(0, this.carCon.carMains.Length)];
		//instate
		this.myCar = Instantiate<GameObject>(defPat, Vector3.zero, Quaternion.identity);
		this.myCar.transform.parent = base.transform;
		this.myCar.transform.localPosition = Vector3.zero;
		this.myCar.transform.localRotation = Quaternion.identity;
		//component
		BoxCollider defPatCol = this.myCar.GetComponent<BoxCollider>();
		BoxCollider defBaseCol = base.gameObject.AddComponent<BoxCollider>();
		defBaseCol.material = defPatCol.material;
		defBaseCol.center = defPatCol.center * 5f;
		defBaseCol.size = defPatCol.size * 5f;
		Destroy(defPatCol);
		//set
		base.transform.position = new Vector3(0f, 0f, 0f);
		this.rig = base.GetComponent<Rigidbody>();

		//カメラ情報作成
		this.camPos = 0;
		// Keeps the camera's scene-set local pose as the target; the opening first lerps toward
		// tarCamPos / 5 and then glides to tarCamPos itself.
		this.tarCamPos = this.cam.transform.localPosition;
		this.tarCamQue = this.cam.transform.localRotation;

		this.isClimbing = false;
		this.myCar.transform.localPosition = Vector3.zero;
		this.myCar.transform.localRotation = Quaternion.identity;

		//タッチ情報作成
		this.isTouch = false;
		this.GUI_Handle.anchoredPosition = new Vector2(this.scrInfo.cnvW / 2f, this.scrInfo.AdSize2 + 200f);
		this.GUI_Handle.gameObject.SetActive(false);

		this.isStop = false;

		//レバー情報作成
		this.isLever = true;
		// Icons start fully transparent; the play branch of Update fades them up to 0.9.
		this.iconCol = new Color(1f, 1f, 1f, 0f);
		this.GUI_Eye_Img.color = this.iconCol;
		this.GUI_Lever_Img.color = this.iconCol;
		this.GUI_Eye_Img.gameObject.SetActive(false);
		this.GUI_Lever_Img.gameObject.SetActive(false);
		//演出
		this.cam.transform.parent = this.openingRoll.transform;
		this.cam.transform.position = new Vector3(0f, 35f, -60f);
		this.cam.transform.rotation = Quaternion.Euler(40f, 0f, 0f);
		this.opTm = 0f;
		this.isOpening = 0;

		this.isHandleShowType = AndroidInfo.getHandleShowType();

		this.GUI_titleImage.gameObject.SetActive(false);
		this.GUI_endTitleImage.gameObject.SetActive(false);
		this.GUI_endTitleBtn.gameObject.SetActive(false);
	}

	/// <summary>
	/// A tap during phase 0 skips the spin by reparenting the camera and entering phase 1. That
	/// same tap, and any tap in phase 1 or after the end, sets no steering.
	/// </summary>
	public void MDown(Vector3 v)
	{
		if(this.isOpening == 0)
		{
			this.cam.transform.parent = base.transform;
			this.isOpening = 1;
		}
		if(this.isOpening == 1)
			return;
		if(this.KaitaiStatus == 2)
			return;

		// Reads Input.mousePosition rather than v, and scales the viewport coordinates (0 to 1) to
		// canvas units; for example, 0.25 on a 1080-wide canvas gives 270.
		this.mdV2 = this.cam.ScreenToViewportPoint(Input.mousePosition);
		this.touchX = this.mdV2.x;
		this.mdV2.x *= this.scrInfo.cnvW;
		this.mdV2.y *= this.scrInfo.cnvH;
		// Type 0 moves the handle under the finger, type 1 enlarges it in place, and other values
		// leave it hidden.
		switch (this.isHandleShowType)
		{
		case 0:
			this.GUI_Handle.anchoredPosition = this.mdV2;
			this.GUI_Handle.gameObject.SetActive(true);
			break;
		case 1:
			this.GUI_Handle.gameObject.transform.localScale = Vector3.one * 1.5f;
			this.GUI_Handle.gameObject.SetActive(true);
			break;
		}
		this.isTouch = true;
	}
	public void MDrag(Vector3 v)
	{
	}
	/// <summary>
	/// Clearing isTouch makes Update clear isHandle, so FixedUpdate stops driving.
	/// </summary>
	public void MOver(Vector3 v)
	{
		this.GUI_Handle.gameObject.SetActive(false);
		this.isTouch = false;
	}

	/// <summary>
	/// Cycles camPos 0, 1, 2, 3, then back to 0; Update eases the camera to the new target instead
	/// of jumping.
	/// </summary>
	public void ChangeCamera()
	{
		this.csMainSound.PlaySoundSE(1);
		this.camPos ++;
		if(this.camPos > 3)
			this.camPos = 0;
		switch (this.camPos)
		{
		case 0:
			this.tarCamPos = new Vector3 (0f, 2f, -5f);
			this.tarCamQue = Quaternion.Euler (12.5f, 0f, 0f);
			break;
		case 1:
			this.tarCamPos = new Vector3 (0f, 1f, 0f);
			this.tarCamQue = Quaternion.Euler (-5f, 0f, 0f);
			break;
		case 2:
			this.tarCamPos = new Vector3 (0f, 5f, -15f);
			this.tarCamQue = Quaternion.Euler (0f, 0f, 0f);
			break;
		case 3:
			this.tarCamPos = new Vector3 (0f, 30f, 0f);
			this.tarCamQue = Quaternion.Euler (90f, 0f, 0f);
			break;
		}
	}
	/// <summary>
	/// Gives the pull-back offset the hit shake swings toward for each camera mode; the default
	/// case covers camPos 0.
	/// </summary>
	public Vector3 getCameraHitPos()
	{
		switch (this.camPos)
		{
		case 1:
			return new Vector3 (0f, 2f, -15f);
		case 2:
			return new Vector3 (0f, 6f, -30f);
		case 3:
			return new Vector3 (0f, 45f, 0f);
		default:
			return new Vector3 (0f, 3f, -20f);
		}
	}

	public void LeverChange()
	{
		this.csMainSound.PlaySoundSE(2);
		this.isLever = !this.isLever;
		// Sprite 0 shows the forward lever and sprite 1 the reverse lever.
		this.GUI_Lever_Img.sprite = this.sprite_lever[((!this.isLever) ? 1 : 0)];
	}

    public void ButtonBack()
	{
		this.csMainSound.PlaySoundSE(0);
		//ResultDataの表示だからタイトルボタンorハンマーボタン
		if(this.TYPE == 0)
		{
			if(this.csAd != null)
				this.csAd.Backkey("scene00Title");
			else
				FadeManager.Instance.LoadLevel("scene00Title", 0.5f);
		}
		else
		{
			if(this.csAd != null)
				this.csAd.Backkey("scene02");
			else
				FadeManager.Instance.LoadLevel("scene02", 0.5f);
		}
	}

	public void stopControll()
	{
		// A kinematic body ignores added forces, and isStop also makes Update return before it
		// reads the touch for steering.
		this.rig.isKinematic = true;
		this.isStop = true;
	}
	public void startControll()
	{
		this.rig.isKinematic = false;
		this.isStop = false;
	}

	// CheckPoint and GameFlow:Car PartInput
	void OnCollisionEnter(Collision col)
	{
		// Contacts with "earth"-tagged objects skip both the push-back and the hit check.
		if(col.gameObject.tag == "earth") return;

		//重なった場合に離れるよう力を加える
		if(this.rig.velocity.magnitude <= 0.1f)
			this.rig.AddForce((base.transform.position - col.transform.position).normalized * 3f, ForceMode.Impulse);
		else
			this.rig.AddForce(this.rig.velocity.normalized * -3f, ForceMode.Impulse);

		//もし爆破対象物をぶつけた場合は
		if(this.objCon.HitObj(col, col.gameObject))
		{
			// When objCon accepts the hit, the shake restarts from angle 0 toward the current
			// mode's hit offset.
			this.csMainSound.PlaySoundSE(18);

			//カメラを左右にシェイクする
			this.camHit = true;
			this.camHitDeg = 0f;
			this.tarCamPosHit = this.getCameraHitPos();
		}
	}
	void OnTriggerEnter(Collider col)
	{
	}

	void Update()
	{
        if(Application.platform == RuntimePlatform.Android)
        {
            // On Android, Home or Escape leaves the scene and skips the rest of the frame.
            if(Input.GetKeyDown(KeyCode.Home) || Input.GetKeyDown(KeyCode.Escape))
            {
				this.ButtonBack();
				return;
            }
        }

		//テキストgrow移動
		if(this.isZanTextMove)
		{
			this.zanTextDeg += 33.510323f * Time.deltaTime;
			// Tilt is 20 degrees times sin(phase) times the fraction of phase left, so halfway
			// through it stays within 10 degrees; the text is snapped upright at the end.
			this.GUI_txt.transform.localRotation = Quaternion.Euler(0f, 0f, 20f * Mathf.Sin(this.zanTextDeg) * ((_zanTxtRoll - this.zanTextDeg) / _zanTxtRoll));
			if(this.zanTextDeg >= _zanTxtRoll)
			{
				this.GUI_txt.transform.localRotation = Quaternion.identity;
				this.isZanTextMove = false;
			}
		}

		// Status 1 counts down kaitaiEndWait and then swaps the controls for the end title. Status
		// 2 returns early, so the camera and steering no longer update.
		switch (this.KaitaiStatus)
		{
		case 0:
			break;
		case 1: //終了
			this.kaitaiEndWait -= Time.deltaTime;
			if(this.kaitaiEndWait <= 0f)
			{
				//手を離す
				this.MOver(Vector3.zero);
				//目隠しのOnOff
				this.GUI_Lever.gameObject.SetActive(false);
				this.GUI_Eye_Img.gameObject.SetActive(false);
				this.GUI_txt.gameObject.SetActive(false);
				//終了表示あとはボタンタップで終了
				this.GUI_endTitleImage.gameObject.SetActive(true);
				this.GUI_endTitleBtn.gameObject.SetActive(true);
				this.KaitaiStatus = 2; //解体終了
			}
			break;
		case 2: //終わっている
			return; //何もさせない
		}

		switch (this.isOpening)
		{
		case 0: //半回転
			// opTm reaches 1 after 13 seconds. By then the rig has turned a full 360 degrees and
			// the camera has moved from local (0, 35, -60) to tarCamPos / 5.
			this.opTm += Time.deltaTime / 13f;
			this.openingRoll.transform.rotation = Quaternion.Euler(0f, this.opTm * 360f, 0f);
			this.cam.transform.localPosition = Vector3.Lerp(Vector3.back * 60f + Vector3.up * 35f, this.tarCamPos / 5f, this.opTm);
			if(this.opTm >= 1f)
			{
				this.cam.transform.parent = base.transform;
				this.isOpening = 1;
			}
			break;
		case 1: //移動
			// The camera moves at 200 units per second and starts rotating only within 3 units.
			// Play begins once its position is within 0.01 and its yaw within 0.01 degrees of the
			// target.
			this.cam.transform.localPosition = Vector3.MoveTowards(this.cam.transform.localPosition, this.tarCamPos, 200f * Time.deltaTime);
			if(Vector3.Distance(this.cam.transform.localPosition, this.tarCamPos) <= 3f)
			{
				this.cam.transform.localRotation = Quaternion.RotateTowards(this.cam.transform.localRotation, this.tarCamQue, 360f * Time.deltaTime);
				if(Vector3.Distance(this.cam.transform.localPosition, this.tarCamPos) <= 0.01f)
				{
					if(Mathf.Abs(Mathf.DeltaAngle(this.cam.transform.localRotation.eulerAngles.y, this.tarCamQue.eulerAngles.y)) <= 0.01f)
					{
						// Lets the car controller update and switches the music to a looping
						// opEndBgm.
						this.carCon.isUpdateOk = true;
						this.asBgm.clip = this.opEndBgm;
						if(AndroidInfo.getBgm() == 0)
						{
							this.asBgm.loop = true;
							this.asBgm.Play();
						}
						//表示する
						this.GUI_Eye_Img.gameObject.SetActive(true);
						this.GUI_Lever_Img.gameObject.SetActive(true);
						//終了
						this.isOpening = 2;
						this.GUI_titleImage.gameObject.SetActive(true);
					}
				}
			}
			break;
		default:
			//眼img見えたり~
			if(this.iconCol.a < 0.9f)
			{
				// Alpha rises by 0.5 per second, so fading from 0 to 0.9 takes 1.8 seconds.
				this.iconCol.a = Mathf.MoveTowards(this.iconCol.a, 0.9f, (Time.deltaTime / 2f));
				if(this.iconCol.a >= 0.9f)
					this.iconCol.a = 0.9f;
				this.GUI_Eye_Img.color = this.iconCol;
				this.GUI_Lever_Img.color = this.iconCol;
			}
			if(this.camHit)
			{
				// The phase advances 120 degrees per second, and its sine goes 0, 1, 0 over 180
				// degrees. The camera therefore swings to the hit offset and back in 1.5 seconds,
				// with a random sideways jitter of up to 0.1.
				this.camHitDeg += (120f * Mathf.Deg2Rad) * Time.deltaTime;
				this.cam.transform.localPosition = Vector3.Lerp(this.tarCamPos, this.tarCamPosHit, Mathf.Sin(this.camHitDeg)) + Vector3.right * Random.Range(-0.1f, 0.1f);
				if(this.camHitDeg >= 180f * Mathf.Deg2Rad)
					this.camHit = false;
			}
			else
				this.cam.transform.localPosition = Vector3.MoveTowards(this.cam.transform.localPosition, this.tarCamPos, 30f * Time.deltaTime);
			this.cam.transform.localRotation = Quaternion.RotateTowards(this.cam.transform.localRotation, this.tarCamQue, 90f * Time.deltaTime);
			if(this.isStop)
				return;
			if(this.isTouch)
			{
				this.isHandle = true;
				// For example, dragging from viewport x 0.5 to 0.75 gives uHandleX 0.25 and turns
				// the handle by -15 degrees.
				this.uHandleX = (this.cam.ScreenToViewportPoint(Input.mousePosition).x - this.touchX);
				this.GUI_Handle.transform.rotation = Quaternion.Euler(0f, 0f, this.uHandleX * -60f);
			}
			else
				this.isHandle = false;
			// The first steering input starts the title fade, once.
			if(!this.isTitleImg && this.isHandle)
			{
				this.isTitleImg = true;
				this.StartCoroutine("clearTitleImg");
			}
			break;
		}
	}

	/// <summary>
	/// Lowers the title alpha from 0.9 to 0.1 in steps of 0.1 every 0.2 seconds, then hides the
	/// image about 1.8 seconds after starting.
	/// </summary>
	IEnumerator clearTitleImg()
	{
		this.GUI_titleImage.color = new Color(1f, 1f, 1f, 0.9f);
		yield return new WaitForSeconds(0.2f);
		this.GUI_titleImage.color = new Color(1f, 1f, 1f, 0.8f);
		yield return new WaitForSeconds(0.2f);
		this.GUI_titleImage.color = new Color(1f, 1f, 1f, 0.7f);
		yield return new WaitForSeconds(0.2f);
		this.GUI_titleImage.color = new Color(1f, 1f, 1f, 0.6f);
		yield return new WaitForSeconds(0.2f);
		this.GUI_titleImage.color = new Color(1f, 1f, 1f, 0.5f);
		yield return new WaitForSeconds(0.2f);
		this.GUI_titleImage.color = new Color(1f, 1f, 1f, 0.4f);
		yield return new WaitForSeconds(0.2f);
		this.GUI_titleImage.color = new Color(1f, 1f, 1f, 0.3f);
		yield return new WaitForSeconds(0.2f);
		this.GUI_titleImage.color = new Color(1f, 1f, 1f, 0.2f);
		yield return new WaitForSeconds(0.2f);
		this.GUI_titleImage.color = new Color(1f, 1f, 1f, 0.1f);
		yield return new WaitForSeconds(0.2f);
		this.GUI_titleImage.gameObject.SetActive(false);

		yield break;
	}

	public void setZanText(int count, bool isMove)
	{
		// Restarts the wobble from phase 0 when isMove is true; a count of zero or less starts the
		// end countdown.
		this.GUI_txt.text = this.zanText + count.ToString();
		this.zanTextDeg = 0f;
		this.isZanTextMove = isMove;
		if(count <= 0)
			this.KaitaiStatus = 1;
	}

	// 物理挙動 MonoBehaviour:FixedUpdate
	void FixedUpdate()
	{
		// Keeps the body awake so the small per-step forces below keep acting.
		if(this.rig.IsSleeping())
			this.rig.WakeUp();

		// The pitch target resets to 0 each step, so the model levels out unless a tagged surface
		// is found.
		this.fuRollDeg = 0f;
		if(this.isClimbing)
		{
			//全体にUp力付与
			this.rig.AddForce(base.transform.up * this._AddUpForce * Time.deltaTime, ForceMode.Acceleration);
			//初期値は進行方向めがけて坂登り
			if(Physics.Raycast(base.transform.position, base.transform.forward, out rayHit, 0.5f))
			{
				if(rayHit.collider.tag == _ClimbOkTagName)
					fuRollDeg = -25f;
			}
			else if(Physics.Raycast(base.transform.position, base.transform.forward * -1f, out rayHit, 0.5f))
			{
				if(rayHit.collider.tag == _ClimbOkTagName)
					fuRollDeg = 25f;
			}
		}
		// Lerping by Time.deltaTime eases the model toward the target pitch.
		this.myCar.transform.localRotation = Quaternion.Lerp(this.myCar.transform.localRotation, Quaternion.Euler(fuRollDeg, 0f, 0f), Time.deltaTime);

		// With the lever forward, the car is pushed forward with yaw torque of 150 times uHandleX
		// / 0.5 (0.25 gives 75). In reverse, both the force and the torque flip sign.
		if(this.isHandle)
		{
			if(this.isLever)
			{
				this.rig.AddForce(base.transform.forward * 60f * Time.deltaTime, ForceMode.Acceleration);
				this.rig.AddTorque(Vector3.up * 150f * (this.uHandleX / 0.5f) * Time.deltaTime, ForceMode.Acceleration);
			}
			else
			{
				this.rig.AddForce(base.transform.forward * -60f * Time.deltaTime, ForceMode.Acceleration);
				this.rig.AddTorque(Vector3.up * -150f * (this.uHandleX / 0.5f) * Time.deltaTime, ForceMode.Acceleration);
			}
		}
	}

	//キャッシュ
	private Vector3 uVec;
	private RaycastHit rayHit;
	private float uHandleX;
	private bool isHandle;
	private float fuRollDeg;
}
