/*
 * Builds the owned-item grid shown in a DataScroll. SetUiUpdate filters the item master data by
 * category and owned amount, sizes one square from the target width, groups the items into rows of
 * four as CellData, and passes them to the scroll. When a row comes into view, its
 * ItemListScrollCell calls CreateItemIcon. That call makes four icons for the cell once, then
 * reuses them for whatever row the cell shows. Tapping an icon opens the item detail popup.
 */
using System.Collections.Generic;
using TMPro;
using UIIcon;
using UnityEngine;
using UnityEngine.UI;

public class ItemList : MonoBehaviour
{
    [SerializeField] private DataScroll m_dataScroll = null;
    [SerializeField] private RectTransform m_widthGetTarget = null;
    [SerializeField] private DataScrollController_Vertical m_dataScrollController = null;

    /// <summary>
    /// Items per row; both the row count and each row's slice of items come from it.
    /// </summary>
    static readonly int m_lineCount = 4;
    int m_onceSize;

	List<GameData.ItemData> m_itemDatas;

	List<CellData> m_cellDatas = new List<CellData>();

	public void SetUiUpdate(GameClass.eItemCategory _selectCategory)
	{
		// Without user or master item data, the previous list is left unchanged.
		if (DB.mUserItem == null || DB.mItemData == null)
		{
			return;
		}

		m_itemDatas = new List<GameData.ItemData>();
		for (int i = 0; i < DB.mItemData.Length; i++)
		{
			// 表示するタブでなければここまで
			if (DB.mItemData[i].category != _selectCategory)
			{
				continue;
			}

			UserData.UserItem user_data = DB.GetUserItemData(DB.mItemData[i].itemId);
			// Items the user does not have, or holds zero of, are left out.
			if (user_data == null || user_data.amount <= 0)
			{
				continue;
			}

			m_itemDatas.Add(DB.mItemData[i]);
		}

		// One square's side is the target width split into four: 600 wide gives 150, used as both
		// row height and icon size.
		m_onceSize = (int)(m_widthGetTarget.rect.width/ m_lineCount);
		CreateCellData();

		// 拡張スクロールの更新を行う
		m_dataScroll.Init(m_cellDatas);
	}

	public int GetViewItemCount()
	{
		return m_itemDatas.Count;
	}


	/// <summary>
	/// ４アイテム分で一つのセルとして生成する
	/// </summary>
	void CreateCellData()
	{
		m_cellDatas.Clear();

		// Rounds up so a partial last row still gets a cell: 10 items give ceil(2.5) = 3 rows, the
		// last holding 2.
		int cell_count = Mathf.CeilToInt( m_lineCount == 0 ? 0 : (float)m_itemDatas.Count / (float)m_lineCount );
		for (int i = 0; i < cell_count; ++ i)
		{
			m_cellDatas.Add(new CellData()
			{
				height = m_onceSize,
				offset = i,
                count = m_lineCount
			});
		}
	}

	/// <summary>
	/// 引数のセルにアイテムアイコンを生成し表示状態の更新を行う
	/// </summary>
	/// <param name="item_cell">アイテムを表示するセル</param>
	/// <param name="offset">セルのオフセット値</param>
	public void CreateItemIcon( ItemListScrollCell item_cell, int offset )
	{
		int   max_line_count = m_lineCount;

		// A row's first item index: offset 2 starts at item 8.
		int start_item_idx = max_line_count * offset;

		// 初めての生成の場合はオブジェクト生成を行う
		if (item_cell.iconItems == null)
		{
			item_cell.iconItems = new List<IconItem>();

			for (int i = 0; i < max_line_count; ++ i)
			{
                // Icons are created asynchronously, so iconItems can hold fewer than four entries
                // when the loop below runs. Slots without an icon yet are skipped.
                StaticResourcePool.GetAsync_UiIconObject(StaticResourcePool.eIconResourceType.IconItem, (GameObject asset) => {
					var icon_item = GameObject.Instantiate(asset, item_cell.transform).GetComponent<IconItem>();
                    icon_item.resourcePool = StaticResourcePool.ItemIconSpritePool;
                    icon_item.SetActiveMask(false);

                    icon_item.SetActiveCount(true);

                    GameObjectUtil.SetActiveWhenNeeded(icon_item.gameObject, true);
					icon_item.rectTransform.sizeDelta = new Vector2( m_onceSize, m_onceSize );
					item_cell.iconItems.Add(icon_item);
                });
            }
		}

		// アイテムの差し替えと表示状態の更新
		for (int i = start_item_idx; i < (start_item_idx + max_line_count); ++ i)
		{
			// Slots past the end of the data are hidden, such as the last two of a row holding 2
			// items.
			int list_idx = i - start_item_idx;

			// アイテムデータが無い or リスト上限へ到達した
			if (list_idx >= item_cell.iconItems.Count || i >= m_itemDatas.Count )
			{
				if ( list_idx < item_cell.iconItems.Count )
				{
					GameObjectUtil.SetActiveWhenNeeded(item_cell.iconItems[list_idx].gameObject, false);
				}
                
                continue;
			}

            // 既に同じアイテムが表示されている
            bool is_same_item = item_cell.iconItems[list_idx].initData != null && item_cell.iconItems[list_idx].initData.itemId == m_itemDatas[i].itemId;
            // A reused icon that already shows the same item id is not set up again.
            if (!is_same_item)
            {
                UserData.UserItem user_data = DB.GetUserItemData(m_itemDatas[i].itemId);

                if (user_data == null)
                {
                    // A missing user record is replaced by an amount of zero so the icon can still
                    // be set up.
                    user_data = new UserData.UserItem(){ itemId = m_itemDatas[i].itemId, amount = 0 };
                }

                // The coroutine goes into this position's slot, which ItemListScrollCell sized to
                // the row length.
                item_cell.iconCoroutine[list_idx] = item_cell.iconItems[list_idx].InitIcon(new IconItem.IconItemData()
                {
                    itemId = user_data.itemId,
                    itemCount = user_data.amount,
                });

                StartCoroutine(item_cell.iconCoroutine[list_idx]);

                item_cell.iconItems[list_idx].onPressIcon = OnClickItem;
                // Long press is cleared so a reused icon keeps no earlier handler.
                item_cell.iconItems[list_idx].onLongPressIcon = null;
            }
            GameObjectUtil.SetActiveWhenNeeded(item_cell.iconItems[list_idx].gameObject, true);
        }
	}

	/// <summary>
	/// アイテム押したときに反応するコールバック関数
	/// </summary>
	public void OnClickItem(IconItem.IconItemData _data)
    {
        if (_data == null)
        {
            return;
        }

        // Null data is ignored; otherwise the detail popup opens for that item id.
        PopupManager.Instance.Open<Popup_ItemDetail>(_data.itemId);
	}

	private System.Action OnClickUseConfirmOk(PopupQueHander _popup, int _itemId)
    {
        return () =>
        {
            Debug.Log("アイテム使用 id=" + _itemId);

            // 消費確認とアイテム詳細を閉じる
            PopupManager.Instance.Close(_popup);
            PopupManager.Instance.Close(_popup);
        }; 
    }

    private System.Action OnClickUseConfirmCancel(PopupQueHander _popup)
    {
        return () =>
        {
            // 消費確認を閉じる
            PopupManager.Instance.Close(_popup);
        };
    }
}
