// Stand-in for the Unity engine (UnityEngine): box physics (raycasts, trigger and collision messages), colliders, Rigidbody.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public ContactPoint[] contacts { get; internal set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		internal virtual void GetBox(out Vector3 vMin, out Vector3 vMax)
		{
			vMin = vMax = transform.position;
		}

		/// <summary>
		/// Unlike Unity's colliders, which turn with their transform, this box ignores rotation and
		/// stays aligned to the world axes, with scale applied per axis and made positive.
		/// </summary>
		internal void MakeBox(Vector3 vCenter, Vector3 vSize, out Vector3 vMin, out Vector3 vMax)
		{
			Vector3 vScale = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(vCenter, vScale);
			Vector3 s = Vector3.Scale(vSize, vScale) * 0.5f;
			s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			vMin = c - s;
			vMax = c + s;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override void GetBox(out Vector3 vMin, out Vector3 vMax)
		{
			MakeBox(center, size, out vMin, out vMax);
		}
	}

	public class CharacterController : Collider
	{
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public Vector3 center { get; set; }

		internal override void GetBox(out Vector3 vMin, out Vector3 vMax)
		{
			// Unity's CharacterController is a capsule; here it becomes a box 2 × radius wide and
			// at least 2 × radius tall, so its corners reach further than Unity's shape.
			MakeBox(center, new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2), out vMin, out vMax);
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>
		/// Unity applies MovePosition on the next physics step; this stub sets the position at
		/// once, and MoveRotation below does the same for rotation.
		/// </summary>
		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}

		public void MoveRotation(Quaternion rot)
		{
			transform.rotation = rot;
		}

		public void Sleep()
		{
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
		}
	}

	public static class Physics
	{
		internal class Box
		{
			public Collider m_collider;
			public Vector3 m_vMin;
			public Vector3 m_vMax;
			public bool m_bBody;
		}

		internal class Contact
		{
			public Collider m_a;
			public Collider m_b;
			public bool m_bTrigger;
		}

		internal static Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();

		static List<Box> Boxes()
		{
			List<Box> boxes = new List<Box>();
			foreach (GameObject go in EngineHost.s_objects)
			{
				if (!go.activeInHierarchy)
					continue;
				bool bBody = go.GetComponent<Rigidbody>() != null || go.GetComponent<CharacterController>() != null;
				foreach (Component c in go.m_components)
				{
					Collider col = c as Collider;
					if (col == null || !col.enabled || col.m_bDestroyed)
						continue;
					Box b = new Box();
					b.m_collider = col;
					b.m_bBody = bBody;
					col.GetBox(out b.m_vMin, out b.m_vMax);
					boxes.Add(b);
				}
			}
			return boxes;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5)
		{
			Vector3 d = direction.normalized;
			hitInfo = new RaycastHit();
			float fBest = maxDistance;
			foreach (Box b in Boxes())
			{
				if ((layerMask & (1 << b.m_collider.gameObject.layer)) == 0)
					continue;
				float fNear = 0, fFar = float.PositiveInfinity;
				for (int i = 0; i < 3; i++)
				{
					float o = i == 0 ? origin.x : (i == 1 ? origin.y : origin.z);
					float v = i == 0 ? d.x : (i == 1 ? d.y : d.z);
					float lo = i == 0 ? b.m_vMin.x : (i == 1 ? b.m_vMin.y : b.m_vMin.z);
					float hi = i == 0 ? b.m_vMax.x : (i == 1 ? b.m_vMax.y : b.m_vMax.z);
					if (Math.Abs(v) < 1e-8f)
					{
						if (o < lo || o > hi)
							fNear = float.PositiveInfinity;
						continue;
					}
					float t1 = (lo - o) / v, t2 = (hi - o) / v;
					fNear = Math.Max(fNear, Math.Min(t1, t2));
					fFar = Math.Min(fFar, Math.Max(t1, t2));
				}
				bool bInside = origin.x >= b.m_vMin.x && origin.y >= b.m_vMin.y && origin.z >= b.m_vMin.z
					&& origin.x <= b.m_vMax.x && origin.y <= b.m_vMax.y && origin.z <= b.m_vMax.z;
				if (!bInside && fNear <= fFar && fNear <= fBest)
				{
					fBest = fNear;
					hitInfo.collider = b.m_collider;
					hitInfo.distance = fNear;
					hitInfo.point = origin + d * fNear;
				}
			}
			return hitInfo.collider != null;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		static bool Related(Transform a, Transform b)
		{
			return a.IsChildOf(b) || b.IsChildOf(a);
		}

		internal static void Contacts()
		{
			List<Box> boxes = Boxes();
			Dictionary<long, Contact> now = new Dictionary<long, Contact>();
			foreach (Box a in boxes)
			{
				if (!a.m_bBody)
					continue;
				foreach (Box b in boxes)
				{
					if (a.m_vMin.x >= b.m_vMax.x || b.m_vMin.x >= a.m_vMax.x || a.m_vMin.y >= b.m_vMax.y || b.m_vMin.y >= a.m_vMax.y
						|| a.m_vMin.z >= b.m_vMax.z || b.m_vMin.z >= a.m_vMax.z || Related(a.m_collider.transform, b.m_collider.transform))
						continue;
					Collider c1 = a.m_collider.m_id < b.m_collider.m_id ? a.m_collider : b.m_collider;
					Collider c2 = c1 == a.m_collider ? b.m_collider : a.m_collider;
					long lKey = ((long)c1.m_id << 32) | (uint)c2.m_id;
					if (now.ContainsKey(lKey))
						continue;
					Contact c;
					if (!s_contacts.TryGetValue(lKey, out c))
					{
						c = new Contact();
						c.m_a = c1;
						c.m_b = c2;
						c.m_bTrigger = c1.isTrigger || c2.isTrigger;
						// Unity reports the real contact points; this stub gives a single point at
						// the centre of the overlap of the two boxes.
						Vector3 vMin = new Vector3(Math.Max(a.m_vMin.x, b.m_vMin.x), Math.Max(a.m_vMin.y, b.m_vMin.y), Math.Max(a.m_vMin.z, b.m_vMin.z));
						Vector3 vMax = new Vector3(Math.Min(a.m_vMax.x, b.m_vMax.x), Math.Min(a.m_vMax.y, b.m_vMax.y), Math.Min(a.m_vMax.z, b.m_vMax.z));
						Enter(c, (vMin + vMax) * 0.5f);
					}
					now[lKey] = c;
				}
			}
			// Only trigger pairs get an exit message here; Unity also sends OnCollisionExit when
			// colliding pairs part, and OnTriggerStay and OnCollisionStay while they touch, none
			// of which Contacts sends.
			foreach (KeyValuePair<long, Contact> kv in s_contacts)
			{
				Contact c = kv.Value;
				if (!now.ContainsKey(kv.Key) && c.m_bTrigger && Alive(c.m_a) && Alive(c.m_b))
				{
					Send(c.m_a, "OnTriggerExit", c.m_b);
					Send(c.m_b, "OnTriggerExit", c.m_a);
				}
			}
			s_contacts = now;
		}

		static bool Alive(Collider c)
		{
			return !c.m_bDestroyed && c.enabled && c.gameObject.activeInHierarchy;
		}

		static void Enter(Contact c, Vector3 vPoint)
		{
			if (c.m_bTrigger)
			{
				Send(c.m_a, "OnTriggerEnter", c.m_b);
				Send(c.m_b, "OnTriggerEnter", c.m_a);
				return;
			}
			ContactPoint p = new ContactPoint();
			p.point = vPoint;
			Collision ca = new Collision();
			ca.collider = c.m_b;
			ca.contacts = new ContactPoint[] { p };
			Collision cb = new Collision();
			cb.collider = c.m_a;
			cb.contacts = new ContactPoint[] { p };
			Send(c.m_a, "OnCollisionEnter", ca);
			Send(c.m_b, "OnCollisionEnter", cb);
		}

		static void Send(Collider target, string strMessage, object arg)
		{
			foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
			{
				if (Alive(target) && !mb.m_bDestroyed)
					EngineHost.Call(mb, strMessage, arg);
			}
		}
	}
}
