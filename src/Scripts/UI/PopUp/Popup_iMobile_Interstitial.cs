/*
 * Shows a full-screen ad for the spot id given as parameter 0 while the popup opens, and deletes
 * that ad only after base closing has ended.
 */
using System.Collections;
/// <summary>
/// トレードシウ付全画面アドバタイジングスポットを表示するためのポップアップ
/// </summary>
public class Popup_iMobile_Interstitial : PopupBase
{
	private int m_imobileSpotId;

	/// <summary>
	/// データをロードしつつオープンする
	/// </summary>
	public override IEnumerator Load(params object[] _param)
	{
		m_imobileSpotId = _param.GetDataFromObjectArray<int>(0);

		iMobileHelper.StartInterstitialCenter(m_imobileSpotId, null);
		
		yield return base.Load(_param);

	}
	/// <summary>
	/// ポップアップを閉じる
	/// </summary>
	public void OnPressClose()
	{
		PopupManager.Instance.Close(this);
	}

	/// <summary>
	/// 広告を破棄します。
	/// </summary>
	public override void OnPopupCloseEnd()
	{
		base.OnPopupCloseEnd();
		iMobileHelper.Delete(m_imobileSpotId);
	}
}
