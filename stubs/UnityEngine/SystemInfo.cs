// Stand-in for the Unity engine (UnityEngine): SystemInfo read from this machine.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Not Unity: copies old's game object, local values and child list into this transform, swaps
	/// it into old's slot in the parent's list and repoints each child's parent.
	/// </summary>
	public static class SystemInfo
	{
		static string s_strId;

		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_strId == null)
				{
					string strSeed = ReadFirstLine("/etc/machine-id");
					if (strSeed == null)
					{
						strSeed = Environment.MachineName;
					}
					s_strId = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(strSeed))).ToLowerInvariant();
				}
				return s_strId;
			}
		}

		public static string deviceModel
		{
			get
			{
				string strModel = ReadFirstLine("/sys/devices/virtual/dmi/id/product_name");
				return strModel != null ? strModel : Environment.MachineName + " (" + RuntimeInformation.OSArchitecture + ")";
			}
		}

		public static int systemMemorySize
		{
			get
			{
				string strLine = ReadFirstLine("/proc/meminfo");
				long lKb;
				if (strLine != null && long.TryParse(strLine.Replace("MemTotal:", "").Replace("kB", "").Trim(), out lKb))
				{
					return (int)(lKb / 1024);
				}
				return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
			}
		}

		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription + (Environment.Is64BitOperatingSystem ? " 64bit" : " 32bit"); }
		}

		static string ReadFirstLine(string strPath)
		{
			try
			{
				foreach (string strLine in File.ReadLines(strPath))
				{
					return strLine.Trim().Length > 0 ? strLine.Trim() : null;
				}
			}
			catch (Exception)
			{
			}
			return null;
		}
	}
}
