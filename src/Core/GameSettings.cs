/*
 * Names the PlayerPrefs keys and the connection defaults, and applies the saved sound volume and
 * render quality level (each defaulting to 1) to the engine.
 */
using UnityEngine;

namespace Core
{
	public class GameSettings
	{
		public const string PlayerPrefs_Region = "region";
		public const string PlayerPrefs_Rest = "rest";
		public const string PlayerPrefs_RenderQuality = "quality";
		public const string PlayerPrefs_Sound = "sound";

		public string ServerAddress = "127.0.0.1:5055";
		/// <summary>
		/// Read from PlayerPrefs each time a settings object is created.
		/// </summary>
		public string RestAddress = PlayerPrefs.GetString(PlayerPrefs_Rest, "http://127.0.0.1:8080");

		public static void ApplySound()
		{
			AudioListener.volume = PlayerPrefs.GetFloat(PlayerPrefs_Sound, 1f);
		}

		public static void ApplyRenderQuality()
		{
			QualitySettings.SetQualityLevel(PlayerPrefs.GetInt(PlayerPrefs_RenderQuality, 1));
		}
	}
}
