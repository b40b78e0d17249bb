// Stand-in for the HTTP transport under Unity's WWW and UnityWebRequest: one shared HttpClient
// sends the request in the background from the moment it is made. A coroutine waiting on it holds
// the frame until the answer is in (at most 5 seconds a frame), so it resumes on the next frame:
// frames run in microseconds here, and otherwise each loopback request would let thousands of
// frames (minutes of game time) go by.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	internal sealed class HttpTransfer
	{
		static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseCookies = false, UseProxy = false });

		readonly Task m_task;
		volatile bool m_done;

		public long StatusCode { get; private set; }
		public byte[] Body { get; private set; } = new byte[0];
		public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public string Error { get; private set; }
		public bool IsDone { get { return m_done; } }

		/// <summary>Holds the caller until the answer is in, at most WaitLimit.</summary>
		public bool WaitDone()
		{
			if (!m_done) ((IAsyncResult)m_task).AsyncWaitHandle.WaitOne(WaitLimit);
			return m_done;
		}

		static readonly TimeSpan WaitLimit = TimeSpan.FromSeconds(5);

		/// <summary>Starts the request: a POST when there is a body, a GET otherwise.</summary>
		public HttpTransfer(string url, byte[] body, IDictionary<string, string> headers)
		{
			m_task = Run(url, body, headers);
		}

		async Task Run(string url, byte[] body, IDictionary<string, string> headers)
		{
			try
			{
				using (var request = new HttpRequestMessage(body != null ? HttpMethod.Post : HttpMethod.Get, url))
				{
					if (body != null) request.Content = new ByteArrayContent(body);
					if (headers != null)
					{
						foreach (var h in headers)
						{
							if (request.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
							if (request.Content != null)
							{
								request.Content.Headers.Remove(h.Key);
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						}
					}
					using (var response = await s_client.SendAsync(request).ConfigureAwait(false))
					{
						StatusCode = (long)response.StatusCode;
						Body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						foreach (var h in response.Headers) Headers[h.Key] = string.Join(", ", h.Value);
						foreach (var h in response.Content.Headers) Headers[h.Key] = string.Join(", ", h.Value);
						if (StatusCode >= 400) Error = StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				m_done = true;
			}
		}
	}
}
