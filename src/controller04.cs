/*
 * Runs the player car in this scene. It plays a scripted opening, then turns touch input into
 * steering and thrust, catches the csHiyokos entries near the car, and ends the round when none
 * remain. Start wires objCtrler04 and carCtrler04, spawns a random car model under this object and
 * moves its box collider here. Update runs the isOpening state machine: 0 to 6 for the timed
 * opening, 98 for a skip, 99 for cleanup, and 100 or above for play. catchStatus gates the end
 * screen. MDown and MOver set isTouch and touchX, Update derives uHandleX and isHandle from them,
 * and FixedUpdate applies force and torque from those values.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class controller04 : MonoBehaviour
{
	/// <summary>
	/// Upward acceleration used in FixedUpdate while isClimbing is set. It is multiplied by the
	/// fixed step time, so the value is per second.
	/// </summary>
	public	float			_AddUpForce = 490f;
	/// <summary>
	/// Angle at which the remaining-count text wobble ends; zanTextDeg runs from 0 up to this
	/// value.
	/// </summary>
	private const float		_zanTxtRoll = AndroidInfo.PI2 * 8;

	//	Climb 判定用タグ名
	public const string _ClimbOkTagName = "ClimbOk";

	public	Camera			cam;
	public	Canvas			cnv;
	public	mainSound		csMainSound;
	public	AudioSource		asBgm;
	public	AudioClip		opEndBgm;

	public	AdAndroid		csAd;
	public	RectTransform	MyBannerFront;
	public  RectTransform	MyBannerBack;
	public	RectTransform	GUI_Lever;
	public  Image			GUI_Lever_Img;
	public  Image			GUI_Eye_Img;
	public	Sprite[]		sprite_lever;
	public	RectTransform	GUI_Handle;
	public	GameObject		openingRoll;
	public	Image			GUI_titleImage;
	public	RectTransform	GUI_endTitleImage;
	public	RectTransform	GUI_endTitleBtn;
	public	Text			GUI_txt;

	public	openKago		csKago;
	public	GameObject		opCamPos;
	public	GameObject		hikinigeCar;
	public	GameObject		opHikiHitPos1;
	public	GameObject		opHikiHitPos2;
	public	GameObject		opHikiHitPos3;
	public	hiyoko[]		csHiyokos;
	public	ParticleSystem	parHiyokoGet;

	/// <summary>
	/// Read from PlayerPrefs in Start (default 1). ButtonBack leaves to scene00Title when it is 0
	/// and to scene02 otherwise.
	/// </summary>
	public	int				TYPE;
	public	string			RDATA, ODATA;

	private AndroidInfo.ScreenInfo	scrInfo;
	/// <summary>
	/// isStop is set by stopControll and blocks steering and catching in the play branch of Update.
	/// isTitleImg makes the title fade coroutine start only once.
	/// </summary>
	private bool			isStop, isLever, isTitleImg;
	private int				isHandleShowType;
	private carCtrler04		carCon;
	private objCtrler04		objCon;
	private Rigidbody		rig;
	private bool			isClimbing, isTouch, isZanTextMove;
	/// <summary>
	/// isOpening is the opening state, camPos is the camera preset 0 to 3, and catchStatus is 0
	/// while playing, 1 while the end wait counts down, and 2 once the end screen is shown.
	/// </summary>
	private int				isOpening, camPos, catchStatus, ui, uCnt;
	private GameObject		myCar;
	private amiSwing		csAmiSwing;
	/// <summary>
	/// touchX is the viewport x where the touch began. uHandleX is the horizontal viewport offset
	/// from it, used for both the handle sprite angle and the steering torque.
	/// </summary>
	private float			opTm, touchX, posY, uHandleX, uDis, zanTextDeg, fuRollDeg, catchEndWait;
	private int				opi;
	private Color			iconCol;
	private Vector3			tarCamPos;
	private Quaternion		tarCamQue;
	private string			zanText;
	private Vector2			mdV2;
	private bool			isHandle;
	private	Vector3			uVec;
	private	RaycastHit		rayHit;

	private	bool			cntFlag;

	void Awake()
	{
		//	60fps化
		Application.targetFrameRate = 60;
	}

	void Start()
	{
		// The screen info supplies the canvas size, the ad heights and the language flag used
		// below.
		scrInfo = AndroidInfo.makeScreenInfo(cam, cnv, csMainSound);

		if (AndroidInfo.getBgm() == 0)	asBgm.Play();

		TYPE			= PlayerPrefs.GetInt("TYPE", 1);
		RDATA			= PlayerPrefs.GetString("RDATA", string.Empty);
		ODATA			= PlayerPrefs.GetString("ODATA", string.Empty);

		zanText			= scrInfo.isJp ? "ひよこ のこり " : "Remaining the Chicks : ";
		isZanTextMove	= false;

		catchEndWait	= 3.5f;
		catchStatus		= 0;

		objCon	= GetComponent<objCtrler04>();
		// objCon is initialised first because carCon.Init receives it.
		objCon.Init(this);

		carCon	= GetComponent<carCtrler04>();
		carCon.Init(this, objCon);

		MyBannerBack.sizeDelta	= new Vector2(0, scrInfo.AdSize2);
		MyBannerFront.sizeDelta	= new Vector2(0, scrInfo.AdSize3);

		GUI_Lever.anchoredPosition = new Vector2(GUI_Lever.anchoredPosition.x, scrInfo.AdSize2 + 5);

		// Picks one prefab at random from carCon.carMains; Random.Range with int arguments
		// excludes the upper bound, so every index is valid.
		myCar	= (GameObject)Instantiate(carCon.carMains[UnityEngine.Random.Range(0, carCon.carMains.Length)],
			Vector3.zero, Quaternion.identity);
		myCar.transform.parent			= transform;
		myCar.transform.localPosition	= Vector3.zero;
		myCar.transform.localRotation	= Quaternion.identity;

		csAmiSwing	= myCar.GetComponent<amiSwing>();

		// The car's box collider is copied onto this object with center and size scaled by 5, and
		// then the original is destroyed. Collisions are therefore reported to this script's
		// OnCollision handlers and act on rig.
		BoxCollider		fromBox	= myCar.GetComponent<BoxCollider>();
		BoxCollider		toBox	= gameObject.AddComponent<BoxCollider>();
		toBox.material			= fromBox.material;
		toBox.center			= fromBox.center * 5f;
		toBox.size				= fromBox.size * 5f;

		Destroy(fromBox);

		transform.position	= new Vector3(0f, 0f, 0f);
		rig					= GetComponent<Rigidbody>();
		camPos				= 0;
		// The camera's starting local pose becomes the first target pose. Opening state 0 blends
		// toward tarCamPos/5 and state 1 moves to tarCamPos.
		tarCamPos			= cam.transform.localPosition;
		tarCamQue			= cam.transform.localRotation;
		isClimbing			= false;

		myCar.transform.localPosition = Vector3.zero;
		myCar.transform.localRotation = Quaternion.identity;

		isTouch	= false;

		// The handle starts at the horizontal canvas centre, 200 units above the lower banner, and
		// stays hidden until a touch.
		GUI_Handle.anchoredPosition = new Vector2(scrInfo.cnvW / 2f, scrInfo.AdSize2 + 200);
		GUI_Handle.gameObject.SetActive(false);

		isStop		= false;
		isLever		= true;
		// Icons start fully transparent. The play branch of Update fades them up to alpha 0.9.
		iconCol 	= new Color(1f, 1f, 1f, 0f);
		GUI_Eye_Img.color = iconCol;
		GUI_Lever_Img.color = iconCol;
		GUI_Eye_Img.gameObject.SetActive(false);
		GUI_Lever_Img.gameObject.SetActive(false);

		//	opening
		//	カメラセット
		cam.transform.parent		= openingRoll.transform;
		cam.transform.position		= new Vector3(0, 35, -60);
		cam.transform.rotation		= Quaternion.Euler(40, 0, 0);
		opTm						= 0;
		isOpening					= 0;
		isHandleShowType			= AndroidInfo.getHandleShowType();

		GUI_titleImage.gameObject.SetActive(false);
		GUI_endTitleImage.gameObject.SetActive(false);
		GUI_endTitleBtn.gameObject.SetActive(false);

		//	かごセット
		hikinigeCar.SetActive(false);
	}

	//	MDown
	public void MDown(Vector3 v)
	{
		//	オープニング
		if (isOpening == 0)
		{
			// A touch during the roll ends state 0 early with the same steps Update uses when opTm
			// reaches 1.
			cam.transform.parent		= transform;
			asBgm.Stop();
			opTm		= 0;
			isOpening	= 1;
			return;
		}

		if (isOpening == 1)	return;

		// Any touch during states 2 to 6 jumps to 98, which skips the rest of the opening.
		if (isOpening < 99)
		{
			isOpening	= 98;
			return;
		}

		//	ゲーム終了後、見れない
		if (catchStatus == 2)	return;

		csMainSound.PlaySoundSE(17);

		// touchX keeps the raw 0 to 1 viewport x as the steering origin, while mdV2 is scaled to
		// canvas units to place the handle.
		mdV2	= cam.ScreenToViewportPoint(Input.mousePosition);

		touchX	= mdV2.x;
		mdV2.x	*= scrInfo.cnvW;
		mdV2.y	*= scrInfo.cnvH;

		// Type 0 moves the handle under the finger, type 1 shows it enlarged at its fixed place,
		// and type 2 keeps it hidden; steering works in all three.
		switch (isHandleShowType)
		{
			case 0:	GUI_Handle.anchoredPosition = mdV2;	GUI_Handle.gameObject.SetActive(true);	break;
			case 1:	GUI_Handle.gameObject.transform.localScale = Vector3.one * 1.5f;	GUI_Handle.gameObject.SetActive(true);	break;
			case 2:	break;
		}

		isTouch	= true;
	}

	//	MDrag
	public void MDrag(Vector3 v)
	{
	}

	//	MOver
	public void MOver(Vector3 v)
	{
		// Also called when the round ends, so steering stops and the handle is hidden.
		GUI_Handle.gameObject.SetActive(false);
		isTouch	= false;
	}

	//	カメラチェンジ
	public void ChangeCamera()
	{
		csMainSound.PlaySoundSE(1);

		// Cycles 0, 1, 2, 3, 0. For example, from camPos 3 the increment gives 4, which wraps to
		// 0. Only the target pose changes; Update eases the camera toward it.
		camPos++;

		if (camPos > 3)	camPos	= 0;

		switch (camPos)
		{
			case 0:
			tarCamPos	= new Vector3(0, 2, -5);
			tarCamQue	= Quaternion.Euler(12.5f, 0, 0);	break;

			case 1:
			tarCamPos	= new Vector3(0, 1, 0);
			tarCamQue	= Quaternion.Euler(-5, 0, 0);		break;

			case 2:
			tarCamPos	= new Vector3(0, 5, -15);
			tarCamQue	= Quaternion.Euler(0, 0, 0);		break;

			case 3:
			tarCamPos	= new Vector3(0, 30, 0);
			tarCamQue	= Quaternion.Euler(90, 0, 0);		break;
		}
	}

	//	LeverChange
	public void LeverChange()
	{
		csMainSound.PlaySoundSE(2);

		// true drives forward with sprite 0. false reverses both thrust and torque in FixedUpdate,
		// so the steering direction flips when reversing.
		isLever						= !isLever;
		GUI_Lever_Img.sprite		= sprite_lever[isLever ? 0 : 1];
	}

	//	ButtonBack
	public void ButtonBack()
	{
		csMainSound.PlaySoundSE(0);

		if (TYPE == 0)
		{
			if (csAd != null)	csAd.Backkey("scene00Title");
			else				FadeManager.Instance.LoadLevel("scene00Title", 0.5f);
		}
		else
		{
			if (csAd != null)	csAd.Backkey("scene02");
			else				FadeManager.Instance.LoadLevel("scene02", 0.5f);
		}
	}

	//	停止
	public void stopControll()
	{
		// Kinematic makes the body ignore forces, and isStop also freezes input handling in
		// Update.
		rig.isKinematic	= true;
		isStop			= true;
	}

	//	開始
	public void startControll()
	{
		rig.isKinematic	= false;
		isStop			= false;
	}

	//	Collision
	void OnCollisionEnter(Collision col)
	{
		// Contact with a climbable object switches on the upward force in FixedUpdate.
		if (col.gameObject.tag == _ClimbOkTagName)
		{
			isClimbing		= true;
		}
		else if (col.gameObject.tag != "hiyoko" && col.gameObject.tag != "earth")
		{
			// At nearly zero speed (0.10 or less), the impulse of 5 pushes away from the other
			// object's origin. Otherwise the impulse points against the current velocity.
			if (rig.velocity.magnitude <= 0.10f)	rig.AddForce((transform.position - col.transform.position).normalized * 5f, ForceMode.Impulse);
			else									rig.AddForce(rig.velocity.normalized * -5f, ForceMode.Impulse);

			objCon.HitObj(col, col.gameObject);
		}
	}

	void OnCollisionStay(Collision col)
	{
		if (col.gameObject.tag == _ClimbOkTagName)	isClimbing = true;
	}

	void OnCollisionExit(Collision col)
	{
		if (col.gameObject.tag == _ClimbOkTagName)	isClimbing = false;
	}

	void OnTriggerEnter(Collider col)
	{
	}

	// Update
	void Update()
	{
		//	タイトルバック
		if (Application.platform == RuntimePlatform.Android)
		{
			// On Android, Home or Escape leave the scene at once and skip the rest of this frame.
			if (Input.GetKeyDown(KeyCode.Home) || Input.GetKeyDown(KeyCode.Escape))
			{
				ButtonBack();	return;
			}
		}

		//	残りひよこ数
		if (isZanTextMove)
		{
			zanTextDeg				+= 10f * 3.351032f * Time.deltaTime;	//	f(π/8をタイマーとして) * Time.deltaTime
			// Amplitude of 20 degrees is scaled by (_zanTxtRoll - zanTextDeg)/_zanTxtRoll, so the
			// swing decays linearly to zero as zanTextDeg reaches _zanTxtRoll.
			GUI_txt.transform.localRotation
									= Quaternion.Euler(0, 0, 20 * Mathf.Sin(zanTextDeg) * ((_zanTxtRoll - zanTextDeg)/_zanTxtRoll) );

			if (zanTextDeg >= _zanTxtRoll)
			{
				GUI_txt.transform.localRotation	= Quaternion.identity;
				isZanTextMove					= false;
			}
		}

		//	ゲーム終了チェック
		switch (catchStatus)
		{
			case 0:	break;
			case 1:
				// catchEndWait starts at 3.5, so the end screen appears about 3.5 seconds after
				// the count reaches zero.
				catchEndWait	-= Time.deltaTime;

				if (catchEndWait <= 0f)
				{
					MOver(Vector3.zero);
					GUI_Lever.gameObject.SetActive(false);
					GUI_Eye_Img.gameObject.SetActive(false);
					GUI_txt.gameObject.SetActive(false);
					GUI_endTitleImage.gameObject.SetActive(true);
					GUI_endTitleBtn.gameObject.SetActive(true);

					catchStatus		= 2;
				}
			break;

			// Once the end screen is up, Update returns here, so neither the opening nor driving
			// runs again.
			case 2:	return;
		}

		//	オープニング
		switch (isOpening)
		{
			//	ロール展開
			case 0:
				// Dividing by 13 makes one full 360 degree roll of openingRoll take about 13
				// seconds while the camera closes in.
				opTm			+= Time.deltaTime / 13f;
				openingRoll.transform.rotation
								= Quaternion.Euler(0, opTm * 360f, 0);
				cam.transform.localPosition
								= Vector3.Lerp( Vector3.back * 60f + Vector3.up * 35f , tarCamPos / 5f, opTm);

				if (opTm >= 1f)
				{
					opTm				= 0;
					cam.transform.parent= transform;
					asBgm.Stop();
					isOpening			= 1;
				}
			break;

			//	カメラ移動へ
			case 1:
				cam.transform.localPosition
							= Vector3.MoveTowards(cam.transform.localPosition, tarCamPos, 200f * Time.deltaTime);

				// Rotation only starts once the camera is within 3 units of the target. The next
				// state begins when position is within 0.01 and the yaw difference is within 0.01
				// degrees.
				if (Vector3.Distance(cam.transform.localPosition, tarCamPos) <= 3.0f)
				{
					cam.transform.localRotation
							= Quaternion.RotateTowards(cam.transform.localRotation, tarCamQue, 360f * Time.deltaTime);

					if (Vector3.Distance(cam.transform.localPosition, tarCamPos) <= 0.01f &&
						Mathf.Abs(Mathf.DeltaAngle(cam.transform.localRotation.eulerAngles.y, tarCamQue.eulerAngles.y)) <= 0.01f)
					{
						hikinigeCar.SetActive(true);
						hikinigeCar.transform.localPosition	= opHikiHitPos1.transform.localPosition;
						hikinigeCar.transform.localRotation	= opHikiHitPos1.transform.localRotation;

						csMainSound.PlaySoundSE2(19);
						isOpening							= 2;
					}
				}
			break;

			//	カメラタイマー
			case 2:
				// About 3 seconds: the camera blends to opCamPos while hikinigeCar moves from
				// opHikiHitPos1 to opHikiHitPos2.
				opTm				+= Time.deltaTime / 3f;
				cam.transform.localPosition
									= Vector3.Lerp( tarCamPos, opCamPos.transform.localPosition, opTm);
				cam.transform.localRotation
									= Quaternion.Lerp( tarCamQue, opCamPos.transform.localRotation, opTm);
				hikinigeCar.transform.localPosition
									= Vector3.Lerp(opHikiHitPos1.transform.localPosition, opHikiHitPos2.transform.localPosition, opTm);
				hikinigeCar.transform.localRotation
									= Quaternion.Lerp(opHikiHitPos1.transform.localRotation, opHikiHitPos2.transform.localRotation, opTm);
				if (opTm >= 1f)
				{
					csMainSound.PlaySoundSE2(20);
					opTm							= 0;
					isOpening						= 3;
				}
			break;

			//	かご引く
			case 3:
				// About 2 seconds toward opHikiHitPos3. The shake strength passed to csKago falls
				// from 1 to 0 over the same time.
				opTm				+= Time.deltaTime / 2f;
				hikinigeCar.transform.localPosition
									= Vector3.Lerp( opHikiHitPos2.transform.localPosition, opHikiHitPos3.transform.localPosition, opTm);
				hikinigeCar.transform.localRotation
									= Quaternion.Lerp( opHikiHitPos2.transform.localRotation, opHikiHitPos3.transform.localRotation, opTm);

				csKago.Shake(1f - opTm);

				if (opTm >= 1f)
				{
					csKago.ShakeEnd();
					csKago.Open();
					csMainSound.PlaySoundSE2(21);
					opTm							= 0;
					isOpening						= 4;
				}
			break;

			//	かごOpen待ち
			case 4:
				if (csKago.isOpenEnd() == true)
				{
					opTm	= 0f;
					opi		= 0;
					isOpening	= 5;
				}
			break;

			//	ひよこSE
			case 5:
				// One entry of csHiyokos gets hiyokoEscape every 0.28 seconds. Subtracting 0.28
				// keeps the leftover time, so the rhythm does not drift.
				opTm	+= Time.deltaTime;
				if (opTm >= 0.28f)
				{
					opTm	-= 0.28f;
					csMainSound.PlaySoundSE2(22);
					csHiyokos[opi].hiyokoEscape();
					opi++;
					if (opi >= csHiyokos.Length)	isOpening	= 6;
				}
			break;

			//	ひよこEscapeWait
			case 6:
				opTm	+= Time.deltaTime;
				if (opTm >= 3.0f)				isOpening	= 99;
			break;

			//	ムービースキップ
			case 98:
				// The skip brings every entry to its skipped state at once and stops the second
				// sound channel.
				for (opi = 0; opi < csHiyokos.Length; opi++)
				{
					csHiyokos[opi].hiyokoMovieSkip();
				}
				csMainSound.StopSoundSE2();
				isOpening	= 99;
			break;

			//	終了
			case 99:
				// Cleanup runs once and then moves to 100, so these objects are destroyed a single
				// time.
				Destroy(opCamPos);
				Destroy(hikinigeCar);
				Destroy(opHikiHitPos1);
				Destroy(opHikiHitPos2);
				Destroy(opHikiHitPos3);
				Destroy(csKago.gameObject);

				// Hands control to carCon; driving and catching below start from the next frame.
				carCon.isUpdateOk					= true;
				asBgm.clip							= opEndBgm;
				if (AndroidInfo.getBgm() == 0)
				{
					asBgm.loop							= true;
					asBgm.Play();
				}

				GUI_Eye_Img.gameObject.SetActive(true);
				GUI_Lever_Img.gameObject.SetActive(true);
				GUI_titleImage.gameObject.SetActive(true);
				setZanText(10, false);

				isOpening						= 100;
			break;

			default:
				// Alpha moves at 0.5 per second, so the icons go from 0 to 0.9 in about 1.8
				// seconds.
				if (iconCol.a < 0.9f)
				{
					iconCol.a		= Mathf.MoveTowards(iconCol.a, 0.9f, Time.deltaTime/2f);

					if (iconCol.a >= 0.9f)	iconCol.a	= 0.9f;

					GUI_Eye_Img.color	= iconCol;
					GUI_Lever_Img.color	= iconCol;
				}

				cam.transform.localPosition
							= Vector3.MoveTowards(cam.transform.localPosition, tarCamPos, 30f * Time.deltaTime);
				cam.transform.localRotation
							= Quaternion.RotateTowards(cam.transform.localRotation, tarCamQue, 90f * Time.deltaTime);

				if (!isStop)
				{
					//	タッチハンドル
					if (isTouch)
					{
						isHandle	= true;
						// Offset of the current finger from where it touched down, in viewport
						// units. For example, 0.25 to the right turns the handle sprite to -15
						// degrees.
						uHandleX	= (cam.ScreenToViewportPoint(Input.mousePosition) - new Vector3(touchX, 0, 0) ).x;
						GUI_Handle.transform.rotation
									= Quaternion.Euler(0, 0, uHandleX * -60f);
					}
					else			isHandle	= false;

					// The title image fade starts on the first frame of steering only.
					if (!isTitleImg && isHandle)
					{
						isTitleImg	= true;
						StartCoroutine("clearTitleImg");
					}

					cntFlag	= false;
					uCnt		= 0;
					for (ui = 0; ui < csHiyokos.Length; ui++)
					{
						// Entries already caught are skipped, so uCnt counts only those still
						// free.
						if (csHiyokos[ui].isCatchOk() == true)	continue;

						uDis	= Vector3.Distance(transform.position, csHiyokos[ui].transform.position);

						csHiyokos[ui].setParticle(uDis > 10f ? true : false);

						if (uDis <= 0.9f)
						{
							// Rotating the world offset by the car's negative yaw gives a
							// car-relative vector, and the sign of its x selects the swing side.
							uVec	= Quaternion.Euler(0f, - transform.rotation.eulerAngles.y, 0f) * (csHiyokos[ui].transform.position - transform.position);

							if (csAmiSwing.Swing(this, ui, uVec.x >= 0 ? true : false) == true)
							{
								csMainSound.PlaySoundSE2(23);
							}
						}

						// isCatchBef is expected after catchCheck has marked the entry. This frame
						// then completes the catch at this object's transform and plays the
						// particle at the entry's position.
						if (csHiyokos[ui].isCatchBef() == true)
						{
							csMainSound.PlaySoundSE2(24);
							csHiyokos[ui].CatchOk(gameObject.transform);
							parHiyokoGet.transform.localPosition
									= csHiyokos[ui].transform.localPosition;
							parHiyokoGet.Play();
							cntFlag	= true;
						}
						else	uCnt++;
					}

					// The text updates only on frames with a catch. For example, with 10 entries,
					// 3 caught earlier and 1 caught now, uCnt is 6.
					if (cntFlag == true)	setZanText(uCnt, true);
				}
			break;
		}
	}

	//	捕獲判定
	public void catchCheck(int pos)
	{
		// Uses the same 0.9 radius as the swing trigger in Update, so an entry that has drifted
		// out of range is not marked.
		if (Vector3.Distance(transform.position, csHiyokos[pos].transform.position) <= 0.9f)
		{
			csHiyokos[pos].catchBef();
		}
	}

	//	点滅
	private IEnumerator clearTitleImg()
	{
		// Fades from alpha 0.9 to 0.1 in steps of 0.1 every 0.2 seconds, about 1.8 seconds, then
		// hides the image.
		GUI_titleImage.color = new Color(1f, 1f, 1f, 0.9f);
		yield return new WaitForSeconds(0.2f);
		GUI_titleImage.color = new Color(1f, 1f, 1f, 0.8f);
		yield return new WaitForSeconds(0.2f);
		GUI_titleImage.color = new Color(1f, 1f, 1f, 0.7f);
		yield return new WaitForSeconds(0.2f);
		GUI_titleImage.color = new Color(1f, 1f, 1f, 0.6f);
		yield return new WaitForSeconds(0.2f);
		GUI_titleImage.color = new Color(1f, 1f, 1f, 0.5f);
		yield return new WaitForSeconds(0.2f);
		GUI_titleImage.color = new Color(1f, 1f, 1f, 0.4f);
		yield return new WaitForSeconds(0.2f);
		GUI_titleImage.color = new Color(1f, 1f, 1f, 0.3f);
		yield return new WaitForSeconds(0.2f);
		GUI_titleImage.color = new Color(1f, 1f, 1f, 0.2f);
		yield return new WaitForSeconds(0.2f);
		GUI_titleImage.color = new Color(1f, 1f, 1f, 0.1f);
		yield return new WaitForSeconds(0.2f);
		GUI_titleImage.gameObject.SetActive(false);
	}

	//	zanText Control
	public void setZanText(int count, bool isMove)
	{
		GUI_txt.text	= zanText + count.ToString();
		zanTextDeg		= 0f;
		isZanTextMove	= isMove;

		// A count of zero or less starts the end countdown in Update; the text is updated first
		// either way.
		if (count <= 0)	catchStatus = 1;
	}

	//	車移動
	void FixedUpdate()
	{
		//	Sleepしてたらだめ
		if (rig.IsSleeping())	rig.WakeUp();

		// Roll target resets to level each step and is set only while climbing against a climbable
		// surface.
		fuRollDeg	= 0f;

		if (isClimbing)
		{
			// Inside FixedUpdate, Time.deltaTime is the fixed step, so this scales _AddUpForce per
			// physics step.
			rig.AddForce(transform.up * _AddUpForce * Time.deltaTime, ForceMode.Acceleration);

			// Forward hit within 0.5 gives -25 degrees if it is climbable. The backward ray is
			// cast only when nothing is hit in front, and gives +25.
			if (Physics.Raycast(transform.position, transform.forward, out rayHit, 0.5f))
			{
				if (rayHit.collider.tag == _ClimbOkTagName)
				{
					fuRollDeg	= - 25f;
				}
			}
			else if (Physics.Raycast(transform.position, transform.forward * -1f, out rayHit, 0.5f)
				&& rayHit.collider.tag == _ClimbOkTagName)
			{
				fuRollDeg	= 25f;
			}
		}
		// Lerp with the step time moves only a small fraction per step, so the model tilts
		// smoothly.
		myCar.transform.localRotation
					= Quaternion.Lerp(myCar.transform.localRotation, Quaternion.Euler(fuRollDeg, 0, 0), Time.deltaTime);

		if (isHandle)
		{
			if (isLever)
			{
				rig.AddForce(transform.forward * 60f * Time.deltaTime, ForceMode.Acceleration);
				// Torque scales with uHandleX/0.5. For example, an offset of 0.25 gives 150 * 0.5
				// = 75 times the step time.
				rig.AddTorque(Vector3.up * 150f * (uHandleX / 0.5f) * Time.deltaTime, ForceMode.Acceleration);
			}
			else
			{
				rig.AddForce(transform.forward * -60f * Time.deltaTime, ForceMode.Acceleration);
				rig.AddTorque(Vector3.up * -150f * (uHandleX / 0.5f) * Time.deltaTime, ForceMode.Acceleration);
			}
		}
	}
}
