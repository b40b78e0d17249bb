/*
 * Lays out a vertical list with a fixed pool of max reused cells. SetData stores the items, builds
 * running height totals and sets the content parent's height to their sum. InitCells rebuilds the
 * pool from a hidden template. UpdateCells centres the pool on one data index, binds nearby items
 * to the cells and places each one by its own data index. Cell heights stay as in the template.
 * Call SetData and InitCells first, because UpdateCells returns early while the pool is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// コントローラー 上下開放スクロール
/// </summary>
public class DataScrollController_Vertical : MonoBehaviour, IScrollCellController
{
    /// <summary>
    /// void InitCellContent(int _cellIndex, int _dataIndex)
    /// セルのView初期化で生成するセル
    /// </summary>
    [SerializeField] private DataScrollCell m_originalScrollCell;
    [SerializeField] RectTransform m_cellParent;
    [SerializeField] public int max;

    private List<CellData> m_cellDatas;

    protected float paddingTop = 0;
    protected float paddingBottom = 0;
    private int m_cellDataCount;
    /// <summary>
    /// Total height of all items; it becomes the content parent's height.
    /// </summary>
    private int m_cellSumHeight;
    private int m_cellCount;

    private List<DataScrollCell> m_cells = new List<DataScrollCell>();
    /// <summary>
    /// Entry i holds the summed heights of items 0 to i, used to place each cell.
    /// </summary>
    private List<int> m_cellSumHeights = new List<int>();
    //初期化あり
    public void SetData(List<CellData> _cellDatas)
    {
        //cellデータをセット
        m_cellDatas = _cellDatas;
        //cellの高さデータをクリアしておく
        m_cellSumHeights.Clear();
        //cellデータがなければ
        if (m_cellDatas == null)
        {
            // With no list, the counts are reset but the parent's size is left unchanged.
            m_cellDataCount = 0;
            m_cellSumHeight = 0;
            return;
        }
        //cellの配列が存在するだけ取得
        m_cellDataCount = m_cellDatas.Count();
        //cellの高さを求める
        CreateCellHeightData();
        //高さ求めたらrectTransformにセット
        m_cellParent.sizeDelta = new Vector2(m_cellParent.sizeDelta.x, m_cellSumHeight);
    }

    private void CreateCellHeightData()
    {
        //0に戻す
        int length = 0;
        //cellがある分だけループ
        for (int i = 0, m = m_cellDataCount; i < m; ++i)
        {
            //cellの高さセット
            int cellHeight = (m_cellDatas == null ? 0 : m_cellDatas[i].height);
            //高さを足した値をlengthに代入
            length += cellHeight;
            //Listに追加
            this.m_cellSumHeights.Add(length);
        }
        //一番下の位置取得
        m_cellSumHeight = length;
    }

    public void InitCells()
    {
        //cellのオリジナルを一旦外す
        m_originalScrollCell.gameObject.SetActive(false);
        //scrollviewにあるcellのデータがあればcellのオブジェクトを削除
        foreach (DataScrollCell cell in m_cells)
        {
            Destroy(cell.gameObject);
        }
        //cellDataを削除
        m_cells.Clear();
        //cell数初期化
        m_cellCount = 0;
        // After this loop m_cellCount equals max, and every clone starts inactive under
        // m_cellParent.
        for (int i = 0; i < max; ++i)
        {
            //ｃellのデータを追加
            m_cells.Add(Instantiate(m_originalScrollCell, m_cellParent));
            //一旦非アクティブ
            m_cells[i].gameObject.SetActive(false);
            //cellの数を追加
            m_cellCount++;
        }
    }
    //cell更新がある場合、_count分データを更新
    public void UpdateCells(int _count)
    {
        //cellがなければ
        if (m_cells.Count <= 0)
        {
            return;
        }
        //cellViewの更新
        UpdateCellView(_count);
    }

    private void UpdateCellView(int _mainTarget)
    {
        // Returns early only when both the configured pool size and the built pool are empty.
        bool IsNothingData = max <= 0 && !(m_cellCount > 0);
        //データがなければリターン
        if (IsNothingData)
        {
            return;
        }
        //最低0以上、あるデータ数までを_mainTargetの数に反映
        _mainTarget = Mathf.Clamp(_mainTarget, 0, m_cellDataCount - 1);

        int TopCount = 0;
        int BottomCount = 0;
        //_mainTargetを位置とする場合、指定した数で表示できる上と下のcell数を返す
        GetCellCountWithDataLength(_mainTarget, out TopCount, out BottomCount);
        MoveCellAndUpdateView(_mainTarget, TopCount, BottomCount);
    }

    /// <summary>
    /// 中央にブロックを配置して、上方向と下方向にブロックを移動して行く。
    /// </summary>
    /// <param name="_mainTarget">The main target.</param>
    /// <param name="_cellTopCount">The cell top count.</param>
    /// <param name="_cellBottomCount">The cell bottom count.</param>
    private void MoveCellAndUpdateView(int _mainTarget, int _cellTopCount, int _cellBottomCount)
    {
        int topCount = 1;
        int bottomCount = 1;

        // Slot 0 always holds the centre item; later slots fill the items above, then below, and
        // surplus slots are hidden, so a slot's index says nothing about its item.
        InitCellContent(0, _mainTarget);

        for (int i = 1; i < m_cellCount; i++)
        {
            if (topCount <= _cellTopCount)
            {
                InitCellContent(i, _mainTarget - topCount);
                topCount++;
            }
            else if (bottomCount <= _cellBottomCount)
            {
                InitCellContent(i, _mainTarget + bottomCount);
                bottomCount++;
            }
            else
            {
                if (m_cells[i].gameObject.activeSelf)
                {
                    m_cells[i].gameObject.SetActive(false);
                }
            }
        }
    }

    private void GetCellCountWithDataLength(int _mainTarget, out int _topCellCount, out int _bottomCellCount)
    {
        int topDataLength = Mathf.Max(0, _mainTarget);
        int bottomDataLength = m_cellDataCount - (_mainTarget + 1);

        // -1　大本のセルを抜いた数
        float NumPerSaidc = (m_cellCount - 1) / 2.0f;
        //切り捨て
        int initTop = Mathf.FloorToInt(NumPerSaidc);
        //切り上げ
        int initBottom = Mathf.CeilToInt(NumPerSaidc);

        // A side with too little data passes its surplus to the other side. Example: 4 cells, 6
        // items, centre 5 starts at 1 above and 2 below; nothing lies below, so the split becomes
        // 3 above and 0 below. When both sides are short, the counts stay as they are.
        int addOrSubtractValue_Top = initTop - topDataLength;
        int addOrSubtractValue_Bottom = initBottom - bottomDataLength;

        if (addOrSubtractValue_Top < 0 && addOrSubtractValue_Bottom > 0)
        {
            initTop = initTop + addOrSubtractValue_Bottom;
            initBottom = initBottom - addOrSubtractValue_Bottom;
        }
        else if (addOrSubtractValue_Top > 0 && addOrSubtractValue_Bottom < 0)
        {
            initTop = initTop - addOrSubtractValue_Top;
            initBottom = initBottom + addOrSubtractValue_Top;
        }

        _topCellCount = initTop;
        _bottomCellCount = initBottom;
    }

    protected virtual void InitCellContent(int _cellIndex, int _dataIndex)
    {
        //cellの中身がなければ非表示
        var data = m_cellDatas.GetDataFromList(_dataIndex);
        // Slots whose lookup yields no item are hidden rather than bound. Subclasses may override
        // this method to change how slots are filled.
        if (data == null)
        {
            //cellに何か値が入ってた時
            if (m_cells[_cellIndex].gameObject.activeSelf)
            {
                //非表示
                m_cells[_cellIndex].gameObject.SetActive(false);
            }
            return;
        }
        //cellの内容を変えて、それをcellにセット
        UpdateCellContent(m_cells[_cellIndex], data);

        //位置の更新
        var rt = m_cells[_cellIndex].transform as RectTransform;
        //見つからなかった
        if (rt == null) { return; }
        //cellの位置更新
        rt.localPosition = new Vector2(rt.localPosition.x, GetAnchoredPosY(_dataIndex) - paddingTop);

        if (!m_cells[_cellIndex].gameObject.activeSelf)
        {
            m_cells[_cellIndex].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Override point for binding; by default the whole CellData is passed as the single argument
    /// to UpdateContent.
    /// </summary>
    protected virtual void UpdateCellContent(DataScrollCell _cell, CellData _cellData)
    {
        _cell.UpdateContent(_cellData);
    }

    private float GetAnchoredPosY(int _target)
    {
        // Returns the item's vertical centre as a negative y, so the list grows downward. Heights
        // 80, 120, 60 give totals 80, 200, 260, which puts item 2 at -(200 + 30) = -230;
        // InitCellContent then subtracts paddingTop.
        return (m_cellSumHeights.GetDataFromList(_target - 1) + (m_cellDatas[_target].height / 2.0f)) * -1.0f;
    }

    public void SetPaddingVertical(float _paddingTop, float _paddingBottom)
    {
        // Only paddingTop feeds into cell positions.
        paddingTop = _paddingTop;
        paddingBottom = _paddingBottom;
    }

    public void SetPaddingHorizontal(float _paddingLeft, float _paddingRight)
    {
        // not use horizontal
    }
}
