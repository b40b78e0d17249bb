/*
 * Shows a sortable list of units to choose a replacement from. Load connects the list's selection
 * to OnSelectUnit, takes the caller's callback and the ids of units in use, builds the list with
 * the saved sort type and prepares the sort labels. The sort button opens a vertical select list
 * of those labels. Choosing an entry rebuilds the list, updates the label, closes the selector and
 * saves the choice. While the opening animation runs, the scroll position is reset every frame.
 */
using System.Collections;
using System.Collections.Generic;
using GameClass;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Popup_UnitListChange : PopupBase
{
    [SerializeField]
    private UnitChangeList m_unitChangeList;
    [SerializeField]
    private TextMeshProUGUI m_title;
    [SerializeField]
    private TextMeshProUGUI m_sort;
    [SerializeField]
    private TextMeshProUGUI m_sortButtonText;
    [SerializeField]
    private TextMeshProUGUI m_returnButtonText;

    private bool m_isOpening;
    /// <summary>
    /// -1 means no unit is selected; ResetUnitId restores this value.
    /// </summary>
    private int m_unitId = -1;
    private int[] m_usingUnitIds;
    private System.Action<int> m_onSelectUnit;
    /// <summary>
    /// Position i holds the text for the i-th value of eUnitSortType. OnSelectSortFromPopup casts
    /// the chosen index straight to the enum, so the two line up when the enum values run 0, 1, 2
    /// and so on.
    /// </summary>
    private List<string> m_sortTexts = new List<string>();

    private PopupQueHander m_unitSortSelectHandler;

    /// <summary>
    /// A one-element key path that selects the template used for the sort label.
    /// </summary>
    private static readonly string[] SORT_NAME_TEMPLATE_PATH = new string[]{"UnitSort_SortTemplate"};

    public override IEnumerator Load(params object[] _param)
    {
        m_unitChangeList.onSelectUnit = this.OnSelectUnit;
        m_onSelectUnit = NullCheckUtil.GetDataFromObjectArray<System.Action<int>>(_param, 0);
        m_usingUnitIds = NullCheckUtil.GetDataFromObjectArray<int[]>(_param, 1);

        GameClass.eUnitSortType type = SaveDataManager.Get_UnitSortType();
        m_unitChangeList.Init(type, m_usingUnitIds);

        CreateSortTextList();
        ChangeSortLabel(type);
        
        return base.Load(_param);
    }

    private void CreateSortTextList()
    {
        // Appends without clearing, and Load calls it once per popup instance.
        foreach(GameClass.eUnitSortType sort in System.Enum.GetValues(typeof(GameClass.eUnitSortType)))
        {
            m_sortTexts.Add(StaticTextLoader.GetUnitChangeSortText(sort));
        }
    }

    public void ResetUnitId()
    {
        m_unitId = -1;
    }

    public override void OnPopupOpenBegin()
    {
        m_isOpening = true;
        base.OnPopupOpenBegin();
    }

    public override void OnPopupOpenEnd()
    {
        m_isOpening = false;
        base.OnPopupOpenEnd();
    }

    protected override void Update()
    {
        // オープン中はスクロールポジションを更新しない
        if(m_isOpening)
        {
            m_unitChangeList.ResetScrollPosition();
        }
        
        base.Update();
    }

    public override void OnPopupCloseBegin()
    {
        // Clearing the callback stops selections made during the close animation from reaching the
        // caller.
        m_onSelectUnit = null;
        base.OnPopupCloseBegin();
    }

    private void OnSelectUnit(int _unitId)
    {
        // Negative ids such as -1 are ignored and leave the stored id unchanged.
        if (_unitId < 0)
        {
            return;
        }

        m_unitId = _unitId;

        NullCheckUtil.Execute_Action(m_onSelectUnit, m_unitId);
    }

    public void OnPressSort()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        m_unitSortSelectHandler = PopupManager.Instance.Open<Popup_VerticalSelectList>(m_sortTexts, (System.Action<int>)OnSelectSortFromPopup);
    }

    private void OnSelectSortFromPopup(int _sortType)
    {
        // The selector's index is cast directly, so index 0 becomes the first sort type.
        GameClass.eUnitSortType type = (GameClass.eUnitSortType)_sortType;
        
        m_unitChangeList.Init(type, m_usingUnitIds);

        ChangeSortLabel(type);

        if(m_unitSortSelectHandler != null)
        {
            PopupManager.Instance.Close(m_unitSortSelectHandler);
            m_unitSortSelectHandler = null;
        }
        // Saved so that the next Load starts with this sort type.
        SaveDataManager.SetUnitSortType(type);
    }

    private void ChangeSortLabel(GameClass.eUnitSortType _type)
    {
        if(!m_sort)
        {
            return;
        }

        string template = StaticTextLoader.GetBranchText(SORT_NAME_TEMPLATE_PATH);
        // A missing template blanks the label; otherwise the sort name fills {0} of the template.
        if(template == null)
        {
            m_sort.text = string.Empty;
            return;
        }

        m_sort.text = string.Format(template, StaticTextLoader.GetUnitChangeSortText(_type));
    }

    public void OnPressClose()
    {
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_CANCEL);
        PopupManager.Instance.Close(this);

        // The sort selector is closed as well if it is still open.
        if(m_unitSortSelectHandler != null)
        {
            PopupManager.Instance.Close(m_unitSortSelectHandler);
            m_unitSortSelectHandler = null;
        }
    }
}
