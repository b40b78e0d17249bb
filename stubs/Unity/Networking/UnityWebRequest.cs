// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: a GET sent as real HTTP (loopback
// only here) through the same transport as WWW; SendWebRequest gives an AsyncOperation to yield.
// The scripts only name the namespace; this is its plainest form.
using System;
using System.Text;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		HttpTransfer m_transfer;
		DownloadHandler m_downloadHandler;

		public UnityWebRequest(string url) { this.url = url; }

		public string url { get; set; }
		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			// A second SendWebRequest here reuses the first transfer and hands back a new
			// operation, whereas Unity throws, since a request can be sent only once.
			if (m_transfer == null) m_transfer = new HttpTransfer(url, null, null);
			return new UnityWebRequestAsyncOperation(this);
		}

		public bool isDone { get { return m_transfer != null && m_transfer.IsDone; } }
		public string error { get { return isDone ? m_transfer.Error : null; } }
		public long responseCode { get { return isDone ? m_transfer.StatusCode : 0; } }
		public DownloadHandler downloadHandler
		{
			get
			{
				if (m_downloadHandler == null) m_downloadHandler = new DownloadHandler(this);
				return m_downloadHandler;
			}
		}

		internal bool WaitDone() { return m_transfer != null && m_transfer.WaitDone(); }
		internal byte[] ReceivedData { get { return isDone ? m_transfer.Body : new byte[0]; } }

		/// <summary>
		/// Dispose does nothing in this stub; in Unity it releases the request's native resources.
		/// </summary>
		public void Dispose() { }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

		public UnityWebRequest webRequest { get; private set; }
		protected override bool IsDoneCore() { return webRequest.WaitDone(); }
	}

	public class DownloadHandler
	{
		readonly UnityWebRequest m_request;

		internal DownloadHandler(UnityWebRequest request) { m_request = request; }

		public byte[] data { get { return m_request.ReceivedData; } }
		public string text { get { return Encoding.UTF8.GetString(m_request.ReceivedData); } }
	}
}
