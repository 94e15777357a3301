// Stand-in for Unity's UI (UnityEngine.UI and UnityEngine.EventSystems): images and texts keep their
// values; pointer events are delivered by the host. Nothing is drawn. Not the engine.
namespace UnityEngine.UI
{
	public sealed class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public sealed class Text : Behaviour
	{
		public string text = "";
	}
}

namespace UnityEngine.EventSystems
{
	public sealed class PointerEventData { }
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}
