// Stand-in for the Unity engine (UnityEngine): WWW does a real HTTP GET in the background.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static HttpClient s_client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
		volatile bool m_bDone;
		string m_strText = "";
		string m_strError;

		public WWW(string url)
		{
			Task.Run(delegate { return Fetch(url); });
		}

		async Task Fetch(string url)
		{
			try
			{
				using (HttpResponseMessage response = await s_client.GetAsync(url).ConfigureAwait(false))
				{
					string strBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (response.IsSuccessStatusCode)
					{
						m_strText = strBody;
					}
					else
					{
						m_strError = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception ex)
			{
				m_strError = ex.Message;
			}
			m_bDone = true;
		}

		public bool isDone { get { return m_bDone; } }
		public string text { get { return m_bDone ? m_strText : ""; } }
		public string error { get { return m_bDone ? m_strError : null; } }

		/// <summary>
		/// Does nothing here, so a running fetch still completes; Unity's WWW aborts its request on
		/// Dispose.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
