/*
 * Holds references to a tank model's parts, effects and move sound, reports whether the body is on
 * screen, and toggles child particle systems.
 */
using UnityEngine;
using Utils;

namespace LevelObjects
{
	public class TankView : MonoBehaviour
	{
		public Transform m_cannon;
		public Transform m_body;
		public Renderer m_bodyRenderer;
		public Transform m_bulletSpawn;
			
		public AudioClip m_audioMove;

		public Transform m_addBulletEffect;
		public Transform m_deathEffect;
	
		private Renderer m_viewRenderer;

		public bool IsVisible
		{
			get 
			{

				// False until Start has cached the body renderer, or if the body has none.
				if(m_viewRenderer == null)
					return false;
				return m_viewRenderer.isVisible;
			}
		}

		void Start()
		{
			m_viewRenderer = m_body.GetComponent<Renderer>();
		}

		public void EnableParticles(bool bEnable)
		{
			// Only direct children are checked.
			for (int i = 0; i < this.transform.childCount; ++i)
			{ 
				ParticleSystem ps = this.transform.GetChild(i).GetComponent<ParticleSystem>();
				if (ps != null)
				{
					ps.gameObject.SetActive(bEnable);
				}
			}
		}
	}
}
