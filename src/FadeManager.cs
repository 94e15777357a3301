/*
 * Keeps one persistent object that fades the screen to black, loads a scene, then fades back in,
 * drawing a full-screen texture from OnGUI while a fade runs. LoadLevel ignores requests while a
 * fade is in progress.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;



public class FadeManager : SingletonMonoBehaviour<FadeManager> {
	//フェード黒テクスチャ
	private Texture2D blackTexture= null;
	//アルファ値
	private float fadeAlpha = 0f;
	//フェード中ならtrue
	private bool isFading = false;

	public void Awake () {
		// Removes this component when another instance already holds the singleton.
		if (this != Instance) {
			Destroy (this);
			return;
		}

		DontDestroyOnLoad (this.gameObject);
		//テクスチャを生成して白をセットする
		blackTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		blackTexture.SetPixel (0, 0, Color.white);
		blackTexture.Apply ();
	}

	public void OnGUI(){
		if (isFading) {
			// The white pixel is tinted black by GUI.color, with fadeAlpha as its opacity.
			GUI.color = new Color (0, 0, 0, fadeAlpha);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), blackTexture); 
		}
	}

	public void LoadLevel(string scene,float interval){
		if (isFading)
			return;
		StartCoroutine (TransScene (scene, interval));
	}

	/// シーン切替のコルーチン
	private IEnumerator TransScene(string scene, float interval) {
		//だんだん暗く
		isFading = true;
		float time = 0f;
		while (time <= interval) {
			// Alpha rises from 0 to 1 over interval seconds of frame time.
			fadeAlpha = Mathf.Lerp (0f, 1f, time / interval);
			time += Time.deltaTime;
			yield return 0;
		}
		//暗転してシーン切替
		Application.LoadLevel(scene);
		//しだいに明るく
		time = 0f;
		while (time <= interval) {
			fadeAlpha = Mathf.Lerp (1f, 0f, time / interval);
			time += Time.deltaTime;
			yield return 0;
		}
		isFading = false;
	}
}
