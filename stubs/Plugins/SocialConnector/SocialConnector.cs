// Stand-in for SocialConnector (SocialConnector.SocialConnector, the OS share sheet bridge): Share
// records what it was given (Shared) and reports it done in the log; nothing is opened.
using System.Collections.Generic;
using UnityEngine;

namespace SocialConnector
{
	public class SocialConnector
	{
		/// <summary>One share as the game handed it over.</summary>
		public sealed class ShareRecord
		{
			public readonly string Text;
			public readonly string Url;
			public readonly string ImagePath;
			internal ShareRecord(string text, string url, string imagePath) { Text = text; Url = url; ImagePath = imagePath; }
		}

		static readonly List<ShareRecord> s_shared = new List<ShareRecord>();

		/// <summary>The shares so far, oldest first.</summary>
		public static IReadOnlyList<ShareRecord> Shared { get { return s_shared; } }

		public static void Share(string text, string url, string textureUrl)
		{
			s_shared.Add(new ShareRecord(text, url, textureUrl));
			Debug.Log("SocialConnector.Share done: " + text + (string.IsNullOrEmpty(url) ? "" : " " + url) + (string.IsNullOrEmpty(textureUrl) ? "" : " [" + textureUrl + "]"));
		}
	}
}
