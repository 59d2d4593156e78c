/*
 * A plain class carrying one public Transform field, m_unityObject.
 */
using UnityEngine;

namespace Core
{
	public class ItemUserData
	{
		public Transform m_unityObject;
	}
}
