/// <summary>
/// 画面上部のヘッダー (GameManager.GetHeader)
/// </summary>
public interface IHeaderView
{
	void Open();
	void Close();

	/// <summary>
	/// ユーザー情報の表示を更新する
	/// </summary>
	void SetHeaderUserParam();

	/// <summary>
	/// パーティのジョブアイコンを変える
	/// </summary>
	void SetPartyJobIcon( int _jobId );

	/// <summary>
	/// NP (パーティの HP の割合 0～1) をセットする
	/// </summary>
	void SetNP( float _normalize );
	void ShowNP();
	void HideNP();
}
