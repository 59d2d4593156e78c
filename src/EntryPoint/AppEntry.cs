/*
 * Keeps one persistent entry object that, in each LateUpdate, pumps the reception client and the
 * network game when one exists. A later copy destroys itself in Awake. DestroyGameObject is the
 * shared teardown: pooled objects are marked unused after the delay, and others are destroyed.
 */
using UnityEngine;

namespace EntryPoint
{
	public class AppEntry : MonoBehaviour
	{
		private static AppEntry s_instance;

		void Awake()
		{
			if(s_instance != null)
			{
				Destroy(gameObject);
				return;
			}
			s_instance = this;
			DontDestroyOnLoad(gameObject);
		}

		void LateUpdate()
		{
			Reseption.RcClient.Instance.OnUpdate();
			if(Core.Game.Instance.NetGame != null)
			{
				Core.Game.Instance.NetGame.Update();
			}
		}

		public static void DestroyGameObject(GameObject go, float fDelay = 0)
		{
			Utils.ObjectInPool poolObj = go.GetComponent<Utils.ObjectInPool>();
			if(poolObj != null)
			{
				poolObj.SetNoUse(fDelay);
			}
			else
			{
				Destroy(go, fDelay);
			}
		}
	}
}
