/*
 * Pools a fixed grid of image cells and reuses them to show a vertically scrolling list of rows,
 * where each data row supplies one sprite per column. SetData copies the rows and totals their
 * heights. InitCells then builds the pool from the data's column count and the max budget, and
 * sizes the content parent, so SetData must run first. UpdateCells takes a center data index and
 * fills pool rows outward from it, one row below and one row above at each step. Each row is
 * placed by the summed heights of the rows before it, and pool rows left unused are hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MapCellContoller : MonoBehaviour, IScrollCellController
{
    /// <summary>
    /// Both values add to GetFullHeight, and the top padding is also subtracted from each row's y.
    /// </summary>
    protected float paddingTop;
    protected float paddingBottom;

    /// <summary>
    /// Total cell budget divided by the column count to get the pool row count; max 20 with 4
    /// columns builds 5 rows, and any remainder is dropped.
    /// </summary>
    [SerializeField]
    public int max;

    [SerializeField]
    ImageScrollCell m_originalCell = null;

    [SerializeField]
    RectTransform m_cellParent = null;

    List<CellData> mCellDatas = new List<CellData>();

    /// <summary>
    /// One array of m_col_count cells per pool row, indexed by pool row rather than by data row.
    /// </summary>
    List<ImageScrollCell[]> m_cells = new List<ImageScrollCell[]>();
    List<RectTransform[]> m_cell_transforms = new List<RectTransform[]>();

    int m_col_count; // 列数
    /// <summary>
    /// UpdateCellDatas counts free slots down from this, so (m_created_max - remaining) /
    /// m_col_count is the next free pool row.
    /// </summary>
    int m_created_max = 0;
    int m_row_max = 0;
    int m_data_sum_height = 0;
    /// <summary>
    /// Read from the first data row only, so every pooled cell gets that size.
    /// </summary>
    Vector2 m_cell_size = Vector2.zero;

    public void InitCells()
    {
        // The template stays hidden so that only its clones are shown.
        m_originalCell.gameObject.SetActive( false );
        // 生成済みの破棄
        foreach ( var spaceCells in m_cells )
        {
            foreach ( var spaceCell in spaceCells )
            {
                Destroy( spaceCell.gameObject );
            }
        }
        m_cells.Clear();
        m_created_max = 0;
        // The longest sprite array sets the column count; rows that are not MapRowData or have no
        // sprites count as 0, so lengths 3, 4, 2 give 4 columns.
        m_col_count = mCellDatas.Count == 0 ? 0 : mCellDatas.Max( _data =>
        {
            MapRowData row = _data as MapRowData;
            if ( row == null ) return 0;
            if ( row.cell_sprites == null ) return 0;
            return row.cell_sprites.Length;
        } );
        // The guard stops a division by zero; zero columns gives zero pool rows.
        m_row_max = m_col_count == 0 ? 0 : max / m_col_count;

        m_cell_size = GetCellSize();

        for ( int row_i = 0; row_i < m_row_max; row_i++ )
        {
            m_cells.Add( new ImageScrollCell[ m_col_count ] );
            m_cell_transforms.Add( new RectTransform[ m_col_count ] );
            for ( int col_i = 0; col_i < m_col_count; col_i++ )
            {
                m_cells[ row_i ][ col_i ] = Instantiate( m_originalCell, m_cellParent );
                RectTransform cell_transform = m_cells[ row_i ][ col_i ].transform as RectTransform;
                m_cell_transforms[ row_i ][ col_i ] = cell_transform;
                cell_transform.sizeDelta = new Vector2( m_cell_size.x, m_cell_size.y );
                // x centers each cell half a width in, so width 100 gives 50, 150, 250;
                // UpdateCellContent keeps this x and replaces y.
                cell_transform.anchoredPosition = new Vector3( m_cell_size.x * 0.5f + m_cell_size.x * col_i, m_cell_size.y * row_i, 0f );
                m_cells[ row_i ][ col_i ].gameObject.SetActive( false );
                m_created_max += 1;
            }
        }

        // The height uses the padding set at this moment, so SetPaddingVertical has to run before
        // this call to be included.
        m_cellParent.sizeDelta = new Vector2( 0f, GetFullHeight() );
    }

    Vector2 GetCellSize()
    {
        int height = mCellDatas.IsNullOrEmpty_Collection() ? 0 : mCellDatas[ 0 ].height;
        int width = mCellDatas.IsNullOrEmpty_Collection() ? 0 : mCellDatas[ 0 ].width;
        return new Vector2( width, height );
    }

    public void SetData( List<CellData> _cellDatas )
    {
        mCellDatas.Clear();
        if ( _cellDatas.IsNullOrEmpty_Collection() )
        {
            return;
        }
        mCellDatas.AddRange( _cellDatas );
        m_data_sum_height = _cellDatas.Sum( _item => _item.height );
    }

    public void UpdateCells( int _count )
    {
        if ( m_cells.Count <= 0 )
        {
            return;
        }
        if ( mCellDatas.Count <= 0 )
        {
            return;
        }
        // _count is used as the data index placed in the first pool row.
        var targetIndexBase = _count;
        UpdateCellDatas( targetIndexBase );
    }

    // 表示スロットの位置座標
    float GetAnchordPosY( int target )
    {
        int sum = 0;
        for ( int i = 0; i < target; i++ )
        {
            if ( i < mCellDatas.Count )
            {
                sum += mCellDatas[ i ].height;
            }
        }
        // Returns the row center measured down from the top; with five rows 100 high and no
        // padding, target 2 gives 500 - (200 + 50) = 250.
        return GetFullHeight() + ( sum + mCellDatas[ target ].height / 2f ) * -1;
    }

    void UpdateCellDatas( int mainTarget )
    {
        int remainingSlot = m_created_max;

        int cellCount = m_cells.Count();

        int cellDataCount = mCellDatas.Count();
        // A negative or past-the-end center hides every pooled cell and places nothing.
        if ( mainTarget < 0 || cellCount <= 0 || cellDataCount <= 0 || cellDataCount < mainTarget )
        {

            for ( int space_i = 0; space_i < cellCount; space_i++ )
            {
                foreach ( var cell in m_cells[ space_i ] )
                {
                    if ( !cell ) continue;
                    cell.gameObject.SetActive( false );
                }
            }
            return;
        }

        for ( int i = 0; i < m_cells.Count; i++ )
        {
            int cell_index = 0;
            bool isSetCell = false;
            // 最初はそのまま
            if ( i == 0 )
            {
                // 更新できたかどうかの判定を行っており、総セルが足りなくなっていない状態の時は残りのスロットを減らす
                isSetCell = UpdateCell( remainingSlot, mainTarget, cellCount, cellDataCount, out cell_index );
                if ( isSetCell == true )
                {
                    remainingSlot -= m_col_count;
                    SetActiveRow( cell_index, true );
                }
            }
            else
            {
                // マイナス方向に試してみる
                var minTarget = mainTarget - i;
                isSetCell = UpdateCell( remainingSlot, minTarget, cellCount, cellDataCount, out cell_index );
                if ( isSetCell == true )
                {
                    remainingSlot -= m_col_count;
                    SetActiveRow( cell_index, true );
                }

                // プラス方向に試してみる
                var plusTarget = mainTarget + i;
                isSetCell = UpdateCell( remainingSlot, plusTarget, cellCount, cellDataCount, out cell_index );
                if ( isSetCell == true )
                {
                    remainingSlot -= m_col_count;
                    SetActiveRow( cell_index, true );
                }
                // With 3 pool rows and center 5, the rows get data 5, 4, 6, and the loop stops
                // once the slots run out.
                if ( remainingSlot <= 0 ) break;
            }
        }
        // Pool rows never filled are hidden, starting right after the last filled one; 12 slots
        // with 4 left and 4 columns hides pool row 2.
        int remainingRow = remainingSlot / m_col_count;
        int startIndex = ( m_created_max - remainingSlot ) / m_col_count;
        for ( int i = 0; i < remainingRow; i++ )
        {
            SetActiveRow( ( startIndex + i ), false );
        }
    }
    void SetActiveRow( int row_i, bool active )
    {
        foreach ( var cell in m_cells[ row_i ] )
        {
            cell.gameObject.SetActive( active );
        }
    }

    /// <summary>
    /// A row that is not MapRowData has all its cells hidden; otherwise each column gets its sprite
    /// and the row's y.
    /// </summary>
    void UpdateCellContent( int _cellIndex, int _dataIndex )
    {
        MapRowData mapData = mCellDatas[ _dataIndex ] as MapRowData;
        float my_y = GetAnchordPosY( _dataIndex ) - paddingTop;

        Vector2 localPos = new Vector2( 0f, my_y );
        for ( int col = 0, count = m_cells[ _cellIndex ].Length; col < count; col++ )
        {
            if ( mapData == null )
            {
                m_cells[ _cellIndex ][ col ].gameObject.SetActive( false );
            }
            else
            {
                m_cells[ _cellIndex ][ col ].gameObject.SetActive( true );
                var sprite = mapData.cell_sprites.GetDataFromList( col );
                var cell = m_cells[ _cellIndex ][ col ];
                cell.UpdateContent( sprite );

                RectTransform rect_tranform = m_cells[ _cellIndex ][ col ].transform as RectTransform;
                localPos.x = rect_tranform.localPosition.x;
                rect_tranform.localPosition = localPos;
            }
        }
    }

    bool UpdateCell( int _remainingSlot, int _targetIndex, int _cellCount, int _cellDataCount, out int _cellIndex )
    {
        // The pool row is derived from the slots used so far, so the calls must come in order,
        // each one followed by the caller's slot decrement.
        _cellIndex = ( m_created_max - _remainingSlot ) / m_col_count;
        // A write happens only when a pool row is free and the data index lies in 0 to data count
        // minus 1; otherwise the method returns false without touching any cell.
        if ( _cellIndex < _cellCount )
        {
            // index が セルデータの数を超えていない
            if ( _targetIndex < _cellDataCount )
            {
                // 使っていないスロットがある
                if ( 0 < _remainingSlot )
                {
                    // index >= 0 になっている
                    if ( 0 <= _targetIndex )
                    {
                        UpdateCellContent( _cellIndex, _targetIndex );
                        return true;
                    }
                }
            }
        }
        return false;

    }

    public void SetPaddingVertical( float _paddingTop, float _paddingBottom )
    {
        paddingTop = _paddingTop;
        paddingBottom = _paddingBottom;
    }

    public void SetPaddingHorizontal( float _paddingLeft, float _paddingRight )
    {

    }

    /// <summary>
    /// Uses the uniform cell size with no half-width offset and no padding; row 2, column 1 with
    /// size 100 by 80 gives (100, 160).
    /// </summary>
    public Vector2 GetCellPosition( int _data_row, int _data_col )
    {
        return new Vector2( m_cell_size.x * _data_col, m_cell_size.y * _data_row );
    }

    /// <summary>
    /// Before any data is set, this total is just the two paddings.
    /// </summary>
    public float GetFullHeight()
    {
        return ( m_data_sum_height + paddingTop + paddingBottom );
    }

    /// <summary>
    /// A list row whose sprites fill the columns from left to right, one sprite per column.
    /// </summary>
    public class MapRowData : CellData
    {
        public Sprite[] cell_sprites;
    }
}
