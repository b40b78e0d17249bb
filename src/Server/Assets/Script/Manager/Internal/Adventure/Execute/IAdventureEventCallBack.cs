/// <summary>
/// アドベンチャーイベントの実行者から呼ばれる側
/// </summary>
public interface IAdventureEventCallBack
{
	/// <summary>
	/// フラグが立っているか
	/// </summary>
	bool FlagCheck( string flagName );

	/// <summary>
	/// フラグを設定する
	/// </summary>
	void FlagSet( string flagName, bool value );

	/// <summary>
	/// イベント終了
	/// </summary>
	void OnEnd( int returnOption );

	/// <summary>
	/// メッセージ表示
	/// </summary>
	void ShowMessage( string message, string[] optionMessages = null, int talkerId = 0 );

	/// <summary>
	/// 入力待ちに入った
	/// </summary>
	void WaitInput();

	/// <summary>
	/// 選択待ちに入った
	/// </summary>
	void WaitSelect();
}
