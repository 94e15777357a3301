/*
 * Plays sound effects on two AudioSources at a shared volume chosen by the SE level 0 to 3. The
 * level is loaded from PlayerPrefs in Awake and changed through setSound; level 3 also skips
 * playback.
 */
using UnityEngine;

public class mainSound : MonoBehaviour {

	public AudioSource as1;
	public AudioSource as2;
	public AudioClip[] SEs;

	private int isSound;

	void Awake(){
		isSound = AndroidInfo.getSe();
		setVol();
	}
	public void setSound(int s){
		isSound = s;
		setVol();
	}
	private void setVol(){
		float v = 1f;
		switch(isSound){
		case 0:v = 1f;break;
		case 1:v = 0.3f;break;
		case 2:v = 0.05f;break;
		case 3:v = 0f;break;
		}
		as1.volume = v;
		as2.volume = v;
	}



	public void PlaySoundSE(int n){
		if(n >=0 && n < SEs.Length){
			if(isSound == 3)return;
			// Stopping first cuts off the previous effect on as1, while as2 lets effects overlap.
			as1.Stop();
			as1.PlayOneShot(SEs[n]);
		}
	}
	public void PlaySoundSE2(int n){
		if(n >=0 && n < SEs.Length){
			if(isSound == 3)return;
			as2.PlayOneShot(SEs[n]);
		}
	}
	public void StopSoundSE(){
		as1.Stop();
	}
	public void StopSoundSE2(){
		as2.Stop();
	}
}
