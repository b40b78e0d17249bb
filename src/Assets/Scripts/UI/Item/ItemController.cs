/*
 * Controls the item screen, which lists owned items under a Use tab and a Material tab. Load sets
 * the starting tab, the UI camera and the empty-list text. Init then fills the list with Use items
 * and opens the header and the footer banner. Each tab press rebuilds ItemList for its category
 * and shows the empty-list text when nothing is listed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

using UIIcon;

public class ItemController : MonoBehaviour
{
    [SerializeField] ItemList					m_ItemList = null;
	[SerializeField] private TextMeshProUGUI	m_ItemNoneText = null;
	[SerializeField] private Canvas	m_main_canvas = null;

	public enum eTabType
	{
		None = 0,
		Use,
		Material
	}

	eTabType m_eTabType = eTabType.None;

	SerifVoice              m_system_voice = new SerifVoice();
    
    public IEnumerator Load()
    {
		// Use is recorded here to match the list Init builds, so a press on the already-selected
		// Use tab is ignored.
		m_eTabType = eTabType.Use;

		// カメラの設定
		SetCamera( Singleton<GameManager>.Instance.GetUICamera() );

		if( m_ItemNoneText != null )
		{
			m_ItemNoneText.text = StaticTextLoader.GetCommonText("ItemListNone");
		}

        yield break;
    }

    public IEnumerator  Init()
    {
        m_ItemList.SetUiUpdate(GameClass.eItemCategory.Use);

		if( m_ItemNoneText != null )
		{
            // The count is read after SetUiUpdate, because that call rebuilds the list being
            // counted.
            m_ItemNoneText.gameObject.SetActive(m_ItemList.GetViewItemCount() <= 0);
        }

        Singleton<GameManager>.Instance.GetHeader().Open();
        BannerManager.Instance.SetFooterBannerActive(true, BannerManager.eAD_TYPE.UNKNOWN);
        yield break;
    }
    /// <summary>
    /// 消費アイテムボタン押した
    /// </summary>
    /// <param name="_self"></param>
    public void		OnPressUseTab( Toggle _self )
	{
		// Calls for a toggle turning off, and presses on the current tab, return without doing
		// anything.
		if ( m_eTabType == eTabType.Use || _self.isOn == false )
		{
			return;
		}

		SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );

		// 押したタブのUIを更新
		m_eTabType = eTabType.Use;
        m_ItemList.SetUiUpdate( GameClass.eItemCategory.Use );
        if ( m_ItemNoneText != null )
		{
            m_ItemNoneText.gameObject.SetActive( m_ItemList.GetViewItemCount() <= 0 );
        }
    }

    /// <summary>
    /// 素材アイテムボタン押した
    /// </summary>
    /// <param name="_self"></param>
    public void		OnPressMaterialTab( Toggle _self )
	{
		if ( m_eTabType == eTabType.Material || _self.isOn == false )
		{
			return;
		}

		SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );

		// 押したタブのUIを更新
		m_eTabType = eTabType.Material;
        m_ItemList.SetUiUpdate( GameClass.eItemCategory.Material );
        if ( m_ItemNoneText != null )
		{
            m_ItemNoneText.gameObject.SetActive( m_ItemList.GetViewItemCount() <= 0 );
        }
	}

	public void		OnPressBackHome()
	{
        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_CANCEL );
        //画面遷移リセット
        Singleton<SceneManager>.Instance.ChangeScene( SceneManager.eScene.Home );
    }

	/// <summary>
	/// UI用のカメラを反映させるための処理
	/// </summary>
	/// <param name="_camera"></param>
	private void SetCamera( Camera _camera )
	{
		if ( m_main_canvas != null )
		{
			m_main_canvas.worldCamera = _camera;
			m_main_canvas.renderMode = RenderMode.ScreenSpaceCamera;
		}
    }
}
