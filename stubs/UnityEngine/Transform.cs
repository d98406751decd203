// Stand-in for UnityEngine.Transform (replaces the Unity engine's native transform): a real hierarchy with local and world pose.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
		internal Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
		internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParentInternal(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		internal void SetParentInternal(Transform newParent, bool worldPositionStays)
		{
			if ((object)newParent == (object)m_Parent) return;
			for (Transform p = newParent; p != null; p = p.m_Parent)
				if ((object)p == this)
				{
					Debug.LogError("Cannot make a transform a child of itself or of its own children.");
					return;
				}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = newParent;
			if (newParent != null) newParent.m_Children.Add(this);
			// A part put under a prefab asset belongs to the asset, as the editor builds a prefab.
			if (newParent != null && newParent.gameObject.m_IsAsset && !gameObject.m_IsAsset) PlayerLoop.MakeAsset(gameObject);
			if (worldPositionStays && !m_Destroyed)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = newParent != null ? newParent.lossyScale : new Vector3(1f, 1f, 1f);
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}

		public int childCount { get { return m_Children.Count; } }
		public int GetChildCount() { return m_Children.Count; }
		public Transform GetChild(int index) { return m_Children[index]; }

		public void DetachChildren()
		{
			foreach (Transform child in m_Children.ToArray()) child.parent = null;
		}

		public Transform Find(string name)
		{
			if (name == null) return null;
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.m_Children)
					if (child.m_GameObject.m_Name == part) { next = child; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}

		// ---- local pose ----

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = Normalize(value); } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		// ---- world pose ----

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = m_Parent == null ? value : Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// Multiplies scales axis by axis and ignores rotation between levels; Unity takes rotation
		/// into account, so under a rotated, non-uniformly scaled parent the two give different
		/// results.
		/// </summary>
		public Vector3 lossyScale
		{
			get
			{
				if (m_Parent == null) return m_LocalScale;
				Vector3 p = m_Parent.lossyScale;
				return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
			}
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 scaled = new Vector3(position.x * m_LocalScale.x, position.y * m_LocalScale.y, position.z * m_LocalScale.z);
			Vector3 r = RotateVector(m_LocalRotation, scaled);
			Vector3 local = new Vector3(r.x + m_LocalPosition.x, r.y + m_LocalPosition.y, r.z + m_LocalPosition.z);
			return m_Parent == null ? local : m_Parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
			Vector3 d = new Vector3(p.x - m_LocalPosition.x, p.y - m_LocalPosition.y, p.z - m_LocalPosition.z);
			Vector3 r = RotateVector(Inverse(m_LocalRotation), d);
			return new Vector3(Div(r.x, m_LocalScale.x), Div(r.y, m_LocalScale.y), Div(r.z, m_LocalScale.z));
		}

		public Vector3 TransformDirection(Vector3 direction) { return RotateVector(rotation, direction); }

		public void Translate(float x, float y, float z)
		{
			Vector3 d = TransformDirection(new Vector3(x, y, z));
			Vector3 p = position;
			position = new Vector3(p.x + d.x, p.y + d.y, p.z + d.z);
		}

		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = m_LocalRotation * Quaternion.Euler(eulerAngles);
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Vector3 o = TransformPoint(new Vector3(0f, 0f, 0f));
				Vector3 ax = Sub(TransformPoint(new Vector3(1f, 0f, 0f)), o);
				Vector3 ay = Sub(TransformPoint(new Vector3(0f, 1f, 0f)), o);
				Vector3 az = Sub(TransformPoint(new Vector3(0f, 0f, 1f)), o);
				return Columns(ax, ay, az, o);
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Vector3 o = InverseTransformPoint(new Vector3(0f, 0f, 0f));
				Vector3 ax = Sub(InverseTransformPoint(new Vector3(1f, 0f, 0f)), o);
				Vector3 ay = Sub(InverseTransformPoint(new Vector3(0f, 1f, 0f)), o);
				Vector3 az = Sub(InverseTransformPoint(new Vector3(0f, 0f, 1f)), o);
				return Columns(ax, ay, az, o);
			}
		}

		// ---- math helpers (kept here so the transform needs only the basic vector and quaternion members) ----

		static Matrix4x4 Columns(Vector3 ax, Vector3 ay, Vector3 az, Vector3 o)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = ax.x; m.m10 = ax.y; m.m20 = ax.z; m.m30 = 0f;
			m.m01 = ay.x; m.m11 = ay.y; m.m21 = ay.z; m.m31 = 0f;
			m.m02 = az.x; m.m12 = az.y; m.m22 = az.z; m.m32 = 0f;
			m.m03 = o.x; m.m13 = o.y; m.m23 = o.z; m.m33 = 1f;
			return m;
		}

		static Vector3 Sub(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		static Quaternion Normalize(Quaternion q)
		{
			float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (n < 1e-12f) return new Quaternion(0f, 0f, 0f, 1f);
			if (Math.Abs(n - 1f) < 1e-6f) return q;
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		internal static Vector3 RotateVector(Quaternion q, Vector3 v)
		{
			// v' = v + 2w(u x v) + 2(u x (u x v)), u = (x, y, z)
			float tx = 2f * (q.y * v.z - q.z * v.y);
			float ty = 2f * (q.z * v.x - q.x * v.z);
			float tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}
	}
}
