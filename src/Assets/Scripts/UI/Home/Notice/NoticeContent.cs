/*
 * One row in Popup_Notice's list, showing either a notice or a present. Each of the two Init
 * overloads records its kind in tabType, and SetActive later shows the row only when that kind
 * matches the selected tab. Present rows load their icon prefab asynchronously and start its setup
 * coroutine on the owning popup.
 */
using TMPro;
using UIIcon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary>
/// お知らせ・プレゼントボックスの一行分のコンテンツ管理クラス
/// </summary>
public class	NoticeContent : MonoBehaviour
{
	[SerializeField] private GameObject mObjNewIcon = null;				// "NEW"アイコン
	[SerializeField] private TextMeshProUGUI mTxtTitle = null;			// 記事タイトル
	[SerializeField] private TextMeshProUGUI mTxtDate = null;				// 記事開始日時
	[SerializeField] private TextMeshProUGUI mTxtDesc = null;				// プレゼント詳細
	[SerializeField] private Transform mIconAttachParent = null;		// アイコン付与場所
    /// <summary>
    /// Kept so the asynchronous icon callbacks can start coroutines on the popup.
    /// </summary>
    private Popup_Notice m_popupNotice = null;

    SystemData.PresentData m_presentData = null;
    SystemData.Notice m_noticeData = null;
    public Popup_Notice.eTabType tabType;
	/// <summary>
	/// プレゼントのユーザーデータID
	/// </summary>
	public int	GetUserPresentId { get { return m_presentData != null ? m_presentData.userPresentId : 0; } }

    /// <summary>
	/// 通知データ
	/// </summary>
    public SystemData.Notice GetNoticeData { get { return m_noticeData != null ? m_noticeData : null; } }

    /// <summary>
    /// お知らせ情報で初期化
    /// </summary>
    public void	Init( Popup_Notice _popupNotice, SystemData.Notice _notice )
	{
		tabType = Popup_Notice.eTabType.Notice;
        m_popupNotice = _popupNotice;

		m_noticeData = _notice;
		mTxtTitle.text = _notice.title;
		mTxtDate.text = _notice.viewDate;
		// The NEW icon shows for unread notices; UpdateNewIcon hides it later.
		mObjNewIcon.SetActive(!_notice.isRead);
	}

	/// <summary>
	/// プレゼント情報で初期化
	/// </summary>
	/// <param name="_present"></param>
	public void	Init( Popup_Notice _popupNotice, SystemData.PresentData _present)
	{
		tabType = Popup_Notice.eTabType.Present;
        m_popupNotice = _popupNotice;

        m_presentData = _present;

		string txtPresent = string.Empty;

		// プレゼントの種類ごとに名前と画像を設定する
		switch(_present.contentType)
		{
			case GameClass.eAssetType.Money:
			case GameClass.eAssetType.GoldEgg:
			case GameClass.eAssetType.Item:
			case GameClass.eAssetType.SilverEgg:
				{
                    // For money, eggs and items, the content id is converted and written back into
                    // _present. Both the icon callback and the text lookup below then use the
                    // converted id.
                    _present.contentId = Constants.GetSystemItemId(_present.contentType, _present.contentId);
                    StaticResourcePool.GetAsync_UiIconObject(StaticResourcePool.eIconResourceType.IconItem, (GameObject asset) => {
                        var icon = GameObject.Instantiate(asset, mIconAttachParent).GetComponent<IconItem>();
                        icon.SetActiveMask(false);

                        icon.SetEnableButton(false);
                        icon.gameObject.SetActive(true);

                        // The icon's setup coroutine runs on the popup through SetStartCoroutine.
                        m_popupNotice.SetStartCoroutine(icon.InitIcon(new IconItem.IconItemData()
                        {
                            itemId = _present.contentId,
                            itemCount = _present.contentNum
                        }));
                    });

					s_item_text.Record itemTextTable = StaticTextLoader.GetItemText(_present.contentId);
					// The item's name text is used as the format pattern, and the quantity fills
					// any placeholder in it.
					txtPresent = string.Format(itemTextTable.name, _present.contentNum);
				}

				break;


			case GameClass.eAssetType.Job:
                StaticResourcePool.GetAsync_UiIconObject(StaticResourcePool.eIconResourceType.IconJob, (GameObject asset) => {

                    // Job data is read from DB inside the callback, at the moment the icon prefab
                    // arrives.
                    GameData.JobUnitData jobData = DB.GetJobUnitData(_present.contentId);

					var icon = GameObject.Instantiate(asset, mIconAttachParent).GetComponent<IconJob>();
                    icon.SetEnableButton(false);
                    icon.gameObject.SetActive(true);
                    m_popupNotice.SetStartCoroutine(icon.InitIcon(new IconJob.IconJobData()
                    {
                        jobId = _present.contentId,
						job_data = jobData
                    }));
                });

                s_job_text.Record jobTextTable = StaticTextLoader.GetJobText(_present.contentId);
				// Job and unit rows share the common text "Preset_Job_Unit" as their pattern,
				// filled with the job or unit name.
				txtPresent = string.Format(StaticTextLoader.GetCommonText("Preset_Job_Unit"), jobTextTable.name);
				break;


			case GameClass.eAssetType.Unit:
                StaticResourcePool.GetAsync_UiIconObject(StaticResourcePool.eIconResourceType.IconUnit, (GameObject asset) => {
                    var icon = GameObject.Instantiate(asset, mIconAttachParent).GetComponent<IconUnit>();

                    m_popupNotice.SetStartCoroutine(icon.InitIcon(new IconUnit.IconUnitData()
                    {
                        unitId = _present.contentId
                    }));
                    icon.SetEnableButton(false);
                    icon.gameObject.SetActive(true);
                });
                

				s_unit_text.Record unitTextTable = StaticTextLoader.GetUnitText(_present.contentId);
				txtPresent = string.Format(StaticTextLoader.GetCommonText("Preset_Job_Unit"), unitTextTable.name);
				break;
		}

		// Content types the switch does not handle leave the title empty.
		mTxtTitle.text = txtPresent;
		mTxtDesc.text = _present.description;
		// For presents, the date column shows the deletion date.
		mTxtDate.text = _present.delete_date;
	}
    /// <summary>
	/// New表示を消す
	/// </summary>
	public void	UpdateNewIcon()
	{
		// UIオブジェクト設定されていなかったらやめましょう
		if(mObjNewIcon != null)
			mObjNewIcon.SetActive(false);
	}
    /// <summary>
    /// タブを更新する
    /// </summary>
    /// <param name="_tabType"></param>
    public void	SetTabUpdate(Popup_Notice.eTabType _tabType)
	{
		this.tabType = _tabType;
	}

    public void SetActive(Popup_Notice.eTabType _tabType)
    {
        // Hides the row unless its recorded kind equals the tab being shown; a present row, for
        // example, is hidden on the Notice tab.
        this.gameObject.SetActive(tabType == _tabType);
    }
}
