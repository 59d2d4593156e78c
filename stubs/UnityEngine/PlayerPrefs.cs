// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in a text file (env PLAYERPREFS, else ./playerprefs.txt).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		/// <summary>
		/// This lock lets any thread make these calls, whereas Unity allows PlayerPrefs only on the
		/// main thread.
		/// </summary>
		static object s_lock = new object();
		static Dictionary<string, object> s_values;
		static string s_strPath;
		static bool s_bDirty;

		static PlayerPrefs()
		{
			AppDomain.CurrentDomain.ProcessExit += delegate { Save(); };
		}

		// Not Unity: drops what is loaded and re-reads the path from PLAYERPREFS on next use.
		public static void Reload()
		{
			lock (s_lock)
			{
				s_values = null;
				s_bDirty = false;
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null)
				{
					s_strPath = Environment.GetEnvironmentVariable("PLAYERPREFS");
					if (string.IsNullOrEmpty(s_strPath))
					{
						s_strPath = "playerprefs.txt";
					}
					s_values = new Dictionary<string, object>();
					if (File.Exists(s_strPath))
					{
						foreach (string strLine in File.ReadAllLines(s_strPath))
						{
							string[] parts = strLine.Split('\t');
							if (parts.Length != 3)
							{
								continue;
							}
							string strValue = Unescape(parts[2]);
							if (parts[0] == "i")
							{
								s_values[Unescape(parts[1])] = int.Parse(strValue, CultureInfo.InvariantCulture);
							}
							else if (parts[0] == "f")
							{
								s_values[Unescape(parts[1])] = float.Parse(strValue, CultureInfo.InvariantCulture);
							}
							else
							{
								s_values[Unescape(parts[1])] = strValue;
							}
						}
					}
				}
				return s_values;
			}
		}

		static object Get(string key)
		{
			lock (s_lock)
			{
				object value;
				return Values.TryGetValue(key, out value) ? value : null;
			}
		}

		static void Set(string key, object value)
		{
			lock (s_lock)
			{
				Values[key] = value;
				s_bDirty = true;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			object value = Get(key);
			return value is int ? (int)value : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object value = Get(key);
			return value is float ? (float)value : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			string value = Get(key) as string;
			return value != null ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value == null ? "" : value);
		}

		public static bool HasKey(string key)
		{
			return Get(key) != null;
		}

		public static void DeleteKey(string key)
		{
			lock (s_lock)
			{
				s_bDirty |= Values.Remove(key);
			}
		}

		public static void DeleteAll()
		{
			lock (s_lock)
			{
				Values.Clear();
				s_bDirty = false;
				File.Delete(s_strPath);
			}
		}

		public static void Save()
		{
			lock (s_lock)
			{
				if (s_values == null || !s_bDirty)
				{
					return;
				}
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, object> pair in s_values)
				{
					string strType = pair.Value is int ? "i" : (pair.Value is float ? "f" : "s");
					string strValue = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture)
						: Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
					sb.Append(strType).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(strValue)).Append('\n');
				}
				File.WriteAllText(s_strPath, sb.ToString());
				s_bDirty = false;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					i++;
					sb.Append(s[i] == 'n' ? '\n' : (s[i] == 'r' ? '\r' : (s[i] == 't' ? '\t' : s[i])));
				}
				else
				{
					sb.Append(s[i]);
				}
			}
			return sb.ToString();
		}
	}
}
