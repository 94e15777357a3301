/*
 * Forwards uGUI pointer down, drag and up events on this object to call_PushBtn with SendMessage,
 * passing Input.mousePosition rather than the event's own position. When useOrgMethod is set and
 * the matching name is non-empty, that method name is used; otherwise the fixed names MDown, MDrag
 * and MOver are used.
 */
using UnityEngine;
using UnityEngine.EventSystems;

//UIのonPressを取得するためのタッチイベントを継承
public class inputter : MonoBehaviour, IPointerDownHandler, IEventSystemHandler,IPointerUpHandler,IDragHandler{

	//呼び出し先GameObject
	public GameObject call_PushBtn;
	//通常のメソッド(MOUSE系UNITYオリジナル）を呼び出すかどうか
	public bool useOrgMethod = false;
	//TouchBeginで呼び出すメソッド名
	public string orgMethod_Down = null;
	//TouchOverで呼び出すメソッド名
	public string orgMethod_Drag = null;
	//TouchEndで呼び出すメソッド名
	public string orgMethod_Over = null;



	/// <summary>
	/// UI押下開始
	/// </summary>
	public void OnPointerDown(PointerEventData eventData){
		//使用メソッド
		if(useOrgMethod && orgMethod_Down!=null && orgMethod_Down.Length>0){
			// SendMessage logs an error if call_PushBtn has no method with this name.
			call_PushBtn.SendMessage(orgMethod_Down,Input.mousePosition);
		}else{
			call_PushBtn.SendMessage("MDown",Input.mousePosition);
		}
	}

	/// <summary>
	/// UI押下中のドラッグ
	/// </summary>
	public void OnDrag(PointerEventData eventData){
		//使用メソッド
		if(useOrgMethod && orgMethod_Drag!=null && orgMethod_Drag.Length >0){
			call_PushBtn.SendMessage(orgMethod_Drag,Input.mousePosition);
		}else{
			call_PushBtn.SendMessage("MDrag",Input.mousePosition);
		}
	}

	/// <summary>
	/// UIの押下終了
	/// </summary>
	public void OnPointerUp(PointerEventData eventData){
		//使用メソッド
		if(useOrgMethod && orgMethod_Over!=null && orgMethod_Over.Length >0){
			call_PushBtn.SendMessage(orgMethod_Over,Input.mousePosition);
		}else{
			// orgMethod_Over is the name used on release.
			call_PushBtn.SendMessage("MOver",Input.mousePosition);
		}
	}
}
