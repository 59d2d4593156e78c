/*
 * Tells the game that world loading is complete as soon as it starts, then destroys its own
 * object.
 */
using UnityEngine;

namespace LevelObjects
{
	public class EnterToWorldListener : MonoBehaviour 
	{
		void Start () 
		{
			Core.Game.Instance.OnLoadingWorldComplite();
			EntryPoint.AppEntry.DestroyGameObject(this.gameObject);
		}
	}
}
