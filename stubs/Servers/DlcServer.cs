// Stand-in for the DLC servers FederationManagerUnity and DLCDownloader ask: the config server (which names the locator), the locator (which names the asset host) and the asset host (the pack list, its hash and the packs), holding the packs it is given or that its data file (DlcServer.json) lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Servers
{
	/// <summary>
	/// Reached through the host table for the config server's host name. GET config/&lt;client id&gt; answers {"pandora": "&lt;Url&gt;pandora"}; GET pandora/locate/asset answers the asset host
	/// "127.0.0.1:&lt;port&gt;/iris" (the game puts "https://" in front; the engine reaches this machine over plain HTTP); GET iris/assets/&lt;client id&gt;/packs answers the pack
	/// list, one "&lt;name&gt;.zip &lt;sha256 of the pack&gt;" a line; GET iris/assets/&lt;client id&gt;/packs/metadata/hash answers
	/// {"hash": "&lt;sha256 of that list&gt;"}; GET iris/assets/&lt;client id&gt;/&lt;name&gt; answers the pack's bytes. Anything else is 404.
	/// </summary>
	public sealed class DlcServer : LocalServer
	{
		readonly Dictionary<string, byte[]> m_Packs = new Dictionary<string, byte[]>();

		public DlcServer()
		{
		}

		/// <summary>Starts with the packs of a data file: {"packs": {"&lt;name&gt;": {"&lt;file in the zip&gt;": "&lt;its text&gt;", ...}, ...}}, each zipped as the asset host keeps it.</summary>
		public DlcServer(string dataFile)
		{
			var data = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, Dictionary<string, string>>>>(File.ReadAllText(dataFile));
			foreach (var pack in data["packs"])
			{
				var bytes = new MemoryStream();
				using (var zip = new ZipArchive(bytes, ZipArchiveMode.Create, true))
					foreach (var file in pack.Value)
						using (var writer = new StreamWriter(zip.CreateEntry(file.Key).Open()))
							writer.Write(file.Value);
				m_Packs[pack.Key] = bytes.ToArray();
			}
		}

		/// <summary>Puts a pack (a zip) on the asset host under its name, or replaces it.</summary>
		public void AddPack(string name, byte[] zip)
		{
			lock (this) m_Packs[name] = zip;
		}

		/// <summary>The paths asked for, oldest first.</summary>
		public string[] Paths
		{
			get { return Requests.Select(r => Uri.UnescapeDataString(r.PathAndQuery)).ToArray(); }
		}

		static string Sha256(byte[] data)
		{
			return string.Concat(SHA256.HashData(data).Select(b => b.ToString("x2")));
		}

		string PackList()
		{
			return string.Concat(m_Packs.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + ".zip " + Sha256(p.Value) + "\n"));
		}

		protected override string Answer(Request request, HttpListenerResponse response)
		{
			string path = Uri.UnescapeDataString(request.PathAndQuery);
			if (path.StartsWith("/config/", StringComparison.Ordinal))
				return "{\"pandora\": \"" + Url + "pandora\"}";
			if (path == "/pandora/locate/asset")
				return Url.Substring(Url.IndexOf("//", StringComparison.Ordinal) + 2) + "iris";
			if (path.StartsWith("/iris/assets/", StringComparison.Ordinal))
			{
				string[] parts = path.Substring("/iris/assets/".Length).Split('/');
				string asset = parts.Length > 1 ? string.Join("/", parts.Skip(1)) : "";
				if (asset == "packs")
					return PackList();
				if (asset == "packs/metadata/hash")
					return "{\"hash\": \"" + Sha256(Encoding.UTF8.GetBytes(PackList())) + "\"}";
				byte[] pack;
				if (m_Packs.TryGetValue(asset, out pack))
				{
					// Sent and closed here, as bytes; the text answer that LocalServer then tries to add is refused and dropped.
					response.ContentLength64 = pack.Length;
					response.OutputStream.Write(pack, 0, pack.Length);
					response.Close();
					return null;
				}
			}
			response.StatusCode = 404;
			return "not found";
		}
	}
}
