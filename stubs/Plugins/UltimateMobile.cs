// Stand-in for the Ultimate Mobile plug-in (UM_*, SA.Common.Pattern, GooglePlayManager): sign-in, ads and notifications, recorded and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Pattern
{
	public abstract class Singleton<T> where T : class, new()
	{
		static T s_instance;

		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new T();
				}
				return s_instance;
			}
		}
	}
}

public enum UM_ConnectionState { UNDEFINED, CONNECTING, CONNECTED, DISCONNECTED }

public class UM_GameServiceManager : SA.Common.Pattern.Singleton<UM_GameServiceManager>
{
	public static event Action OnPlayerConnected;
	public static event Action OnPlayerDisconnected;
	UM_ConnectionState m_state = UM_ConnectionState.UNDEFINED;

	public UM_ConnectionState ConnectionSate { get { return m_state; } }
	public bool IsConnected { get { return m_state == UM_ConnectionState.CONNECTED; } }

	public void Connect()
	{
		// Connects at once and raises OnPlayerConnected within the same call, whereas the plug-in
		// signs in through the platform's game service, which is asynchronous and can fail.
		m_state = UM_ConnectionState.CONNECTED;
		Debug.Log("UM game service: connected");
		if (OnPlayerConnected != null)
		{
			OnPlayerConnected();
		}
	}
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
	public string currentAccount = "";
}

public static class UM_AdManager
{
	// Not Ultimate Mobile: each call, in order.
	public static List<string> Calls = new List<string>();

	public static void Init()
	{
		Record("Init");
	}

	public static void LoadInterstitialAd()
	{
		Record("LoadInterstitialAd");
	}

	public static void ShowInterstitialAd()
	{
		Record("ShowInterstitialAd");
	}

	static void Record(string strCall)
	{
		Calls.Add(strCall);
		Debug.Log("UM ads: " + strCall);
	}
}

public class UM_NotificationController : SA.Common.Pattern.Singleton<UM_NotificationController>
{
	// Not Ultimate Mobile: the scheduled notifications by id.
	public Dictionary<int, string> Scheduled = new Dictionary<int, string>();
	int m_iLastId;

	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		m_iLastId++;
		Scheduled[m_iLastId] = title + ": " + message + " in " + seconds + " s";
		Debug.Log("UM notification " + m_iLastId + " scheduled: " + Scheduled[m_iLastId]);
		return m_iLastId;
	}

	public void CancelLocalNotification(int id)
	{
		Scheduled.Remove(id);
		Debug.Log("UM notification " + id + " cancelled");
	}
}
