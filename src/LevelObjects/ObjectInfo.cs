/*
 * Pairs a name with a prefab for a Factory entry.
 */
using UnityEngine;

namespace LevelObjects
{
	[System.Serializable]
	public class ObjectInfo
	{
		public string		m_strName;
		public Transform	m_prefab;
	}
}
