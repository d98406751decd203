// Stand-in for UnityEngine.WWW and WWWForm (replaces the engine's web requests): real HTTP through .NET's HttpClient, finished in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly string m_Url;
		readonly string m_Target;
		readonly Task m_Task;
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		AssetBundle m_Bundle;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData) : this(url, postData, "application/x-www-form-urlencoded") { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers["Content-Type"]) { }

		// The machine's host table: a host name the game's code names, answered at an address on this machine (like a hosts file).
		internal static readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> s_Hosts =
			new System.Collections.Concurrent.ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		WWW(string url, byte[] postData, string contentType)
		{
			m_Url = url;
			Uri uri;
			string address;
			// The stand-in servers on this machine speak plain HTTP.
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) && s_Hosts.TryGetValue(uri.Host, out address))
				url = "http://" + address + uri.PathAndQuery;
			else if (uri != null && uri.IsLoopback && uri.Scheme == "https")
				url = "http://" + uri.Authority + uri.PathAndQuery;
			m_Target = url;
			m_Task = Task.Run(() => Fetch(postData, contentType));
		}

		async Task Fetch(byte[] postData, string contentType)
		{
			try
			{
				if (m_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					m_Bytes = File.ReadAllBytes(new Uri(m_Url).LocalPath);
					return;
				}
				HttpResponseMessage response;
				if (postData != null)
				{
					var content = new ByteArrayContent(postData);
					content.Headers.TryAddWithoutValidation("Content-Type", contentType);
					response = await s_Client.PostAsync(m_Target, content).ConfigureAwait(false);
				}
				else
				{
					response = await s_Client.GetAsync(m_Target).ConfigureAwait(false);
				}
				using (response)
				{
					m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.GetBaseException().Message;
				m_Bytes = new byte[0];
			}
			finally
			{
				m_Done = true;
			}
		}

		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Progress here is only 0 until the request ends and 1 after, unlike Unity, whose progress
		/// rises in steps while the download runs.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }

		public string text
		{
			get
			{
				if (!m_Done) return "";
				byte[] b = m_Bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!m_Done || m_Error != null) return null;
				if (m_Bundle == null) m_Bundle = AssetBundle.CreateFromMemory(m_Bytes).assetBundle;
				return m_Bundle;
			}
		}

		/// <summary>
		/// The version argument is ignored and nothing is cached, unlike Unity, which keeps the
		/// download in its cache under that version and loads it from there.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public static string EscapeURL(string s) { return s == null ? null : WebUtility.UrlEncode(s); }

		/// <summary>
		/// Dispose does nothing here, unlike Unity, which aborts a running request and frees its
		/// data.
		/// </summary>
		public void Dispose() { }
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var pair in m_Fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WWW.EscapeURL(pair.Key)).Append('=').Append(WWW.EscapeURL(pair.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
