// The common part of the local server stand-ins: an HttpListener on 127.0.0.1 at a free port that keeps every request it is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Servers
{
	/// <summary>One request as the server received it.</summary>
	public sealed class Request
	{
		public string Method;
		/// <summary>The path and query, as sent (e.g. "/ope/GenericXPlayer_v1.php?v=4&amp;b=...").</summary>
		public string PathAndQuery;
		public string Body;
	}

	/// <summary>
	/// Listens on http://127.0.0.1:&lt;free port&gt;/ until disposed. A subclass answers in <see cref="Answer"/>; every
	/// request is kept in <see cref="Requests"/> before it is answered.
	/// </summary>
	public abstract class LocalServer : IDisposable
	{
		readonly HttpListener m_Listener;
		readonly Thread m_Thread;
		readonly List<Request> m_Requests = new List<Request>();

		/// <summary>The root address, ending in "/".</summary>
		public string Url { get; }

		protected LocalServer()
		{
			for (int attempt = 0; ; attempt++)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				var listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException) when (attempt < 10)
				{
					listener.Close();
					continue;
				}
				m_Listener = listener;
				Url = "http://127.0.0.1:" + port + "/";
				break;
			}
			m_Thread = new Thread(Serve) { IsBackground = true, Name = GetType().Name };
			m_Thread.Start();
		}

		/// <summary>The requests received so far, oldest first.</summary>
		public Request[] Requests
		{
			get { lock (m_Requests) return m_Requests.ToArray(); }
		}

		/// <summary>Answers one request: sets the status code (200 if left alone) and returns the body text.</summary>
		protected abstract string Answer(Request request, HttpListenerResponse response);

		void Serve()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = m_Listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				var request = new Request { Method = context.Request.HttpMethod, PathAndQuery = context.Request.Url.PathAndQuery };
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					request.Body = reader.ReadToEnd();
				lock (m_Requests) m_Requests.Add(request);
				string text;
				lock (this) text = Answer(request, context.Response) ?? "";
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				try
				{
					context.Response.ContentLength64 = bytes.Length;
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		public void Dispose()
		{
			m_Listener.Close();
		}
	}
}
