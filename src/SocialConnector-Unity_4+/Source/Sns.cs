using UnityEngine;
using SocialConnector;

public static class Sns
{
	/// <summary>
	/// メール,Twitter,Facebookで画像URL,ImageとURLが共有できる
	/// </summary>
	/// <param name="_text">Text.</param>
	/// <param name="_url">URL.</param>
	/// <param name="_image_path">Image wabel</param>
	public static void Share(string _text, string _url, string _image_path)
	{
		SocialConnector.SocialConnector.Share(_text, _url, _image_path);
	}
}
