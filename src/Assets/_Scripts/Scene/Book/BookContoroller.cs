/*
 * Drives a unit picture-book screen with three states: the scrolling list, a single-unit detail
 * view and a castle view. UpdateeTab filters the unit table by the selected tab, updates the
 * seen/total counters and rebuilds rows of four units for the data scroll. Pressing an icon opens
 * the detail view, where next/prev step through the filtered list and skip units that are neither
 * owned nor encountered. SetActiveUnitInfo turns panels, header and footer banner on or off from
 * m_eBookState. Load hands ShowSerif to the detail view as its callback, so the speech line can
 * only appear after Load has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static GameData;
using GameClass;
using static UserData;

public class BookContoroller : MonoBehaviour
{
	/// <summary>
	/// Units per grid row; InitCellDatas divides both the container width and the filtered unit
	/// count by it.
	/// </summary>
	private static readonly int m_lineCount = 4;

	public enum eBookState
	{
		List,
		UnitInfo,
		Castle,
	}

	public enum eTabType
	{
		All,
		ScoutAlready,
		NotScouted,
	}

	//----------------------------
	// エディター
	//----------------------------

	[SerializeField] private DataScroll m_dataScroll;
	[SerializeField] private RectTransform m_widthGetTarget;
	[SerializeField] private DataScrollController_Vertical m_dataScrollController;
	/// <summary>
	/// Row height in pixels, set to one column's width so each row is as tall as a cell is wide.
	/// </summary>
	private int m_onceSize;
	[SerializeField] private BookUnitInfo m_unitInfo;

	[SerializeField] private GameObject m_BookListObj;
	[SerializeField] private BookCastle m_BookCastle;
	[SerializeField] private GameObject m_Remaining;

	[SerializeField] private TextMeshProUGUI m_ViewCount;
	[SerializeField] private TextMeshProUGUI m_TotalCount;
	[SerializeField] private TextMeshProUGUI m_Serif;
	[SerializeField] private Animator m_SerifAnimation;
	[SerializeField] private TextMeshProUGUI m_PictureBookNone;

	//----------------------------
	// メンバー
	//----------------------------

	private List<CellData> m_cellDatas = new List<CellData>();
	private SerifVoice m_system_voice = new SerifVoice();

	// 図鑑ユニット表示制御
	private List<UnitData> m_viewUnitDatas;
	// 表示インデックス
	private int m_selectUnitInfoIndex = -1;

	private eBookState m_eBookState;
	private eTabType m_eTabtype;

	/// <summary>
	/// Remembers whether the serif bubble is shown, so ChangeSerifVisiblity fires animator triggers
	/// only when visibility actually changes.
	/// </summary>
	private bool m_is_serif_show;

	//----------------------------
	// 基底関数
	//----------------------------

	//-----------
	public IEnumerator Load()
	{
		// カメラ設定
		Canvas bookCanvas = GetComponent<Canvas>();
		if (bookCanvas != null)
			bookCanvas.worldCamera = GameManager.Instance.GetUICamera();

		// Lets the detail view call back into this controller after a voice starts, so the
		// matching serif text appears.
		m_unitInfo.showSerif = ShowSerif;

		yield break;
	}

	//-----------
	public IEnumerator Init()
	{
		GameManager.Instance.GetHeader().Open();
		BannerManager.Instance.SetFooterBannerActive(true);

		// Init always starts on the All tab.
		m_eTabtype = eTabType.All;
		UpdateeTab();

		// The castle's Init result decides whether the m_Remaining marker is shown.
		bool remain = m_BookCastle.Init();
		GameObjectUtil.SetActiveWhenNeeded(m_Remaining, remain);

		yield break;
	}

	//-----------
	// タブ状態更新
	//-----------
	public void UpdateeTab()
	{
		m_viewUnitDatas = new List<UnitData>();

		int view = 0;
		int total = 0;
		// Sorts the shared DB.mUnitData array in place by bookNumber, so list order and every
		// index taken from m_viewUnitDatas follow book number.
		System.Array.Sort<UnitData>(DB.mUnitData, (UnitData a, UnitData b) => { return a.bookNumber - b.bookNumber; } );
		for(int i = 0; i < DB.mUnitData.Length; ++i)
		{
			//図鑑に出ないものをスキップ
			if(DB.mUnitData[i].bookNumber <= 0)
				continue;
			bool IsShow = true;
			// All lists every book unit and counts owned-or-encountered ones as seen; ScoutAlready
			// totals owned-or-encountered units and lists only owned ones; NotScouted totals every
			// book unit and lists those encountered but not owned. Example: 10 book units, 3
			// owned, 2 only encountered: All shows 5/10 with 10 icons, ScoutAlready 3/5 with 3
			// icons, NotScouted 2/10 with 2 icons.
			switch (m_eTabtype)
			{
				case eTabType.All:
					++total;
					if (IsScoutAlready(DB.mUnitData[i].unitId) || IsEncounter(DB.mUnitData[i].unitId))
						++view;
					break;
				case eTabType.ScoutAlready:
					if (IsEncounter(DB.mUnitData[i].unitId) || IsScoutAlready(DB.mUnitData[i].unitId))
						++total;
					IsShow = IsScoutAlready(DB.mUnitData[i].unitId);
					if (IsShow)
						++view;
					break;
				case eTabType.NotScouted:
					++total;
					IsShow = IsEncounter(DB.mUnitData[i].unitId);
					if (IsShow)
						++view;
					break;
			}
			
			if (IsShow)
				m_viewUnitDatas.Add(DB.mUnitData[i]);
		}

		//メッセージを表示するか
		if (m_PictureBookNone != null)
		{
			switch (m_eTabtype)
			{
				case eTabType.All:
					m_PictureBookNone.gameObject.SetActive(false);
					break;
				case eTabType.ScoutAlready:
					m_PictureBookNone.text = StaticTextLoader.GetCommonText("PictureBookNone_ScoutAlready");
					// The empty-list message appears only on the filtered tabs, and only when
					// nothing matched.
					m_PictureBookNone.gameObject.SetActive(view <= 0);
					break;
				case eTabType.NotScouted:
					m_PictureBookNone.text = StaticTextLoader.GetCommonText("PictureBookNone_NotScouted");
					m_PictureBookNone.gameObject.SetActive(view <= 0);
					break;
			}
		}

		m_ViewCount.text = view.ToString();
		m_TotalCount.text = total.ToString();

		InitCellDatas();
	}

	private bool IsScoutAlready(int _unit_id)
	{
		UserUnit userUnit = DB.GetUserUnit(_unit_id);
		return (userUnit != null);
	}

	/// <summary>
	/// True only for units seen but not owned; an owned unit returns false here, so this and
	/// IsScoutAlready never both hold.
	/// </summary>
	private bool IsEncounter(int _unit_id)
	{
		UserUnit userUnit = DB.GetUserUnit(_unit_id);
		if(userUnit != null)
			return false;

		return (DB.GetEncounterUnit(_unit_id) != null);
	}

	/// <summary>
	/// セルデータ更新
	/// </summary>
	public void InitCellDatas()
	{
		// セルサイズ決定
		m_onceSize = (int)(m_widthGetTarget.rect.width / (float)m_lineCount);

		// Cells are rebuilt from scratch on every tab change.
		m_cellDatas.Clear();

		// セルの数を決定
		int num = Mathf.CeilToInt(m_lineCount == 0? 0 : (float)m_viewUnitDatas.Count / (float)m_lineCount);

		// セル生成
		for (int i = 0; i < num; ++i)
		{
			// Every row cell shares the whole filtered list and carries its row number in offset;
			// for example 9 units give ceil(9/4) = 3 rows with offsets 0, 1 and 2.
			m_cellDatas.Add(new CellData()
				{
					count = m_lineCount,
					height = m_onceSize,
					offset = i,
					data = m_viewUnitDatas
				});
		}

		m_dataScroll.Init(m_cellDatas);
	}

	public void SetActiveUnitInfo()
	{
		// Exactly one of the three panels is active, chosen from m_eBookState; the castle view
		// also hides the header and footer banner.
		m_unitInfo.gameObject.SetActive(m_eBookState == eBookState.UnitInfo);
		m_BookListObj.SetActive(m_eBookState == eBookState.List);
		m_BookCastle.gameObject.SetActive(m_eBookState == eBookState.Castle);

		if (m_eBookState == eBookState.Castle)
		{
			GameManager.Instance.GetHeader().Close();
			BannerManager.Instance.SetFooterBannerActive(false);
		}
		else
		{
			GameManager.Instance.GetHeader().Open();
			BannerManager.Instance.SetFooterBannerActive(true);
		}
	}

	#region --- 呼び出し ---
	public void OnPressUnitInfo(BookUnitIcon _data)
	{
		// Icons react only in the list state, and empty icons (neither owned nor encountered) are
		// ignored.
		if (m_eBookState != eBookState.List)
			return;
		if (_data.GetIconState == BookUnitIcon.eIconState.Empty)
			return;

        m_eBookState = eBookState.UnitInfo;

		// ユニット情報取得
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		UnitData newData = DB.GetUnitData(_data.GetUnitId);

		// Remembers the unit's position in the filtered list so next/prev can step from it.
		m_selectUnitInfoIndex = m_viewUnitDatas.FindIndex((UnitData _item) => { return _item.unitId == _data.GetUnitId; } );

		m_unitInfo.SetData(newData);

		SetActiveUnitInfo();
	}

	public void OnPressTabAll()
	{
		// Tab handlers do nothing when the tab is already selected, so no sound plays and no
		// rebuild happens.
		if (m_eTabtype == eTabType.All)
			return;

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		m_eTabtype = eTabType.All;
		UpdateeTab();
	}

	public void OnPressTabScoutAlready()
	{
		if (m_eTabtype == eTabType.ScoutAlready)
			return;

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		m_eTabtype = eTabType.ScoutAlready;
		UpdateeTab();
	}

	public void OnPressTabNotScouted()
	{
		if (m_eTabtype == eTabType.NotScouted)
			return;

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		m_eTabtype = eTabType.NotScouted;
		UpdateeTab();
	}

	public void OnPressMeetTheKing()
	{
		if(m_eBookState != eBookState.List)
			return;

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		m_eBookState = eBookState.Castle;
		// The castle is given a close callback that hides the remaining marker and returns to the
		// list; the SetActiveUnitInfo call below shows the castle right away.
		m_BookCastle.Init(() =>
		{
			GameObjectUtil.SetActiveWhenNeeded(m_Remaining, false);
			m_eBookState = eBookState.List;
			SetActiveUnitInfo();
			return;
		}
		);
		SetActiveUnitInfo();
	}

	public void OnPressHome()
	{
		if(m_eBookState != eBookState.List)
			return;

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);

		// Goes back to the main game only when a stage is in progress and the player came from it;
		// otherwise goes home.
		if(DB.IsStagePlaying && SceneManager.Instance.PrevScene == SceneManager.eScene.MainGame)
			SceneManager.Instance.ChangeScene(SceneManager.eScene.MainGame);
		else
			SceneManager.Instance.ChangeScene(SceneManager.eScene.Home);
	}
	#endregion --- 呼び出し ---

	#region --- UnitInfo ---
	public void OnPressUnitInfoBack()
	{
		if(m_eBookState != eBookState.UnitInfo)
			return;

		// The serif bubble is hidden before leaving the detail view.
		ChangeSerifVisiblity(false);

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		m_eBookState = eBookState.List;
		SetActiveUnitInfo();
	}

	public void OnPressUnitInfoNext()
	{
		ChangeSerifVisiblity(false);

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		m_selectUnitInfoIndex = GetNextInfoIndex();

		if(m_selectUnitInfoIndex >= m_viewUnitDatas.Count)
			m_selectUnitInfoIndex = 0;

		m_unitInfo.SetData(m_viewUnitDatas[m_selectUnitInfoIndex]);
	}

	/// <summary>
	/// Steps forward with wrap-around to the next owned or encountered unit, trying at most Count
	/// candidates; e.g. index 4 in a list of 5 tries 0 first. After a full lap with no match it
	/// ends back on the starting index.
	/// </summary>
	private int GetNextInfoIndex()
	{
		int max = m_viewUnitDatas.Count;
		if(max <= 0)
			return m_selectUnitInfoIndex;
		int i = m_selectUnitInfoIndex;

		for (int safeCount = 0 ; safeCount < max ; ++safeCount)
		{
			//次の候補を選ぶ
			i = (int)Mathf.Repeat(i + 1, max);

			//候補が有効かどうか判定、有効だったら表示する
			if (IsEncounter(m_viewUnitDatas[i].unitId) || IsScoutAlready(m_viewUnitDatas[i].unitId))
				break;
		}

		return i;
	}

	public void OnPressUnitInfoPrev()
	{
		ChangeSerifVisiblity(false);

		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

		m_selectUnitInfoIndex = GetPrevInfoIndex();

		if(m_selectUnitInfoIndex < 0)
			m_selectUnitInfoIndex = m_viewUnitDatas.Count-1;

		m_unitInfo.SetData(m_viewUnitDatas[m_selectUnitInfoIndex]);
	}

	/// <summary>
	/// Same as GetNextInfoIndex but stepping backward; Repeat turns -1 into Count-1, so index 0 in
	/// a list of 5 tries 4 first.
	/// </summary>
	private int GetPrevInfoIndex()
	{
		int max = m_viewUnitDatas.Count;
		if(max <= 0)
			return m_selectUnitInfoIndex;
		int i = m_selectUnitInfoIndex;

		for (int safeCount = 0 ; safeCount < max ; ++safeCount)
		{
			//次の候補を選ぶ
			i = (int)Mathf.Repeat(i - 1, max);

			//候補が有効かどうか判定、有効だったら表示する
			if (IsEncounter(m_viewUnitDatas[i].unitId) || IsScoutAlready(m_viewUnitDatas[i].unitId))
				break;
		}

		return i;
	}
	#endregion

	public void OnClickVoiceBtn()
	{
		// Hides the old serif; it comes back through ShowSerif once the new voice actually plays.
		ChangeSerifVisiblity(false);
		m_unitInfo.PlayVoice();
	}

	public void ShowSerif()
	{
		// A unit that shares a boss's sound uses that boss's id, and 0 means it has none, so the
		// unit's own id is used.
		int sameBossID = StaticTextLoader.GetSameSoundBossInfo(m_unitInfo.UnitId);
		if(sameBossID == 0)
			sameBossID = m_unitInfo.UnitId;

		//キャラ情報
		s_unit_voice.Record x = StaticTextLoader.GetUnitVoice(sameBossID);
		m_Serif.text = x.message;

		ChangeSerifVisiblity(true);
	}

	public void ChangeSerifVisiblity(bool show)
	{
		if(show)
		{
			if (!m_is_serif_show)
				m_SerifAnimation.SetTrigger("show");

			m_is_serif_show = true;
		}
		else
		{
			if (m_is_serif_show)
				m_SerifAnimation.SetTrigger("hide");

			m_is_serif_show = false;
		}
	}
}
