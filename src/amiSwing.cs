/*
 * Plays a one-shot swing of the hand and ami objects as a Status state machine advanced in Update.
 * Swing arms it and is refused while a swing is running. Then the hand grows in over 0.25 s, hand
 * and ami turn toward their target rotations over 0.5 s, memCon.catchCheck(memPos) is called, and
 * the hand shrinks over 0.15 s before initPos resets everything. A left swing is made by mirroring
 * lrChanger.
 */
using UnityEngine;

public class amiSwing : MonoBehaviour {
	public GameObject lrChanger;
	public GameObject hand,ami;
	Quaternion handQue,amiQue;
	Quaternion handQueBase,amiQueBase;
	Quaternion handQueBase2,amiQueBase2;
	Vector3 Vector3L = new Vector3(-1f,1f,1f);
	int Status = 0;

	controller04 memCon;
	int memPos;

	void Start(){
		//ここで置いてあるベーススクリプトの値を
		handQueBase = hand.transform.localRotation;
		amiQueBase = ami.transform.localRotation;

		handQueBase2 = Quaternion.Euler(handQueBase.eulerAngles.x,-73f,handQueBase.eulerAngles.z);
		amiQueBase2 = Quaternion.Euler(amiQueBase.eulerAngles.x,-25f,25f);
		
		initPos();
	}
	private void initPos(){
		ami.transform.localRotation = amiQueBase;
		hand.transform.localRotation = handQueBase;
		hand.transform.localScale = Vector3.zero;
		lrChanger.transform.localScale = Vector3.one;
		
		tm = 0f;
		Status = 0;
	}
	public bool Swing(controller04 _memCon,int _memPos,bool isRight){
		// A busy swing returns false, and the memCon and memPos stored by the running swing stay
		// unchanged.
		if(Status!=0){
			return false;
		}
		
		memCon = _memCon;
		memPos = _memPos;
		
		initPos();
		if(isRight){
			lrChanger.transform.localScale = Vector3.one;
		}else{
			// Vector3L has X = -1, which mirrors everything under lrChanger for a left swing.
			lrChanger.transform.localScale = Vector3L;
		}
		Status=10;
		return true;
	}

	private float tm;
	void Update () {
		switch(Status){
		case 0:
			break;
		case 10:
		{
			// tm is phase progress, and dividing by 0.25 makes it reach 1 after 0.25 s (about 15
			// frames at 60 fps). Lerp clamps any overshoot, and subtracting 1 carries the leftover
			// into the next phase.
			tm += Time.deltaTime / 0.25f;
			hand.transform.localScale = Vector3.Lerp(Vector3.zero,Vector3.one,tm);
			if(tm >= 1.0f){
				tm -= 1.0f;
				Status=20;
			}
		}
			break;
		case 20:
		{
			tm += Time.deltaTime / 0.5f;
			handQue = Quaternion.Lerp(handQueBase,handQueBase2,tm);
			amiQue = Quaternion.Lerp(amiQueBase,amiQueBase2,tm);
			
			hand.transform.localRotation = handQue;
			ami.transform.localRotation = amiQue;
			if(tm >= 1.0f){
				tm -= 1.0f;
				Status=21;
				
				// This runs once per swing, at the end of the turn, with the position given to
				// Swing.
				memCon.catchCheck(memPos);
			}
		}
			break;
		case 21:
		{
			tm += Time.deltaTime / 0.15f;
			hand.transform.localScale = Vector3.Lerp(Vector3.one,Vector3.zero,tm);
			if(tm >= 1.0f){
				tm -= 1.0f;
				Status=99;
			}
		}
		break;
		case 99:
		{
			//ここでミスった時よう
			initPos();
			Status=0;
		}
		break;
		}
	}
}
