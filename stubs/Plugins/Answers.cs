// Stand-in for the Fabric Answers plug-in (Fabric.Answers): analytics events written to the log.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Answers
{
	/// <summary>
	/// Only logs; the real plug-in reports to Fabric's service.
	/// </summary>
	public static class Answers
	{
		public static void LogPurchase(decimal? price, string currency, bool? success, string itemName, string itemType, string itemId, Dictionary<string, object> customAttributes)
		{
			Debug.Log("Answers purchase: price=" + price + " currency=" + currency + " success=" + success + " name=" + itemName + " type=" + itemType + " id=" + itemId + Format(customAttributes));
		}

		public static void LogCustom(string eventName, Dictionary<string, object> customAttributes)
		{
			Debug.Log("Answers event: " + eventName + Format(customAttributes));
		}

		static string Format(Dictionary<string, object> attributes)
		{
			string s = "";
			if (attributes != null)
			{
				foreach (KeyValuePair<string, object> pair in attributes)
				{
					s += " " + pair.Key + "=" + pair.Value;
				}
			}
			return s;
		}
	}
}
