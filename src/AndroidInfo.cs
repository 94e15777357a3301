/*
 * Gathers screen, canvas, orthographic-camera and ad-banner measurements into a ScreenInfo, keeps
 * sound and handle-display settings in PlayerPrefs, and parses comma-separated grid strings into
 * arrays. makeScreenInfo calls getAdSize, which reads the Android display density. It uses the ad
 * height that comes back in two ways: converted into canvas units, and to raise the bottom edge of
 * the usable world area.
 */
using UnityEngine;
using UnityEngine.EventSystems;

//スケーリングに関連する情報
public class AndroidInfo{
	public const float PI2 = 2f * Mathf.PI;

	/// <summary>
	/// 画面比率情報
	/// </summary>
	public class ScreenInfo{
		/// <summary>
		/// メインカメラ
		/// </summary>
		public Camera cam;
		/// <summary>
		/// Canvas
		/// </summary>
		public Canvas cnv;
		/// <summary>
		/// 画面幅(pixel
		/// </summary>
		public int scrW;
		/// <summary>
		/// 画面高さ(pixel
		/// </summary>
		public int scrH;
		/// <summary>
		/// 画面の横幅/画面の高さ
		/// </summary>
		public float WperH;
		/// <summary>
		/// Canvas幅サイズ
		/// </summary>
		public float cnvW;
		/// <summary>
		/// Canvas高さサイズ
		/// </summary>
		public float cnvH;
		/// <summary>
		/// 広告サイズ
		/// </summary>
		public float AdSize;
		/// <summary>
		/// AdSize converted from pixels to canvas units; 195 pixels on a 1920-pixel screen with
		/// cnvH 1280 gives 130.
		/// </summary>
		public float AdSize2;
		/// <summary>
		/// Banner-only height in canvas units, 150 pixels giving 100 in that example.
		/// </summary>
		public float AdSize3;

		/// <summary>
		/// ALTのx幅
		/// </summary>
		public float X3dLen;
		/// <summary>
		/// ALTのy幅
		/// </summary>
		public float Y3dLen;
		/// <summary>
		/// ALTのx半幅
		/// </summary>
		public float X3dLen2;
		/// <summary>
		/// ALTのy半幅
		/// </summary>
		public float Y3dLen2;
		/// <summary>
		/// World-space bounds of the visible area, with minY lifted above the ad.
		/// </summary>
		public float minX;
		public float maxX;
		public float minY;
		public float maxY;

		/// <summary>
		/// サウンドコントローラ
		/// </summary>
		public mainSound csMainSound;

		public bool isJp;
	}

	public static ScreenInfo makeScreenInfo(Camera cam,Canvas cnv,mainSound csMainSound){
		ScreenInfo scrInfo = new ScreenInfo();
		scrInfo.cam = cam;
		scrInfo.cnv = cnv;
		scrInfo.csMainSound = csMainSound;

		//画面サイズ
		scrInfo.scrW = Screen.width;
		scrInfo.scrH = Screen.height;
		// Used below to derive the horizontal world extent from the vertical one.
		scrInfo.WperH = (float)scrInfo.scrW / (float)scrInfo.scrH;

		//uiサイズ
		RectTransform rt = cnv.GetComponent<RectTransform>();
		scrInfo.cnvW = rt.sizeDelta.x;
		scrInfo.cnvH = rt.sizeDelta.y;

		//広告サイズ
		float adBannerOnly;
		// Pixels; the banner-only height comes back through adBannerOnly.
		scrInfo.AdSize = getAdSize(out adBannerOnly);
		scrInfo.AdSize2 = scrInfo.cnvH * (scrInfo.AdSize / Screen.height);
		scrInfo.AdSize3 = scrInfo.cnvH * (adBannerOnly / Screen.height);

		//言語
		scrInfo.isJp = (Application.systemLanguage.ToString() == "Japanese")?true:false;

		//表示範囲
		scrInfo.Y3dLen = cam.orthographicSize * 2f;
		// Orthographic size is half the visible height, so size 5 with WperH 0.5625 gives an area
		// 10 high and 5.625 wide.
		scrInfo.X3dLen = scrInfo.Y3dLen * scrInfo.WperH;
		scrInfo.Y3dLen2 = scrInfo.Y3dLen / 2f;
		scrInfo.X3dLen2 = scrInfo.X3dLen / 2f;
		scrInfo.minX = -scrInfo.X3dLen2;
		scrInfo.maxX = scrInfo.X3dLen2;
		// Raises the bottom edge by the ad's share of the screen height: -5 + 10 * 195 / 1920 =
		// -3.984375.
		scrInfo.minY = -scrInfo.Y3dLen2+scrInfo.Y3dLen*(scrInfo.AdSize/Screen.height);
		scrInfo.maxY = scrInfo.Y3dLen2;

		return scrInfo;
	}


