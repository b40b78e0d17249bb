// Stand-in for Unity's WWW: sends a real HTTP request (loopback only here) and is a yield
// instruction that keeps the coroutine waiting until the answer is in (see HttpTransfer).
using System.Collections.Generic;
using System.Net;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		readonly HttpTransfer m_transfer;

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_transfer = new HttpTransfer(url, postData, headers);
		}

		public bool isDone { get { return m_transfer.IsDone; } }
		/// <summary>
		/// Each check here blocks for up to five seconds, unlike Unity's WWW, which only reads
		/// isDone.
		/// </summary>
		public override bool keepWaiting { get { return !m_transfer.WaitDone(); } }
		public string error { get { return isDone ? m_transfer.Error : null; } }
		public byte[] bytes { get { return isDone ? m_transfer.Body : new byte[0]; } }
		public Dictionary<string, string> responseHeaders { get { return isDone ? m_transfer.Headers : new Dictionary<string, string>(); } }

		public static string UnEscapeURL(string s)
		{
			return WebUtility.UrlDecode(s);
		}
	}
}
