/*
 * Top bar behind IHeaderView. Open refreshes the user figures from DB before showing itself. The
 * job icon changes whenever ResourceManager delivers the sprite, and the NP area is shown, hidden
 * and filled apart from the rest.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 画面上部のヘッダー
/// ユーザーのレベル・所持金・たまご、パーティのジョブアイコン、NP ゲージを表示する
/// </summary>
public class HeaderView : MonoBehaviour, IHeaderView
{
	[SerializeField] private TextMeshProUGUI	m_textLevel;
	[SerializeField] private TextMeshProUGUI	m_textMoney;
	[SerializeField] private TextMeshProUGUI	m_textGoldEgg;
	[SerializeField] private TextMeshProUGUI	m_textSilverEgg;
	[SerializeField] private Image				m_imagePartyJob;
	[SerializeField] private GameObject			m_npArea;
	[SerializeField] private Slider				m_npGauge;

	public void Open()
	{
		SetHeaderUserParam();
		gameObject.SetActive( true );
	}

	public void Close()
	{
		gameObject.SetActive( false );
	}

	public void SetHeaderUserParam()
	{
		// With no user loaded, the texts keep whatever they showed before.
		if( DB.mUser == null )
		{
			return;
		}
		m_textLevel.text		= DB.GetPlayerLevel().ToString();
		m_textMoney.text		= DB.mUser.gp.ToString();
		// Shows paid plus free gold eggs, e.g. 30 + 5 as 35.
		m_textGoldEgg.text		= ( DB.mUser.goldEgg + DB.mUser.freeGoldEgg ).ToString();
		m_textSilverEgg.text	= DB.mUser.silverEgg.ToString();
	}

	public void SetPartyJobIcon( int _jobId )
	{
		var que = new ResourceManager.ResourceLoadQue<Sprite>( GameDataWarehouse.JOB_ICON_SPRITE_PATH, GameDataWarehouse.GetJobIconSpriteName( _jobId ), ( _sprite ) =>
		{
			m_imagePartyJob.sprite = _sprite;
		} );
		Singleton<ResourceManager>.Instance.Load( que );
	}

	public void SetNP( float _normalize )
	{
		// Unity clamps the value to the slider's range, so 0–1 fills the gauge in proportion only
		// when that range is 0 to 1.
		m_npGauge.value = _normalize;
	}

	public void ShowNP()
	{
		m_npArea.SetActive( true );
	}

	public void HideNP()
	{
		m_npArea.SetActive( false );
	}
}
