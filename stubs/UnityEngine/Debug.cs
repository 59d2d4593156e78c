// Stand-in for the Unity engine (UnityEngine): Debug writes each message as a line to standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Write("", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
		}

		static void Write(string strPrefix, object message)
		{
			Console.Out.WriteLine(strPrefix + (message == null ? "Null" : message.ToString()));
			Console.Out.Flush();
		}
	}
}
