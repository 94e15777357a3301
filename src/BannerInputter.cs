/*
 * Turns a press and release into a click when the pointer stays nearly still, then sends
 * methodName to callObject. Nothing happens while interactable is false.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BannerInputter : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
	/// <summary>
	/// 操作可能なオブジェクト
	/// </summary>
	public bool interactable;

	/// <summary>
	/// 呼び出すオブジェクト
	/// </summary>
	public GameObject callObject;

	/// <summary>
	/// 呼び出すメソッド
	/// </summary>
	public string methodName;

	//位置比較用
	private Vector3 mousePos;
	//移動距離
	private float mvLength;

	public void OnPointerDown (PointerEventData eventData) {
		if(!interactable) {
			return;
		}
		mvLength = 0f;
		mousePos = Input.mousePosition;
	}

	public void OnDrag (PointerEventData eventData)
	{
		if(!interactable) {
			return;
		}
		//移動距離を加算していく
		mvLength += Vector3.Distance(mousePos, Input.mousePosition);
	}

	public void OnPointerUp (PointerEventData eventData) {
		if(!interactable) {
			return;
		}
		//移動距離が小さければクリック成功と判断する

		if(mvLength <= 10f ) {
			callObject.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
