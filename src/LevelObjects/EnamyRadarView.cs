/*
 * Each time it is enabled, it shows the mesh for 0.5 s, then hides it for 5 s, and repeats
 * forever.
 */
using UnityEngine;
using System.Collections;

namespace LevelObjects
{
	public class EnamyRadarView : MonoBehaviour 
	{

		void OnEnable () 
		{
			StartCoroutine(AnimateView());
		}
		
		IEnumerator AnimateView()
		{
			while(true)
			{
				yield return new WaitForSeconds(0.5f);
				GetComponent<MeshRenderer>().enabled = false;
				yield return new WaitForSeconds(5.0f);
				GetComponent<MeshRenderer>().enabled = true;
			}
		}
	}
}
