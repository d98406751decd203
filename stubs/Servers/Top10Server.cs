// Stand-in for the top-10 best-sellers e-commerce server that Top10Manager asks (GenericXPlayer_v1.php): keeps the best-seller list posted to it, or that its data file (Top10Server.json) holds, and answers the game's query from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace Servers
{
	/// <summary>
	/// GET ...?v=4&amp;b=&lt;blob&gt; with the blob "g|166|i|&lt;game id&gt;|ver|&lt;version&gt;" answers "g|166|r|s|v|&lt;ids, space separated&gt;|"
	/// from the list kept last, or a text holding "error" while no list is kept or the blob is not a top-10 query.
	/// POST with a body of space-separated e-commerce item ids keeps that list.
	/// </summary>
	public sealed class Top10Server : LocalServer
	{
		const string Table = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_-";

		int[] m_BestSellers;
		readonly List<string> m_Queries = new List<string>();

		public Top10Server()
		{
		}

		/// <summary>Starts with the best-seller list of a data file: {"bestSellers": [e-commerce item ids]}.</summary>
		public Top10Server(string dataFile)
		{
			m_BestSellers = JsonSerializer.Deserialize<Dictionary<string, int[]>>(File.ReadAllText(dataFile))["bestSellers"];
		}

		/// <summary>The decoded blobs of the queries received, oldest first.</summary>
		public string[] Queries
		{
			get { lock (this) return m_Queries.ToArray(); }
		}

		/// <summary>Keeps the best-seller list, as a POST does.</summary>
		public void SetBestSellers(params int[] ids)
		{
			lock (this) m_BestSellers = ids;
		}

		protected override string Answer(Request request, HttpListenerResponse response)
		{
			if (request.Method == "POST")
			{
				m_BestSellers = request.Body.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
				return "ok";
			}
			int b = request.PathAndQuery.IndexOf("b=", StringComparison.Ordinal);
			string query = b < 0 ? "" : Decode(Uri.UnescapeDataString(request.PathAndQuery.Substring(b + 2)));
			m_Queries.Add(query);
			if (!query.StartsWith("g|166|i|", StringComparison.Ordinal) || m_BestSellers == null)
				return "g|166|r|e|error|";
			return "g|166|r|s|v|" + string.Join(" ", m_BestSellers) + "|";
		}

		/// <summary>Undoes Top10Manager.EncodeBlob: four table chars give three chars of six-bit groups, a tail of two or three gives one or two.</summary>
		static string Decode(string blob)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < blob.Length; i += 4)
			{
				int n = Math.Min(4, blob.Length - i);
				int[] e = new int[4];
				for (int k = 0; k < n; k++)
					e[k] = Math.Max(0, Table.IndexOf(blob[i + k]));
				sb.Append((char)((e[0] | (e[1] << 6)) & 0xff));
				if (n >= 3)
					sb.Append((char)(((e[1] >> 2) | (e[2] << 4)) & 0xff));
				if (n == 4)
					sb.Append((char)(((e[2] >> 4) | (e[3] << 2)) & 0xff));
			}
			return sb.ToString();
		}
	}
}