	public static bool isJapanLang(){
		return (Application.systemLanguage.ToString()=="Japanese")?true:false;
	}
	//--- SeBgm
	public static int getSe(){
		// Returns 0 when the key was never saved.
		return PlayerPrefs.GetInt("TERU36SE",0);
	}
	public static void setSe(int v){
		PlayerPrefs.SetInt("TERU36SE",v);
		PlayerPrefs.Save();
	}
	public static int getBgm(){
		return PlayerPrefs.GetInt("TERU36BGM",0);
	}
	public static void setBgm(int v){
		PlayerPrefs.SetInt("TERU36BGM",v);
		PlayerPrefs.Save();
	}
	//ハンドル表示タイプ
	public static int getHandleShowType(){
		return PlayerPrefs.GetInt("TERU36HST",0);
	}
	public static void setHandleShowType(int v){
		PlayerPrefs.SetInt("TERU36HST",v);
		PlayerPrefs.Save();
	}

	//--- 引数で取得した文字列から値を読み取る
	public static void makeArgsData(out int[,] roadData,out int[,] roadDataDeg,out int[,] objData,string RDATA,string ODATA){
		//-------------
		//データ初期化
		//-------------
		//路線データ
		roadData = new int[7,7];
		roadDataDeg = new int[7,7];
		//オブジェクトデータ
		objData = new int[8,8];
		//未設置値を-1で埋める
		for(int y=0;y<7;y++){
			for(int x=0;x<7;x++){
				roadData[x,y] = -1;
				roadDataDeg[x,y] = -1;
			}
		}
		for(int y=0;y<8;y++){
			for(int x=0;x<8;x++){
				objData[x,y] = -1;
			}
		}



		//--- 路線 ----------
		string []rs = RDATA.Split(","[0]);
		// Entries fill the 7x7 grid row by row, entry i going to x = i % 7, y = i / 7; entries
		// past the 49th fail the bounds check and are ignored.
		for(int i=0;i<rs.Length;i++){
			int x = i % 7;
			int y = i / 7;
			if(x>=0 && x < 7 && y >=0 && y<7){
				// Empty entries, as from an empty RDATA, keep the cell at -1; a non-numeric entry
				// makes int.Parse throw.
				if(rs[i]==null || rs[i].Length == 0 || rs[i].CompareTo(string.Empty)==0)continue;
				int d = int.Parse(rs[i]);
				if(d!=-1){
					// Each value packs a type and an angle: 2090 gives type 2 and angle 90.
					roadData[x,y] = d / 1000;
					roadDataDeg[x,y] = d % 1000;
				}
			}
		}
		//--- オブジェクト ----------
		string []os = ODATA.Split(","[0]);
		// Same row-major placement on an 8x8 grid, with the value stored unchanged.
		for(int i=0;i<os.Length;i++){
			int x = i % 8;
			int y = i / 8;
			if(x>=0 && x < 8 && y >=0 && y<8){
				if(os[i]==null || os[i].Length == 0 || os[i].CompareTo(string.Empty)==0)continue;
				int d = int.Parse(os[i]);
				if(d!=-1){
					objData[x,y] = d;
				}
			}
		}
	}


	//Screen.heightとadMobBanner(top,center)のY位置の差分を得る
	static float getAdSize(out float adBannerOnly){
		float v = 65f;
		adBannerOnly = 50f;

		float afDensity = 1f;
		// Reads DisplayMetrics.density, pixels per dp, from the current activity's default display
		// through JNI.
		using (AndroidJavaClass cUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaClass cMetrics = new AndroidJavaClass("android.util.DisplayMetrics"))
		using (AndroidJavaObject oMetrics = new AndroidJavaObject("android.util.DisplayMetrics"))
		using (AndroidJavaObject oActivity = cUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
		using (AndroidJavaObject oWindowManager = oActivity.Call<AndroidJavaObject>("getWindowManager"))
		using (AndroidJavaObject oDisplay = oWindowManager.Call<AndroidJavaObject>("getDefaultDisplay")) {
			oDisplay.Call("getMetrics", oMetrics);
			afDensity = oMetrics.Get<float>("density");
		}



		// Shorter and longer side in dp, so orientation does not change the result.
		float vMin = Mathf.Min(Screen.width / afDensity, Screen.height / afDensity);
		float vMax = Mathf.Max(Screen.width / afDensity, Screen.height / afDensity);
		// At least 480x640 dp gives 110 dp with a 90 dp banner, otherwise 65 and 50; 1080x1920
		// pixels at density 3 is 360x640 dp, giving 195 and 150 pixels.
		if(vMin >= 720 && vMax >= 960){
			v = afDensity * 110f;
			adBannerOnly = afDensity * 90f;
		}else if(vMin >= 480 && vMax >= 640){
			v = afDensity * 110f;
			adBannerOnly = afDensity * 90f;
		}else{
			v = afDensity * 65f;
			adBannerOnly = afDensity * 50f;
		}

		return v;
	}
}
