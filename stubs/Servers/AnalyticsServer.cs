// Stand-in for the analytics (BI) server that GameEventTracker posts its event batches to: keeps every batch and answers "200", the reply the tracker counts as delivered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Servers
{
	/// <summary>
	/// POST of a form (ggid, udid, gldid, ts, events[i][type], events[i][ts], events[i][token], events[i][data][name], ...)
	/// keeps the batch and answers "200"; anything else answers 400. While <see cref="Refuse"/> is set, batches are kept
	/// but answered 500, as a server that failed.
	/// </summary>
	public sealed class AnalyticsServer : LocalServer
	{
		readonly List<Dictionary<string, string>> m_Batches = new List<Dictionary<string, string>>();

		public bool Refuse;

		/// <summary>The batches received, oldest first, each as its form fields.</summary>
		public Dictionary<string, string>[] Batches
		{
			get { lock (this) return m_Batches.ToArray(); }
		}

		/// <summary>The events of every batch received, oldest first, each as its fields without the "events[i]" prefix, named "type", "ts", "token", "data.name".</summary>
		public Dictionary<string, string>[] Events
		{
			get
			{
				var events = new List<Dictionary<string, string>>();
				foreach (var batch in Batches)
					for (int i = 0; batch.Keys.Any(k => k.StartsWith("events[" + i + "]", StringComparison.Ordinal)); i++)
					{
						string prefix = "events[" + i + "]";
						events.Add(batch.Where(p => p.Key.StartsWith(prefix, StringComparison.Ordinal))
							.ToDictionary(p => p.Key.Substring(prefix.Length).Trim('[', ']').Replace("][", "."), p => p.Value));
					}
				return events.ToArray();
			}
		}

		protected override string Answer(Request request, HttpListenerResponse response)
		{
			if (request.Method != "POST")
			{
				response.StatusCode = 400;
				return "only POST";
			}
			var fields = new Dictionary<string, string>();
			foreach (string pair in request.Body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
				fields[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
			}
			m_Batches.Add(fields);
			if (Refuse)
			{
				response.StatusCode = 500;
				return "error";
			}
			return "200";
		}
	}
}
