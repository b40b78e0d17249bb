/*
 * Lets the player choose how many of each roulette item to spend across three categories, and
 * reports the choice when the popup closes. PopupAwake maps each category to its group UI and
 * wires the header buttons, so it must run before Load. Load reads the input data and the decision
 * callback, then clones the template cell once per item, seeding counts from previously used
 * items. Count changes refresh the header toggles and clear the opposing Secret or Strange group.
 * OnPopupCloseBegin builds the export from the cells' counts and passes it to the callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ルーレットのサプリ消費ポップアップ
/// </summary>
public class Popup_UseRouletteItem : PopupBase
{
	#region Serialize

	[System.Serializable]
	public class GroupObject
	{
		[SerializeField]
		public CustomUButton headButton;
		[SerializeField]
		public Toggle headToggle;
		[SerializeField]
		public GameObject headMaskObject;
		[SerializeField]
		public Transform cellParent;
		[SerializeField]
		public GameObject cellListObject;
	}

	[SerializeField]
	private GroupObject m_secretGroup;
	[SerializeField]
	private GroupObject m_strangeGroup;
	[SerializeField]
	private GroupObject m_educationFreeGroup;
	[SerializeField]
	private RouletteUseItemCell m_originalRouletteCell;
	[SerializeField]
	private ScrollRect m_scrollRect;

	#endregion

	#region Callback

	private System.Action<UseRouletteItemExport> m_onDecisionUseItem;

	#endregion

	#region Variables

	/// <summary>
	/// Filled in PopupAwake; its three entries drive every per-category loop below.
	/// </summary>
	private readonly Dictionary<GameClass.eItemUseCategory, GroupObject> m_groupDic = new Dictionary<GameClass.eItemUseCategory, GroupObject>();
	/// <summary>
	/// One array per category, sized to that category's item count; a category with null items
	/// still gets an empty array, so after CreateCells all three keys exist.
	/// </summary>
	private readonly Dictionary<GameClass.eItemUseCategory, RouletteUseItemCell[]> m_cellDic = new Dictionary<GameClass.eItemUseCategory, RouletteUseItemCell[]>();
	public UseRouletteItemInput m_inputData;

	#endregion

	#region UnityFunction

	/// <summary>
	/// 閉じるを押されたときの処理
	/// </summary>
	public void OnClickClose()
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		PopupManager.Instance.Close(this);
	}

	/// <summary>
	/// Awake
	/// </summary>
	public override void PopupAwake()
    {
		m_groupDic.Add(GameClass.eItemUseCategory.RouletteSecret, m_secretGroup);
		m_groupDic.Add(GameClass.eItemUseCategory.RouletteStrange, m_strangeGroup);
		m_groupDic.Add(GameClass.eItemUseCategory.RouletteEducationFree, m_educationFreeGroup);
		foreach (KeyValuePair<GameClass.eItemUseCategory, GroupObject> groupKv in m_groupDic)
		{
			groupKv.Value.headButton.onClick.RemoveAllListeners();
			// Copying the key into a local gives each listener its own category to pass to
			// OnPressHeader.
			var temp = groupKv.Key;
			groupKv.Value.headButton.onClick.AddListener(() => OnPressHeader(temp));
		}
		// The template stays hidden; only its clones are shown.
		if (m_originalRouletteCell.gameObject.activeSelf)
			m_originalRouletteCell.gameObject.SetActive(false);
	}

	/// <summary>
	/// データをロードしつつオープンする
	/// </summary>
	public override IEnumerator Load(params object[] _param)
	{
		// Parameter 0 is the input data and parameter 1 the callback that receives the result on
		// close.
		m_inputData = _param.GetDataFromObjectArray<UseRouletteItemInput>(0);
		m_onDecisionUseItem = _param.GetDataFromObjectArray<System.Action<UseRouletteItemExport>>(1);
		CreateCells();
		return base.Load(_param);
	}

	/// <summary>
	/// Update
	/// </summary>
	protected override void Update()
	{
		// While the popup is opening, the scroll is forced back to the top every frame.
		if (GetState() == PopupQue.eState.PopupOpening)
			ResetScroll();
		base.Update();
	}

	#endregion

	#region Method

	/// <summary>
	/// Cell作成
	/// </summary>
	private void CreateCells()
	{
		foreach (KeyValuePair<GameClass.eItemUseCategory, GroupObject> groupKv in m_groupDic)
			_CreateCells(groupKv.Key, m_inputData[groupKv.Key], m_groupDic[groupKv.Key].cellParent);
		UpdateGroupToggle();
	}

	/// <summary>
	/// カテゴリのCell作成処理
	/// </summary>
	private void _CreateCells(GameClass.eItemUseCategory _useCategory, UIIcon.IconItem.IconItemData[] _itemData, Transform _parent)
	{
		// Registering the array before the null check keeps the category present in m_cellDic even
		// with no items.
		int itemCount = _itemData != null ? _itemData.Length : 0;
		m_cellDic.Add(_useCategory, new RouletteUseItemCell[itemCount]);
		if (_itemData == null)
			return;
		for (int i = 0; i < itemCount; i++)
		{
			var itemData = _itemData[i];
			var rouletteCell = Instantiate(m_originalRouletteCell, _parent);
			rouletteCell.gameObject.SetActive(true);
			rouletteCell.active = true;
			rouletteCell.activeInput = true;
			// The lambda captures the category, so each cell reports its count change with the
			// group it belongs to.
			rouletteCell.Init(itemData, (_count) => OnChangeItemCount(_count, _useCategory));
			m_cellDic[_useCategory][i] = rouletteCell;
			// The count comes from the matching usedItems entry, or 0 when there is none.
			rouletteCell.count = GetInputUsedItemCount(itemData.itemId);
		}
		// Categories with null items returned above, so their mask keeps the state it already had.
		if (m_groupDic.ContainsKey(_useCategory))
			UpdateGroupMask(m_cellDic[_useCategory], m_groupDic[_useCategory].headMaskObject);
	}

	/// <summary>
	/// 個数が変わった時のイベント
	/// </summary>
	private void OnChangeItemCount(int _count, GameClass.eItemUseCategory _useCategory)
	{
		// Only a positive count clears the other group; lowering a count to 0 just refreshes the
		// toggles.
		if (_count > 0)
			ResetCountAboutCanNotUseWith(_useCategory);
		UpdateGroupToggle();
	}

	/// <summary>
	/// 秘密の鍵と謎の鍵の同時利用を防ぐ
	/// 消費したほうが優先
	/// </summary>
	private void ResetCountAboutCanNotUseWith(GameClass.eItemUseCategory _useCategory)
	{
		RouletteUseItemCell[] targetCells = null;
		// RouletteEducationFree matches no case, so targetCells stays null and no cell is touched.
		switch (_useCategory)
		{
			case GameClass.eItemUseCategory.RouletteSecret:
				targetCells = m_cellDic.GetDataFromDictionary(GameClass.eItemUseCategory.RouletteStrange);
				break;
			case GameClass.eItemUseCategory.RouletteStrange:
				targetCells = m_cellDic.GetDataFromDictionary(GameClass.eItemUseCategory.RouletteSecret);
				break;
		}
		if (targetCells.IsNullOrEmpty_Collection())
			return;
		foreach (var cell in targetCells)
		{
			// E.g. raising a Secret cell to 1 while a Strange cell holds 2 sets that Strange cell
			// to 0; the Secret counts stay.
			if (cell.count <= 0)
				continue;
			cell.count = 0;
		}
	}

	/// <summary>
	/// トグルの名前の選択状態を更新
	/// </summary>
	private void UpdateGroupToggle()
	{
		foreach (KeyValuePair<GameClass.eItemUseCategory, GroupObject> groupKv in m_groupDic)
		{
			var targetCells = m_cellDic.GetDataFromDictionary(groupKv.Key);
			UpdateGroupToggle(targetCells, groupKv.Value.headToggle);
		}
	}

	/// <summary>
	/// トグルの名前の選択状態を更新
	/// </summary>
	private void UpdateGroupToggle(RouletteUseItemCell[] _cells, Toggle _toggle)
	{
		// A group with no cell array shows its toggle off.
		if (_cells == null)
		{
			_toggle.isOn = false;
			return;
		}
		// On when any cell has a count above zero; null cells count as zero.
		var isAnyCount = _cells.Any(_item => (_item == null ? 0 : _item.count) > 0);
		_toggle.isOn = isAnyCount;
	}

	/// <summary>
	/// グループのマスクの表示状態を更新
	/// </summary>
	private void UpdateGroupMask(RouletteUseItemCell[] _cells, GameObject _mask)
	{
		// The Unity bool check also skips a destroyed mask object.
		if (!_mask)
			return;
		if (_cells == null)
		{
			_mask.SetActiveWhenNeeded(true);
			return;
		}
		// The mask shows when no cell can take any item; e.g. maxCounts 0 and 0 show it, while one
		// cell with maxCount 3 hides it.
		var isActive = !_cells.Any(_item => (_item == null ? 0 : _item.maxCount) > 0);
		_mask.SetActiveWhenNeeded(isActive);
	}

	/// <summary>
	/// Scrollのリセット
	/// </summary>
	private void ResetScroll()
	{
		if (!m_scrollRect)
			return;
		// Vector2.up is (0, 1), and a vertical normalized position of 1 is the top of the content.
		m_scrollRect.normalizedPosition = Vector2.up;
	}

	#endregion

	#region UIButtonEvent

	/// <summary>
	/// グループの表示を切り替える
	/// </summary>
	public void OnPressHeader(GameClass.eItemUseCategory _useCategory)
	{
		SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
		foreach (KeyValuePair<GameClass.eItemUseCategory, GroupObject> groupKv in m_groupDic)
		{
			// Only the pressed category's list stays visible; SetActive is called only where the
			// state actually changes.
			var isTargetCategory = _useCategory == groupKv.Key;
			if (groupKv.Value.cellListObject.activeSelf != isTargetCategory)
				groupKv.Value.cellListObject.SetActive(isTargetCategory);
		}
		ResetScroll();
	}

	#endregion

	#region ExportMethod

	/// <summary>
	/// 閉じると同時に呼ばれる
	/// </summary>
	public override void OnPopupCloseBegin()
	{
		// The export is built from the cells before base closing runs.
		var exportData = CreateExportData();
		m_onDecisionUseItem.Execute_Action(exportData);
		base.OnPopupCloseBegin();
	}

	/// <summary>
	/// 戻り値の作成
	/// </summary>
	private UseRouletteItemExport CreateExportData()
	{
		var result = new UseRouletteItemExport();
		// Strange wins when any Strange cell holds a count; otherwise the Secret items are
		// exported, which may be an empty array.
		result.isUseStrange = m_cellDic.ContainsKey(GameClass.eItemUseCategory.RouletteStrange)
			&& m_cellDic[GameClass.eItemUseCategory.RouletteStrange].Any(_item => _item.count > 0);
		if (result.isUseStrange)
			result.rouletteSecretOrStrangeItems = FilterResultIconData(GameClass.eItemUseCategory.RouletteStrange);
		else
			result.rouletteSecretOrStrangeItems = FilterResultIconData(GameClass.eItemUseCategory.RouletteSecret);
		result.rouletteEducationFreeItems = FilterResultIconData(GameClass.eItemUseCategory.RouletteEducationFree);
		return result;
	}

	/// <summary>
	/// UI全体のセルから後処理に利用するアイテムだけをフィルタして返す
	/// </summary>
	private UIIcon.IconItem.IconItemData[] FilterResultIconData(GameClass.eItemUseCategory _category)
	{
		if (!m_cellDic.ContainsKey(_category))
			return new UIIcon.IconItem.IconItemData[0];
		if (m_cellDic[_category].IsNullOrEmpty_Collection())
			return new UIIcon.IconItem.IconItemData[0]; 
		// Only cells with a positive count are exported, each as new data with the item id and
		// chosen count; e.g. counts 0, 2, 1 yield two entries.
		var result = m_cellDic[_category]
			.Where(_item => _item.count > 0)
			.Select(_item =>
				{
					var newIconData = new UIIcon.IconItem.IconItemData()
					{
						itemId = _item.itemData.itemId,
						itemCount = _item.count
					};
					return newIconData;
				}).ToArray();
		return result;
	}

	/// <summary>
	/// PopupInputの値を取得する
	/// </summary>
	private int GetInputUsedItemCount(int _itemId)
	{
		if (m_inputData == null)
			return 0;
		if (m_inputData.usedItems == null)
			return 0;
		// The first non-null entry with a matching item id gives the count; later entries with
		// that id are ignored.
		var targetData = m_inputData.usedItems.FirstOrDefault(_item => _item != null && _item.itemId == _itemId);
		if (targetData == null)
			return 0;
		return targetData.itemCount;
	}

	/// <summary>
	/// 消費アイテムのPopup入力データ
	/// </summary>
	public class UseRouletteItemInput
	{
		public UIIcon.IconItem.IconItemData[] rouletteSecretItems;
		public UIIcon.IconItem.IconItemData[] rouletteStrangeItems;
		public UIIcon.IconItem.IconItemData[] rouletteEducationFreeItems;
		/// <summary>
		/// Earlier choices looked up by item id to seed cell counts in every category.
		/// </summary>
		public UIIcon.IconItem.IconItemData[] usedItems;

		/// <summary>
		/// Each of the three categories maps to its own array; any other category reads as null and
		/// ignores writes.
		/// </summary>
		public UIIcon.IconItem.IconItemData[] this[GameClass.eItemUseCategory _category]
		{
			get
			{
				switch(_category)
				{
					case GameClass.eItemUseCategory.RouletteSecret:
						return rouletteSecretItems;
					case GameClass.eItemUseCategory.RouletteStrange:
						return rouletteStrangeItems;
					case GameClass.eItemUseCategory.RouletteEducationFree:
						return rouletteEducationFreeItems;
					default:
						return null;
				}
			}
			set
			{
				switch (_category)
				{
					case GameClass.eItemUseCategory.RouletteSecret:
						rouletteSecretItems = value;
						break;
					case GameClass.eItemUseCategory.RouletteStrange:
						rouletteStrangeItems = value;
						break;
					case GameClass.eItemUseCategory.RouletteEducationFree:
						rouletteEducationFreeItems = value;
						break;
				}
			}
		}
	}

	/// <summary>
	/// 消費アイテムのPopup出力データ
	/// </summary>
	public class UseRouletteItemExport
	{
		public bool isUseStrange;
		public UIIcon.IconItem.IconItemData[] rouletteSecretOrStrangeItems;
		public UIIcon.IconItem.IconItemData[] rouletteEducationFreeItems;
		/// <summary>
		/// Builds a new array of the Secret-or-Strange items followed by the education-free items;
		/// null parts are skipped, so an empty array results rather than null.
		/// </summary>
		public UIIcon.IconItem.IconItemData[] usedItems
		{
			get
			{
				var itemList = new List<UIIcon.IconItem.IconItemData>();
				if (rouletteSecretOrStrangeItems != null)
					itemList.AddRange(rouletteSecretOrStrangeItems);
				if (rouletteEducationFreeItems != null)
					itemList.AddRange(rouletteEducationFreeItems);
				return itemList.ToArray();
			}
		}
	}

	#endregion
}
