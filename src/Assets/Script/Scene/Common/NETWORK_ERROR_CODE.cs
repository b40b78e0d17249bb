/// <summary>
/// 通信エラーの種類。サーバーの返すヘッダーの error (byte) をそのまま変換する (0 はエラー無し)。
/// 値はエラーポップアップのボタン (ServerErrorManager.eButtonType) と揃えてある
/// </summary>
public enum NETWORK_ERROR_CODE
{
	NONE = 0,		// エラー無し
	RETRY,			// 再試行
	YES_RETRY,		// はい / 再試行 (はい で通信をキャンセル)
	APP_RESTART,	// アプリ再起動
	APP_QUIT,		// アプリ終了
	CLOSE,			// 閉じる (通信をキャンセル)
}
