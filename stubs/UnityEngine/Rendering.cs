// Stand-in for the Unity engine (UnityEngine): camera, renderers, materials, particles, audio, quality and canvas (no drawing, no sound).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineHost.s_objects)
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy)
						continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled)
						return c;
				}
				return null;
			}
		}

		float TanHalf()
		{
			return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float fAspect = (float)Screen.width / Screen.height;
			float x = (position.x / Screen.width * 2 - 1) * TanHalf() * fAspect;
			float y = (position.y / Screen.height * 2 - 1) * TanHalf();
			// Unity starts this ray on the near clip plane; here it starts at the camera position
			// itself.
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = Math.Abs(v.z) < 1e-6f ? 1e-6f : v.z;
			float fAspect = (float)Screen.width / Screen.height;
			float x = (v.x / (z * TanHalf() * fAspect) + 1) * 0.5f * Screen.width;
			float y = (v.y / (z * TanHalf()) + 1) * 0.5f * Screen.height;
			return new Vector3(x, y, v.z);
		}
	}

	public class Material : Object
	{
		Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

		public Vector2 GetTextureOffset(string name)
		{
			Vector2 v;
			return m_offsets.TryGetValue(name, out v) ? v : Vector2.zero;
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			m_offsets[name] = value;
		}
	}

	public class Renderer : Component
	{
		Material[] m_materials;

		public bool enabled { get; set; } = true;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		public Material[] materials
		{
			get
			{
				// Unity's materials getter returns instantiated copies; this one returns the
				// stored array and the same Material objects each time.
				if (m_materials == null)
					m_materials = new Material[] { new Material() };
				return m_materials;
			}
			set { m_materials = value; }
		}

		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { m_materials = new Material[] { value }; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			// isPlaying stays true until Stop is called, whereas Unity clears it when the clip
			// finishes.
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
	}

	public static class QualitySettings
	{
		static int s_iLevel = 1;

		public static int GetQualityLevel()
		{
			return s_iLevel;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
		{
			s_iLevel = index;
		}
	}

	public static class RenderSettings
	{
		public static Color ambientGroundColor { get; set; } = Color.white;
	}

	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1;
	}
}
