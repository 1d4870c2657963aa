// Stand-in for Unity's engine: Transform (hierarchy, local and world position, rotation and scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform par;
		internal List<Transform> kids = new List<Transform>();

		internal Transform () {}

		public Transform parent {
			get { return par; }
			set {
				if (ReferenceEquals(value, par)) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				SetParentRaw(value);
				position = p;
				rotation = r;
				ls = Div(s, par == null ? Vector3.one : par.lossyScale);
				Engine.Refresh(go);
			}
		}
		internal void SetParentRaw (Transform p) {
			if (par != null) par.kids.Remove(this);
			par = p;
			if (p != null) p.kids.Add(this);
		}
		// Component-wise; a zero scale leaves the component as it is.
		static Vector3 Div (Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z); }

		public int childCount { get { return kids.Count; } }
		public IEnumerator GetEnumerator () { return kids.ToArray().GetEnumerator(); }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		/// <summary>
		/// Multiplies scales along the parent chain component by component and ignores rotation,
		/// whereas Unity's lossyScale also reflects rotated parents.
		/// </summary>
		public Vector3 lossyScale { get { return par == null ? ls : Vector3.Scale(par.lossyScale, ls); } }
		public Vector3 position {
			get { return par == null ? lp : par.TransformPoint(lp); }
			set { lp = par == null ? value : par.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return par == null ? lr : par.rotation * lr; }
			set { lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 TransformPoint (Vector3 p) {
			Vector3 v = lr * Vector3.Scale(ls, p) + lp;
			return par == null ? v : par.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint (Vector3 p) {
			if (par != null) p = par.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(lr) * (p - lp), ls);
		}

		public void Rotate (Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate (Vector3 axis, float angle, Space relativeTo) {
			if (relativeTo == Space.Self) lr = lr * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
	}
}
