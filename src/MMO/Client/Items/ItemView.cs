/*
 * A Unity component holding the network item it shows, which only it and subclasses may set.
 */
using UnityEngine;

namespace MMO.Client.Unity.Items
{
	public class ItemView : MonoBehaviour
	{
		public MMO.Client.Unity.Item Item { get; protected set; }
	}
}
