/*
 * Shows one banner ad at a time, taken from a priority list of ad sources, and moves down the list
 * whenever a source fails. Awake first shows a black placeholder. If the device is offline it
 * shows a local background banner and stops there. Otherwise it prepares the back-key interstitial
 * and loads the cached priority text and fetch time from PlayerPrefs. It refetches the list once
 * _AccessMsTime seconds have passed, then builds priorityList and calls AdStart. Failure callbacks
 * route through AdError, which drops the head entry and tries the next one. Backkey may show the
 * interstitial, and then BackKeyEnd hides the current banner and loads backScene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using NendUnityPlugin.AD;
using NendUnityPlugin.Common;
using GoogleMobileAds.Api;

public class AdAndroid : MonoBehaviour
{
    //定義しない宣言の警告を抑制
    #pragma warning disable 0414

	private bool isTest = false;

	// インクリメントする広告優先度フラグ
	private string _GetFlag_URL = "http://adserver.example/ad/flags36";
	// アクセスサイクル
	private long _AccessMsTime = 1800;
	// 通常アクセス巡回バナー表示用
	private string _Banner_CM_URL = "http://adserver.example/ad/banner/bn.php?n={0}&l={1}&c={2}&t=c";
	// クリック計測
	private string _Banner_CMC_URL = "http://adserver.example/ad/banner/rd.php?n={0}&l={1}&c={2}&t=c";
	// 一応メインユニットへのURL
	private string _Banner_Base_URL = "http://adserver.example/";

	public string AppNo;
	public string Admob_Banner;
	public string Admob_InterS;
	public string imb_pid;
	public string imb_mid;
	public string imb_sid;

	public NendAdBanner csNendAdBnr;

	public RectTransform MyBannerBack;
	public RectTransform MyBannerFront;
	public Image bannerImg;
	public BannerInputter bannerBtn;
	public Sprite[]	 backGroundBanners;

	//Admobバナー
	private BannerView Admob_bnr = null;
	//Admobインタ
	private InterstitialAd Admob_ins = null;
	//iMobiledバナー
	private int ImbAd = -1;

	//優先順位リスト
	private List<string> priorityList;

	// 日本語かどうか
	private bool isJp = false;

	//Backkey２押し防止
	private bool isBackKey = false;

	private string backScene = "scene00Title";

	////////////////////////////////

	string[] defAds = new string[] {"CYBERA","MOB","IMB","NND"};
	private string NetRet = "";
	private string LastAccess="";

	private bool isTimeOut = false;
	private float stTime = 0f;

	void Awake()
	{
		// In test mode the cycle shrinks to 1 second, so nearly every launch refetches the list.
		if( isTest ){
			_AccessMsTime = 1;
		}

		//Nend
		csNendAdBnr.AdLoaded += OnNndFinishLoadBannerAd;
		csNendAdBnr.AdReceived += OnNndReceiveBannerAd;
		csNendAdBnr.AdFailedToReceive += OnNndFailToReceiveBannerAd;
		csNendAdBnr.AdClicked += OnNndClickBannerAd;
		csNendAdBnr.AdBacked += OnNndDismissScreen;

		//ネット確認用背景をセット
		BannerBase(false);

		// isJp picks the language parameter for the banner URLs and the language column of
		// backGroundBanners.
		isJp = (Application.systemLanguage.ToString() != "Japanese" )? false: true;

		// Offline, priorityList stays null; AdEnd checks for null, so Backkey and BackKeyEnd still
		// work.
		if( Application.internetReachability == NetworkReachability.NotReachable ){
			BannerBase(true);
			return;
		}

		priorityList = new List<string>();
		isBackKey = false;

		//Interstitialは先に作成
		InitAdmobInterstitial();

		// Must run before isChkAccess, which reads the LastAccess value loaded here.
		getMemory();

		if( isChkAccess()){
			mydebug("Net Access...");
			NetWorkAccess();
		}else{
			mydebug("Net No! Access...");
			makePriority();
			AdStart();
		}
	}

	/// <summary>
	/// Refetches when last + _AccessMsTime &lt;= now, in Unix seconds. With last=1000 and a cycle
	/// of 1800, the list is fetched again once now reaches 2800. A missing or unparsable stored
	/// value counts as 0, so a fetch happens.
	/// </summary>
	private bool isChkAccess()
	{
		long lastSec = 0;
		long Sec = getSecondsFromUnixTime(DateTime.Now);

		if( !long.TryParse(LastAccess, out lastSec ) ){
			lastSec = 0;
		}
		mydebug("sec last("+lastSec+")+next("+_AccessMsTime+")<="+Sec+" ? "+((lastSec+_AccessMsTime)<=Sec));
		return ((lastSec+_AccessMsTime)<=Sec);
	}

	private void NetWorkAccess()
	{
		StartCoroutine("NetWorkAccess2");
	}

	private IEnumerator NetWorkAccess2()
	{
		isTimeOut = false;
		WWW www = new WWW( _GetFlag_URL );
		yield return StartCoroutine( NetWorkAccess3(www, 10) );	//timeout 10sec

		// On success the new text and fetch time are cached. On timeout or error the cached NetRet
		// is used and LastAccess is left alone, so the next launch tries again.
		if( !isTimeOut && www.error == null )
 		{
			NetRet = www.text;
			makePriority();

			LastAccess = getSecondsFromUnixTime(DateTime.Now).ToString();
			setMemory();

			mydebug("Net New Data Get!");
			mydebug(" NetRet=" + NetRet);
			mydebug(" Next=" + _AccessMsTime);
			mydebug(" Last=" + LastAccess);
 		}else{
			mydebug("Net Error="+www.error);
			makePriority();
		}

		AdStart();
	}

	/// <summary>
	/// Polls once per frame until the request finishes or tm seconds pass. It reports a timeout
	/// only through the shared isTimeOut field, which the caller reads after it resumes. The
	/// request itself is not cancelled.
	/// </summary>
	private IEnumerator NetWorkAccess3(WWW www, float tm)
	{
		stTime = Time.time;
		mydebug("WWW Start Time="+stTime);
		while( !www.isDone ){
			if( (Time.time-stTime) < tm ){
				yield return null;
			}
			else{
				mydebug("WWW Time OUT!");
				isTimeOut = true;
				break;
			}
		}
		mydebug("WWW End Time="+Time.time);
		yield return null ;
	}

	void getMemory()
	{
		NetRet = PlayerPrefs.GetString("CyberaAdNetRet", string.Empty);
		LastAccess = PlayerPrefs.GetString("CyberaAdLastAccess", string.Empty);
	}

	void setMemory()
	{
		PlayerPrefs.SetString("CyberaAdNetRet", NetRet);
		PlayerPrefs.SetString("CyberaAdLastAccess", LastAccess);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Keeps each line that exactly matches a defAds name, in the text's order, and drops unknown
	/// lines. For the text "NND\r\nMOB\r\nXYZ" the result is [NND, MOB]. An empty NetRet splits
	/// into one empty line, which matches nothing, so the list ends up empty.
	/// </summary>
	void makePriority()
	{
		priorityList.Clear();
		NetRet = NetRet.Replace("\r", string.Empty);
		string[] lines = NetRet.Split("\n"[0]);
		if( lines == null || lines.Length <= 0 ){
			makePriorityDefs();
			return;
		}
		else{
			//優先順位確定
			for( int i=0; i<lines.Length; i++ ){
				for( int j=0; j<defAds.Length; j++ ){
					if( defAds[j].CompareTo( lines[i] )==0 ){
						priorityList.Add(defAds[j]);
						break;
					}
				}
			}
		}
		mydebug("makePriority Comp!");
	}

	void makePriorityDefs()
	{
		mydebug("oh... makePriorityDefs");
		priorityList.Clear();
		for( int i=0; i<defAds.Length; i++ ){
			priorityList.Add(defAds[i]);
		}
	}

	/// <summary>
	/// Returns whole seconds since 1970-01-01 for the given local time converted to UTC.
	/// </summary>
	private long getSecondsFromUnixTime(DateTime dt)
	{
		return (long)(dt.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
	}

	/// <summary>
	/// The shown source stays at index 0, so AdError and AdEnd know which one to hide. Any other
	/// head value, or an empty list, falls back to a random background banner.
	/// </summary>
	void AdStart()
	{
		string name = (priorityList.Count<=0)? string.Empty: priorityList[0];
		mydebug ("AdStart! count=" + priorityList.Count + ", next=" + name);

		for( int i=0; i<priorityList.Count; i++ ){
			mydebug(" Priority["+i+"]="+priorityList[i]);
		}

		if( name.CompareTo( "CYBERA" ) == 0 ){
			DispTelvorio(true);
		} else if( name.CompareTo( "MOB" ) == 0 ){
			DispAdmob(true);
		} else if( name.CompareTo( "IMB" ) == 0 ){
			DispImob(true);
		} else if( name.CompareTo( "NND" ) == 0 ){
			DispNend(true);
		} else {
			BannerBase(true);
		}
	}

	/// <summary>
	/// Hides and removes the failing head entry, then starts the next one. Each call shortens the
	/// list, so the chain ends at the background banner.
	/// </summary>
	void AdError()
	{
		if( priorityList.Count<= 0 ){
			return;
		}
		string name = priorityList[0];
		mydebug ("AdErr! count=" + priorityList.Count + ", remove=" + name);

		//非表示に
		if( name.CompareTo( "CYBERA" ) == 0 ){
			DispTelvorio(false);
		} else if( name.CompareTo( "MOB" ) == 0 ){
			DispAdmob(false);
		} else if( name.CompareTo( "IMB" ) == 0 ){
			DispImob(false);
		} else if( name.CompareTo( "NND" ) == 0 ){
			DispNend(false);
		}
		priorityList.RemoveAt(0);
		AdStart();
	}

	/// <summary>
	/// Like AdError but starts nothing new; used when leaving the scene.
	/// </summary>
	void AdEnd()
	{
		if( priorityList == null || priorityList.Count<= 0 ){
			return;
		}
		string name = priorityList[0];
		//非表示に
		if( name.CompareTo( "CYBERA" ) == 0 ){
			DispTelvorio(false);
		} else if( name.CompareTo( "MOB" ) == 0 ){
			DispAdmob(false);
		} else if( name.CompareTo( "IMB" ) == 0 ){
			DispImob(false);
		} else if( name.CompareTo( "NND" ) == 0 ){
			DispNend(false);
		}
		priorityList.RemoveAt(0);
	}

	// ------------------------------------------
	// ADMOB
	// ------------------------------------------
	void DispAdmob(bool isDisp)
	{
		// The first show creates the view, hooks its events and loads it. Later shows reuse that
		// view, so the handlers are attached only once.
		if( isDisp ){
			if( Admob_bnr == null ){
				// BannerView の作成
				Admob_bnr = new BannerView(
					Admob_Banner, AdSize.SmartBanner, AdPosition.Bottom);

				// Request 作成
				AdRequest request = new AdRequest.Builder().Build();

				Admob_bnr.AdClosed += admobEvClose;
				Admob_bnr.AdClosing += admobEvClosing;
				Admob_bnr.AdFailedToLoad += admobEvFailedToLoad;
				Admob_bnr.AdLeftApplication += admobEvLeftApplication;
				Admob_bnr.AdLoaded += admobEvLoaded;
				Admob_bnr.AdOpened += admobEvOpened;

				// バナー広告のロード
				Admob_bnr.LoadAd(request);

			}else{
				Admob_bnr.Show();
			}

		}else{
			Admob_bnr.Hide();
		}
	}

	#region ADMOBイベント

	public void admobEvClose(object o, EventArgs a) {
		 mydebug ("Admob Close");
	}

	public void admobEvClosing(object o, EventArgs a) {
		mydebug ("Admob Closing");
	}

	public void admobEvLeftApplication(object o, EventArgs a) {
		mydebug ("Admob LeftApplication");
	}

	public void admobEvLoaded(object o, EventArgs a) {
		mydebug ("Admob Loaded");
	}

	public void admobEvOpened(object o, EventArgs a) {
		mydebug ("Admob Opened");
	}

	public void admobEvFailedToLoad(object o, AdFailedToLoadEventArgs a) {
		mydebug ("Admob FailedToLoad:" + a.Message);
		AdError();
	}

	#endregion

	//以下はInterstitialをバックキー押した時の広告で表示する為のもの
	void InitAdmobInterstitial()
	{
		//InterstialAd
		// プラグインの初期化
		// Any previous interstitial is destroyed first, so only one instance holds the load.
		if (Admob_ins != null) {
			// Destroys any earlier instance first, so only one interstitial exists.
			Admob_ins.Destroy();
			Admob_ins = null;
		}
		Admob_ins = new InterstitialAd(Admob_InterS);

		// InterstitialAd を初期化する
		AdRequest request = new AdRequest.Builder().Build();
		Admob_ins.LoadAd(request);

		Admob_ins.AdClosed += HandleAdClosed;
	}

	/// <summary>
	/// Runs when the back-key interstitial closes and finishes the navigation that Backkey
	/// deferred.
	/// </summary>
	void HandleAdClosed (object sender, EventArgs e)
	{
		// 広告を破棄して戻る
		Admob_ins.Destroy();
		Admob_ins = null;
		BackKeyEnd();
	}

	// ------------------------------------------
	// NEND
	// ------------------------------------------
	void DispNend(bool isDisp)
	{
		// Shows the banner and also toggles its GameObject, so hiding removes it from the scene
		// too.
		if( isDisp ){
			csNendAdBnr.Show();
			csNendAdBnr.gameObject.SetActive(true);
		}else{
			csNendAdBnr.Hide();
			csNendAdBnr.gameObject.SetActive(false);
		}
	}

	public void OnNndFinishLoadBannerAd(object sender, EventArgs args)
	{
		mydebug ("Nend Load Ad");
	}

	public void OnNndClickBannerAd(object sender, EventArgs args)
	{
		mydebug ("Nend Click Ad");
	}

	public void OnNndReceiveBannerAd(object sender, EventArgs args) {
		mydebug ("Nend Receive Ad");
	}


	public void OnNndFailToReceiveBannerAd(object sender, NendAdErrorEventArgs args) {
		mydebug ("Nend Fail Receive Ad!!");
		AdError();
	}

	public void OnNndDismissScreen(object sender, System.EventArgs args) {
		mydebug ("Nend Dismiss Screen");
	}

	//iMobiled
	void DispImob(bool isDisp)
	{
		if( isDisp ){
			// ImbAd of -1 means the spot has not been registered yet. The first show registers
			// this GameObject's name and the spot, then keeps the returned handle for later
			// visibility toggles.
			if( ImbAd == -1 ){
				//登録
				IMobileSdkAdsUnityPlugin.addObserver(gameObject.name);
				IMobileSdkAdsUnityPlugin.registerInline(imb_pid, imb_mid, imb_sid );
				IMobileSdkAdsUnityPlugin.start(imb_sid);

				//下部に表示
				ImbAd = IMobileSdkAdsUnityPlugin.show(imb_sid,
					IMobileSdkAdsUnityPlugin.AdType.Banner320_50,
					IMobileSdkAdsUnityPlugin.AdAlignPosition.Center,
					IMobileSdkAdsUnityPlugin.AdValignPosition.Bottom, 
					false
				);
			}else{
				IMobileSdkAdsUnityPlugin.setVisibility(ImbAd, true );
			}
		}
		else
		{
			if( ImbAd != -1 ){
				IMobileSdkAdsUnityPlugin.setVisibility(ImbAd, false);
			}
		}
	}
	
	private void imobileSdkAdsSpotDidReady(string value) {
		mydebug ("i-mob Load Ad");
	}
	
	private void imobileSdkAdsSpotDidShow(string value) {
		mydebug ("i-mob Show Ad");
	}
	
	private void imobileSdkAdsSpotDidClick(string value) {
		mydebug ("i-mob Click Ad");
	}
	
	private void imobileSdkAdsSpotDidClose(string value) {
		mydebug ("i-mob Close Ad");
	}
	
	/// <summary>
	/// The argument has the form "spotId,reason", split on the comma.
	/// </summary>
	private void imobileSdkAdsSpotDidFail(string spotIdAndFailReason) {
		string[] spotIdAndFail = spotIdAndFailReason.Split (',');
		string spotID = spotIdAndFail [0];
		string failReason = spotIdAndFail [1];
		mydebug ("i-mob Fail Receive Ad!! " +spotID+":"+failReason);
		AdError();
	}

	// ---------------------------------------------------
	// 自社バナー広告
	// ---------------------------------------------------
	private bool isDaDisp = false;
	/// <summary>
	/// Index of the current in-house banner, starting at 1 and sent as the third URL parameter.
	/// </summary>
	private int daCount = 1;
	/// <summary>
	/// Today's date as a yyyyMMdd integer, so a later day compares as a larger number.
	/// </summary>
	private int nowDate = 0;

	void DispTelvorio(bool isDisp)
	{
		if( isDisp ){
			DateTime dt = DateTime.Now;

			// The stored day is written when a rotation fetch fails. If it is today or later, the
			// in-house banner is skipped for the rest of the day and the next source is tried.
			if( int.TryParse( dt.ToString("yyyyMMdd"), out nowDate ) ){
				int backt = PlayerPrefs.GetInt("CyberaAdCyberaBannerDisp",0);
				mydebug("now="+nowDate);
				mydebug("bakt="+backt);
				if( nowDate <= backt ){
					//まだ有効期限内
					mydebug("No Banner! Return!");
					AdError();
					return;
				}
			}

			isDaDisp = true;
			daCount = 1;

			StartCoroutine( "NetWorkAccessTelvorioBnr" );
		}else{
			// Clearing isDaDisp stops any pending OnTelvorioBannerEnd from fetching again.
			isDaDisp = false;
			BannerBase(false);
		}
	}

	private IEnumerator NetWorkAccessTelvorioBnr()
	{
		Sprite	sp = null;
		int		sec = -1;

		isTimeOut = false;
		WWW www = new WWW(string.Format(_Banner_CM_URL, AppNo, (isJp ? "jp":"en"), daCount ) );
		yield return StartCoroutine( NetWorkAccess3(www, 10) );	//timeout 10sec

		if( !isTimeOut && www.error == null )
		{
			mydebug("WWW ret ok");

			// The X-SECOND header gives how many seconds to show this banner. A missing or
			// non-numeric value leaves sec at -1, which ends the rotation.
			if( www.responseHeaders.Count > 0 ){
				foreach( KeyValuePair<string, string> entry in www.responseHeaders ){
		    		if( entry.Key.CompareTo("X-SECOND") == 0 ){
						if( !int.TryParse(entry.Value, out sec ) ){
							sec = -1;
						}
					}
				}
			}
			Texture2D tex2d = www.textureNonReadable;
			if( sec > 0 && tex2d != null ){
				sp = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), Vector2.zero);
			}
		}

		// Success shows the sprite and schedules the next banner after sec seconds.
		if( sec > 0 && sp != null ){
			mydebug("OK Count="+daCount+", sec="+sec);
			bannerImg.sprite = sp;
			bannerImg.color = Color.white;
			bannerBtn.interactable = true;
			StartCoroutine( "OnTelvorioBannerEnd", sec );
		}else{
			mydebug("NG! timeout?="+isTimeOut+", text="+www.text+", error="+www.error);
			// Any failure, including the server ending the sequence, records today so DispTelvorio
			// skips the in-house banner until tomorrow.
			PlayerPrefs.SetInt("CyberaAdCyberaBannerDisp", nowDate);
			PlayerPrefs.Save();
			AdError();
		}
	}

	/// <summary>
	/// After the wait it moves to banner daCount+1 and fetches again.
	/// </summary>
	public IEnumerator OnTelvorioBannerEnd(int sec)
	{
		//指定秒数待つ
		yield return new WaitForSeconds(sec);

		// DispTelvorio(false) clears isDaDisp, which ends the rotation.
		if( isDaDisp ){
			daCount++;
			StartCoroutine( "NetWorkAccessTelvorioBnr" );
		}
	}

	//バックグラウンド
	void BannerBase( bool isDisp )
	{
		if( isDisp ){
			bannerImg.color = Color.white;
			// Sprites are assumed to come in pairs, with even indices Japanese and odd ones
			// English. With 6 sprites, Range(0,3) gives 0 to 2, so Japanese picks index 0, 2 or 4
			// and English picks 1, 3 or 5.
			bannerImg.sprite = backGroundBanners[ UnityEngine.Random.Range( 0, backGroundBanners.Length/2 ) * 2 + (isJp ? 0 : 1) ];
			bannerBtn.interactable = true;
		}else{
			// Black and not clickable, used while the network check or a fetch is pending.
			bannerImg.color = Color.black;
			bannerImg.sprite = null;
			bannerBtn.interactable = false;
		}
	}

	/// <summary>
	/// During the rotation it opens the click URL for the current daCount; otherwise it opens the
	/// base URL, adding "&amp;lang=en" when not Japanese.
	/// </summary>
	public void ClickTelvorioBanner()
	{
		string url = string.Empty;

		if( isDaDisp ){
			url = string.Format(_Banner_CMC_URL, AppNo, (isJp ? "jp":"en"), daCount );
			mydebug("Click! CM url="+url);
		}else{
			url = string.Format(_Banner_Base_URL, AppNo) + (isJp ? string.Empty : "&lang=en");
			mydebug("Click! Base url="+url);
		}
		Application.OpenURL( url );
	}


	/// <summary>
	/// isBackKey makes only the first press try the interstitial; later presses go straight to
	/// BackKeyEnd.
	/// </summary>
	public void Backkey( string scene )
	{
		backScene = scene;

		if( !isBackKey ){
			isBackKey = true;
			//Interstitialをバックキー時に表示する仕様なら下記のように判定処理
			if (Admob_ins != null && Admob_ins.IsLoaded ()) {
				mydebug("ADMOB INS load!");

				//何回かに一回
				int cnt = PlayerPrefs.GetInt("CyberaAdEndCounter", 0);
				cnt++;
				if( cnt <= 7 ){
					PlayerPrefs.SetInt("CyberaAdEndCounter", cnt);
				}else if( UnityEngine.Random.Range(0, 3) == 0 ){
					Admob_ins.Show ();
					return;
				}

			} else {
				mydebug("ADMOB INS No load...");
			}
		}
		BackKeyEnd();
	}

	public void BackKeyEnd()
	{
		// Hides and removes the current banner, then hands backScene and 0.5f to FadeManager's
		// LoadLevel.
		AdEnd();
		SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel (backScene, 0.5f);
	}

	//DEBUG
	private void mydebug( string s )
	{
		if( isTest ){
			Debug.Log("ATAD: "+ s );
		}
	}
}
