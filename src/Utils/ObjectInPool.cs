using UnityEngine;
using System.Collections;

namespace Utils
{
	public class ObjectInPool : MonoBehaviour
	{
		//true when taken from the pool, false when returned to it
		public System.Action<bool> onAwake;

		public bool IsUsed { get; private set; }

		public void Take()
		{
			IsUsed = true;
			gameObject.SetActive(true);
			if(onAwake != null)
			{
				onAwake(true);
			}
		}

		//back to the pool after fSeconds
		public void SetNoUse(float fSeconds)
		{
			if(fSeconds > 0 && gameObject.activeInHierarchy)
			{
				StartCoroutine(NoUseDelay(fSeconds));
			}
			else
			{
				Release();
			}
		}

		IEnumerator NoUseDelay(float fSeconds)
		{
			yield return new WaitForSeconds(fSeconds);
			Release();
		}

		void Release()
		{
			if(!IsUsed)
				return;

			IsUsed = false;
			if(onAwake != null)
			{
				onAwake(false);
			}
			gameObject.SetActive(false);
		}
	}
}
