/*
 * Holds app-wide constants: the numeric app version and its dotted form, the server base URL taken
 * from environment variables, the fixed item ids that stand for money and the two egg currencies,
 * and a test for full-width characters.
 */
using System;

public static class Constants
{
	// アプリのバージョン (100 = 1.0.0。サーバの app_version と比べる)
	public static readonly int app_ver = 100;

	// 通信先 (末尾は "/"。NetManager が "app/initialize" などを後ろにつなぐ)
	// 環境変数 GAME_SERVER_URL、無ければ http://127.0.0.1:GAME_SERVER_PORT/ (既定 8080)
	public static string SERVER_NAME
	{
		get
		{
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(url))
			{
				string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
				url = "http://127.0.0.1:" + (string.IsNullOrEmpty(port) ? "8080" : port) + "/";
			}
			return url.EndsWith("/") ? url : url + "/";
		}
	}

	// お金・金の卵・銀の卵を表すアイテムID (名前が個数の書式になっているアイテム)
	private const int SYSTEM_ITEM_ID_MONEY = 9001;
	private const int SYSTEM_ITEM_ID_GOLD_EGG = 9002;
	private const int SYSTEM_ITEM_ID_SILVER_EGG = 9003;

	public static string GetStringAppVer()
	{
		// Each decimal digit of app_ver becomes one part: 100 gives "1.0.0" and 123 gives "1.2.3".
		return string.Format("{0}.{1}.{2}", app_ver / 100, app_ver / 10 % 10, app_ver % 10);
	}

	public static int GetSystemItemId(GameClass.eAssetType _type, int _id)
	{
		switch (_type)
		{
		case GameClass.eAssetType.Money:
			return SYSTEM_ITEM_ID_MONEY;
		case GameClass.eAssetType.GoldEgg:
			return SYSTEM_ITEM_ID_GOLD_EGG;
		case GameClass.eAssetType.SilverEgg:
			return SYSTEM_ITEM_ID_SILVER_EGG;
		default:
			// Any other asset type keeps its own id unchanged.
			return _id;
		}
	}

	// 全角(2バイト)文字か。半角は ASCII と半角カナ
	public static bool IsChar2Byte(char _c)
	{
		// For example 'A' and half-width 'ｱ' count as half-width, while 'あ' and full-width 'Ａ'
		// count as 2-byte.
		bool isHalf = _c <= '\u007e' || ('\uff61' <= _c && _c <= '\uff9f');
		return !isHalf;
	}
}
