/*
 * Passes pointer down, drag and pointer up events from the Unity event system to the panel in
 * parPanel as Touch, Drag and Over.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class uguiTouch : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
	public panel parPanel;

	//ポインターが押された時
	public void OnPointerDown( PointerEventData eventData )
	{
		parPanel.Touch( eventData );
	}

	//ドラッグされている時
	public void OnDrag( PointerEventData eventData )
	{
		parPanel.Drag( eventData );
	}

	//ポインターが離れた時
	public void OnPointerUp( PointerEventData eventData )
	{
		parPanel.Over( eventData );
	}
}
