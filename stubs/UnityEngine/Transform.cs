// Stand-in for Unity's Transform and RectTransform: a plain hierarchy with local pose and the world
// pose worked out from the parents. RectTransform's values are plain (no layout). Not the engine.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Transform : Component
	{
		Transform parentT;
		internal List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }

		public Vector3 position
		{
			get => parentT is null ? lp : parentT.TransformPoint(lp);
			set => lp = parentT is null ? value : parentT.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentT is null ? lr : parentT.rotation * lr;
			set => lr = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}

		internal Vector3 lossyScale => parentT is null ? ls : Vector3.Scale(parentT.lossyScale, ls);

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		internal Vector3 right => rotation * Vector3.right;

		internal virtual void CopyPose(Transform s) { lp = s.lp; lr = s.lr; ls = s.ls; }

		public Transform parent { get => parentT; set => SetParent(value, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (parentT is null) StandInEngine.roots.Remove(gameObject); else parentT.children.Remove(this);
			parentT = p;
			if (p is null) StandInEngine.roots.Add(gameObject); else p.children.Add(this);
			if (!worldPositionStays) return;
			position = wp;
			rotation = wr;
			Vector3 ps = p is null ? Vector3.one : p.lossyScale;
			ls = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lp + lr * Vector3.Scale(ls, p);
			return parentT is null ? v : parentT.TransformPoint(v);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			if (!(parentT is null)) p = parentT.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(ls.x == 0 ? 0 : v.x / ls.x, ls.y == 0 ? 0 : v.y / ls.y, ls.z == 0 ? 0 : v.z / ls.z);
		}

		public void Rotate(Vector3 axis, float angle) => lr = lr * Quaternion.AngleAxis(angle, axis);

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public Transform FindChild(string name)
		{
			// Only direct children with this exact name here; Unity also accepts a slash path to a
			// deeper child.
			foreach (var c in children) if (c.gameObject.name == name) return c;
			return null;
		}

		public void SetAsLastSibling()
		{
			var list = parentT is null ? null : parentT.children;
			if (list == null) { StandInEngine.roots.Remove(gameObject); StandInEngine.roots.Add(gameObject); return; }
			list.Remove(this);
			list.Add(this);
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
		public Vector2 offsetMin;

		internal override void CopyPose(Transform s)
		{
			base.CopyPose(s);
			var r = (RectTransform)s;
			anchoredPosition = r.anchoredPosition; sizeDelta = r.sizeDelta; offsetMin = r.offsetMin;
		}
	}
}
