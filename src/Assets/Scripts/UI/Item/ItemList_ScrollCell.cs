/*
 * One row of the item grid in the data scroll. UpdateContent takes the row's CellData from the
 * first argument, sets the row height, and makes sure there is one coroutine slot per item. It
 * then asks ItemList to create or refresh the icons for that row offset before the base update
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIIcon;

public class ItemListScrollCell : DataScrollCell
{
    [SerializeField] ItemList m_itemList = null;
    public List<IconItem> iconItems { get { return m_iconItems; } set { m_iconItems = value; } }
    public List<IEnumerator> iconCoroutine { get { return m_iconCoroutine; } set { m_iconCoroutine = value; } }
    List<IconItem> m_iconItems;
    List<IEnumerator> m_iconCoroutine = new List<IEnumerator>();
    CellData m_cellData;
    RectTransform m_rectTransform;
    /// <summary>
    /// The transform is cast to RectTransform once and cached.
    /// </summary>
    RectTransform rectTransform
    {
        get
        {
            if (m_rectTransform == null)
            {
                m_rectTransform = this.transform as RectTransform;
            }
            return m_rectTransform;
        }
    }


    public override void UpdateContent(params object[] _objects)
    {
        m_cellData = NullCheckUtil.GetDataFromObjectArray<CellData>(_objects, 0);

        // サイズを受け取りセルのサイズ初期化
        rectTransform.sizeDelta = new Vector2(0,m_cellData.height);

        // The slots are filled with nulls only on the cell's first update, so CreateItemIcon can
        // assign by index.
        if(m_iconCoroutine.Count <= 0)
        {
            for (int i = 0; i < m_cellData.count; ++i)
            {
                m_iconCoroutine.Add(null);
            }
        }

        // アイテムアイコン生成
        m_itemList.CreateItemIcon( this, m_cellData.offset );

        base.UpdateContent(_objects);
    }
}
