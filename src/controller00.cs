/*
 * Runs the title scene: builds ScreenInfo, scrolls background images, slides the buttons into
 * place, and handles the SE, BGM, setting and scene-start buttons. Sound and handle settings are
 * read and saved through AndroidInfo's PlayerPrefs helpers, and csMainSound applies the SE level.
 * Each start button clears the stored RDATA and ODATA strings, sets TYPE, and fades to its scene
 * through FadeManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class controller00 : MonoBehaviour {
	//メインカメラ
	public Camera cam;
	//Canvas
	public Canvas cnv;
	//Settingキャンバス
	public Canvas cnvSetting;
	//サウンド管理
	public mainSound csMainSound;
	//BGM
	public AudioSource asBgm;

	//背景index
	public RectTransform[] rectT;
	//Btns
	public RectTransform[] rectTBtns;

	public Image imgSe;
	public Image imgBgm;
	/// <summary>
	/// Indexed by the stored level: spSe needs four entries for levels 0 to 3, and spBgm needs two,
	/// for on (0) and off (1).
	/// </summary>
	public Sprite[] spSe;
	public Sprite[] spBgm;

	//ハンドル表示
	public Image imgHandleShowType;
	/// <summary>
	/// Indexed by handle type 0 to 2, with Japanese and English variants.
	/// </summary>
	public Sprite[] spHandleShowTypeJ;
	public Sprite[] spHandleShowTypeE;


	//画面情報クラス
	private AndroidInfo.ScreenInfo scrInfo;


	//サウンド
	private int isSound;
	//ビージーエム
	private int isBgm;

	//ハンドル
	private int isHandle;

	//動かすボタン位置
	private Vector2[] btnPosSrc;
	private Vector2[] btnPosDst;
	//Lerp用
	private float[] btnTimes;


	private int ui;

	// Use this for initialization
	void Start () {
		//画面情報
		scrInfo = AndroidInfo.makeScreenInfo(cam,cnv,csMainSound);

		btnPosSrc = new Vector2[rectTBtns.Length];
		btnPosDst = new Vector2[rectTBtns.Length];
		btnTimes = new float[rectTBtns.Length];

		for(int i=0;i<rectTBtns.Length;i++){
			// Slide-in countdowns: button i sits at y -377 until its value drops below 1, after
			// 0.5 + 0.5 * i seconds, then reaches its start position one second later.
			btnTimes[i] = 1.5f+i * 0.5f;
			btnPosSrc[i] = rectTBtns[i].anchoredPosition;
			btnPosDst[i] = new Vector2(rectTBtns[i].anchoredPosition.x,-377f);
		}


		isSound = AndroidInfo.getSe();
		isBgm = AndroidInfo.getBgm();

		imgSe.sprite = spSe[isSound];
		imgBgm.sprite = spBgm [isBgm];



		// Level 0 means music on.
		if (isBgm == 0) {
			asBgm.Play ();
		}

		cnvSetting.gameObject.SetActive (false);
	}


	public void ButtonSE(){
		isSound ++;
		// Cycles 0 to 3; mainSound maps these levels to volumes 1, 0.3, 0.05 and mute.
		if(isSound > 3)isSound = 0;
		AndroidInfo.setSe(isSound);
		csMainSound.setSound(isSound);
		csMainSound.PlaySoundSE(0);
		imgSe.sprite = spSe [isSound];
	}
	public void ButtonBGM(){
		isBgm = (isBgm == 0)?1:0;
		AndroidInfo.setBgm(isBgm);
		csMainSound.PlaySoundSE(0);
		imgBgm.sprite = spBgm [isBgm];

		if (isBgm == 0) {
			asBgm.Play ();
		} else {
			asBgm.Pause ();
		}
	}
	public void ButtonSETTING(){
		csMainSound.PlaySoundSE(0);
		// The stored handle type is reloaded only when the panel is about to open.
		if (!cnvSetting.gameObject.activeSelf) {
			isHandle = AndroidInfo.getHandleShowType();
			imgHandleShowType.sprite = (scrInfo.isJp)?spHandleShowTypeJ[isHandle]:spHandleShowTypeE[isHandle];
		}
		cnvSetting.gameObject.SetActive (!cnvSetting.gameObject.activeSelf);
	}


	public void ButtonSETTING01(){
		csMainSound.PlaySoundSE (0);
		isHandle ++;
		if (isHandle >= 3)
			isHandle = 0;
		AndroidInfo.setHandleShowType (isHandle);
		imgHandleShowType.sprite = (scrInfo.isJp)?spHandleShowTypeJ[isHandle]:spHandleShowTypeE[isHandle];
	}


	public void ButtonStart_Make(){
		csMainSound.PlaySoundSE (0);
		// Only this start button stores TYPE 1; the others store 0.
		PlayerPrefs.SetInt ("TYPE", 1);
		PlayerPrefs.SetString ("RDATA", string.Empty);
		PlayerPrefs.SetString ("ODATA", string.Empty);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel ("scene02",0.5f);
	}

	public void ButtonStart_Play1(){
		csMainSound.PlaySoundSE(0);
		PlayerPrefs.SetInt ("TYPE", 0);
		PlayerPrefs.SetString ("RDATA", string.Empty);
		PlayerPrefs.SetString ("ODATA", string.Empty);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel ("scene01",0.5f);
	}

	public void ButtonStart_Kaitai(){
		csMainSound.PlaySoundSE (0);
		PlayerPrefs.SetInt ("TYPE", 0);
		PlayerPrefs.SetString ("RDATA", string.Empty);
		PlayerPrefs.SetString ("ODATA", string.Empty);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel ("scene03",0.5f);
	}

	public void ButtonStart_Chaser(){
		csMainSound.PlaySoundSE (0);
		PlayerPrefs.SetInt ("TYPE", 0);
		PlayerPrefs.SetString ("RDATA", string.Empty);
		PlayerPrefs.SetString ("ODATA", string.Empty);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel ("scene04",0.5f);
	}

	// Update is called once per frame
	void Update () {
		// On Android, Back (Escape) or Home quits the app.
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyDown (KeyCode.Home) || Input.GetKeyDown (KeyCode.Escape)) {
				Application.Quit ();
				return;
			}
		}

		//背景
		for(ui=0;ui < rectT.Length;ui++){
			rectT[ui].anchoredPosition += Vector2.right * 100f * Time.deltaTime;

			// Each background image moves right 100 canvas units per second and jumps back to x
			// -320 once it reaches the canvas width.
			if(rectT[ui].anchoredPosition.x >= scrInfo.cnvW){
				rectT[ui].anchoredPosition = new Vector2(-320,rectT[ui].anchoredPosition.y);
			}
		}

		for(ui=0;ui < rectTBtns.Length;ui++){
			btnTimes[ui] -= Time.deltaTime;
			// Vector2.Lerp clamps its factor to 0..1, so each button rests at btnPosDst while its
			// countdown is above 1 and stays at btnPosSrc once the countdown passes 0.
			rectTBtns[ui].anchoredPosition = Vector2.Lerp(btnPosSrc[ui],btnPosDst[ui],btnTimes[ui]);
		}

	}

}
