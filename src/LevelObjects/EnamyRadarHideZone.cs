/*
 * Makes its box collider a trigger on start, hides any ItemView entering it from the radar and
 * shows it again on exit; colliders without an ItemView on the same object are ignored.
 */
using UnityEngine;

namespace LevelObjects
{
	[RequireComponent(typeof(BoxCollider))]
	public class EnamyRadarHideZone : MonoBehaviour 
	{
		void Start () 
		{
		 	BoxCollider thisCol = GetComponent<BoxCollider>();
			thisCol.isTrigger = true;
		}
		
		void OnTriggerEnter(Collider col)
		{
			ItemView itemView = col.GetComponent<ItemView>();
			
			if(itemView == null)
				return;
			
			itemView.HideFromRadar(true);
		}
		
		void OnTriggerExit(Collider col)
		{
			ItemView itemView = col.GetComponent<ItemView>();
			
			if(itemView == null)
				return;
			
			itemView.HideFromRadar(false);
		}
	}
}
