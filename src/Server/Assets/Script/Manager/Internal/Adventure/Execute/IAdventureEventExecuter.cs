/// <summary>
/// アドベンチャーイベントの実行者
/// </summary>
public interface IAdventureEventExecuter
{
	AdventureEventData[] adventureEventData { get; set; }
	AdventureTextArgData adventureTextArgData { get; set; }
	IAdventureEventCallBack callBack { get; set; }

	/// <summary>
	/// 実行中か
	/// </summary>
	bool IsExecuting { get; }

	void OnEvent_Select( int num );
	void OnEvent_Tap();
	/// <summary>
	/// Both ids default to 0, so Start() with no arguments passes event id 0 and message id 0.
	/// </summary>
	void Start( int eventId = 0, int messageID = 0 );
	void Stop();
	void Update();
}
