/*
 * Holds two Text arrays for leaderboard names and points; Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using MMO.Client.Unity.Items;
using StaticData;

namespace UI 
{
	public class Top10 : MonoBehaviour 
	{
		public Text[]				m_names;
		public Text[]				m_points;

		void Start () 
		{
			
		}

		void Update () 
		{
		}
	}
}
