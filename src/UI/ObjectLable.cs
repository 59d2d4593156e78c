/*
 * A screen-space name and health label that follows a world Transform each frame. It destroys
 * itself once the anchor is gone, hides its parts while the anchor's object is inactive, and
 * colors both parts green or red for friend or enemy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class ObjectLable : MonoBehaviour
	{
		public Text		m_name;
		public Image	m_hp;
		public Color	m_friendColor = Color.green;
		public Color	m_enemyColor = Color.red;

		public Transform Anchore { get; set; }

		public bool IsEnemy
		{
			set
			{
				Color c = value ? m_enemyColor : m_friendColor;
				m_name.color = c;
				m_hp.color = c;
			}
		}

		/// <summary>
		/// fProgress is the fill fraction; Unity's Image clamps fillAmount to 0..1.
		/// </summary>
		public void SetHpProgress(float fProgress)
		{
			m_hp.fillAmount = fProgress;
		}

		void LateUpdate()
		{
			if(Anchore == null)
			{
				Destroy(gameObject);
				return;
			}

			// a hidden tank takes its label with it
			bool bShow = Anchore.gameObject.activeInHierarchy;
			m_name.gameObject.SetActive(bShow);
			m_hp.gameObject.SetActive(bShow);

			if(Camera.main != null)
			{
				transform.position = Camera.main.WorldToScreenPoint(Anchore.position);
			}
		}
	}
}
