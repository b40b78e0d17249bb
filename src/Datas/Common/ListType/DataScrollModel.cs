/*
 * Keeps a list of cell sizes, works out the scroll content size from their widths or heights plus
 * padding, and finds which cell index sits at the current normalized scroll position. Init copies
 * the cell data, passes it to the cell controller, applies padding and sizing, and then computes
 * the index. Changing Normalize, ScrollBaseSize, padding or ScrollSize recomputes the index. A
 * changed index sets a flag that Update reads before telling the controller to update its cells.
 * An optional scrollIndexer replaces the built-in index calculation.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DataScrollModel
{
    public enum eScrollDirection
    {
        Vertical,
        Horizontal,
    }
    private eScrollDirection mScrollDirection;
    #region Padding
    /// <summary>
    /// 上の余白
    /// </summary>
    private float mPaddingTop;
    /// <summary>
    /// 下の余白
    /// </summary>
    private float mPaddingBottom;
    /// <summary>
    /// 右の余白
    /// </summary>
    private float mPaddingRight;
    /// <summary>
    /// 左の余白
    /// </summary>
    private float mPaddingLeft;
    #endregion

    private bool mIsInited;


    /// <summary>
    /// Invoked with the new value each time ScrollSize is assigned, before the index is recomputed.
    /// </summary>
    public System.Action<Vector2> CB_OnChangeScrollSize { get; set; }

    private Vector2  mScrollBaseSize;

    private Vector2 mScrollSize;



    private IScrollCellController m_cellController = null;

    /// <summary>
    /// Factory used by the cellController getter when no controller has been assigned; its result
    /// is cached in m_cellController.
    /// </summary>
    public System.Func<IScrollCellController> CB_NeedIController { get; set; }

    private IScrollIndexer mScrollIndexer = null;
    
    public eScrollDirection scrollDirection
    {
        get { return mScrollDirection; }
        set { mScrollDirection = value; }
    }

    public float PaddingTop
    {
        get { return mPaddingTop; }
    }

    public float PaddingBottom
    {
        get { return mPaddingBottom; }
    }

    public float PaddingRight
    {
        get { return mPaddingRight; }
    }

    public float PaddingLeft
    {
        get { return mPaddingLeft; }
    }

    /// <summary>
    /// 正規化開始地点
    /// 1は一番上
    /// </summary>
    private float m_normalize = 1.0f;
    /// <summary>
    /// The setter recomputes the index. For example, with cells 400 high in total, a value of 0.25
    /// targets an offset of 300 from the top.
    /// </summary>
    public float Normalize
	{
        get { return m_normalize; } 
        set { m_normalize = value; UpdateIndex(); }
	}


    /// <summary>
    /// Starts at -1 and is reset to -1 by Init. With the default calculation, any list then yields
    /// an index of 0 or more, so the next UpdateIndex always counts as a change.
    /// </summary>
    private int mIndex = -1;
    public int Index
	{
        get { return mIndex; } 
        protected set { mIndex = value; }
	}

    public bool IsInited
	{
        get { return mIsInited; } 
	}

    /// <summary>
    /// スクロールする大本のサイズ
    /// </summary>
    public Vector2 ScrollBaseSize
    {
        get { return mScrollBaseSize; }
        set
        {
            mScrollBaseSize = value;
            // Before Init has succeeded, SetPaddingAndReSize returns early, so only the stored
            // value changes.
            SetPaddingAndReSize();
        }
    }

    /// <summary>
    /// スクロールビューのサイズ
    /// </summary>
    public Vector2 ScrollSize
    {
        get { return mScrollSize; }
        protected set
        {
            mScrollSize = value;
            NullCheckUtil.Execute_Action(CB_OnChangeScrollSize, this.mScrollSize);
            UpdateIndex();
        }
    }

    List<CellData> mCellDatas = new List<CellData>();

    public IScrollCellController cellController
    {
        get
        {
            // If the factory fails, an error is logged and null is returned; each later access
            // retries the factory.
            if( m_cellController == null )
            {
                var b = NullCheckUtil.Execute_Func(CB_NeedIController, out m_cellController);
                if( ! b )
                {
                    Debug.LogError( this.GetType().Name + " コントローラーの取得に失敗しました。" );
                }
            }
            return m_cellController;
        }
        set { m_cellController = value; }
    }

    public IScrollIndexer scrollIndexer
    {
        get { return mScrollIndexer; }
        set { mScrollIndexer = value; }
    }

    protected bool IsNothingController
    {
        // Reading this goes through the lazy getter, so a missing controller logs an error on
        // every check.
        get { return cellController == null; }
    }


    /// <summary>
    /// 上下の余白をセットする
    /// </summary>
    /// <param name="_paddingTop"></param>
    /// <param name="_paddingBottom"></param>
    public void SetPaddingVertical(float _paddingTop, float _paddingBottom)
    {
        mPaddingTop = _paddingTop;
        mPaddingBottom = _paddingBottom;
        SetPaddingAndReSize();
    }

    /// <summary>
    /// 左右の余白をセットする
    /// </summary>
    /// <param name="_paddingRight"></param>
    /// <param name="_paddingLeft"></param>
    public void SetPaddingHorizontal(float _paddingRight, float _paddingLeft)
    {
        mPaddingRight = _paddingRight;
        mPaddingLeft = _paddingLeft;
        SetPaddingAndReSize();
    }

    /// <summary>
    /// With no controller, this returns without touching any state. A null list clears the data and
    /// leaves the model uninitialised.
    /// </summary>
    public void Init( List<CellData> _cellDatas )
    {
        if (IsNothingController) {
            return;
        }
        this.Index = -1;
        mCellDatas.Clear();
        if( _cellDatas == null )
        {
            mIsInited = false;
            return;            
        }
        // The cells are copied into this model's own list, so later changes to the caller's list
        // do not affect sizes or indices.
        this.mCellDatas.AddRange(_cellDatas);
        this.cellController.SetData(_cellDatas);
        this.cellController.InitCells();
        // true skips the IsInited guard, because mIsInited is only set on the next line. The
        // ScrollSize assignment inside this call also recomputes the index.
        SetPaddingAndReSize( true );
        mIsInited = true;
        UpdateIndex();
    }

    /// <summary>
    /// パディング(余白)のセットとそれに合わせた、スクロールヴューのサイズを更新する。
    /// </summary>
    /// <param name="_forInit">If set to <c>true</c> for init.</param>
    private void SetPaddingAndReSize(bool _forInit = false)
    {
        if (IsNothingController) {
            return;
        }

        // Before Init, padding is only stored; it reaches the controller when Init calls this with
        // true.
        if (!IsInited && !_forInit) {
            return;
        }

        cellController.SetPaddingVertical(mPaddingTop, mPaddingBottom);
        // Note the argument order: this class's SetPaddingHorizontal takes right then left, but
        // the controller receives left then right.
        cellController.SetPaddingHorizontal(mPaddingLeft, mPaddingRight);

        // Only the scrolling axis grows with the cells. For example, three cells 100 wide with
        // left 10 and right 20 padding give a width of 330, while the height stays at the base
        // height.
        if (this.scrollDirection == eScrollDirection.Horizontal) {
            this.ScrollSize = 
                new Vector2(
					mCellDatas.Sum(_cell => ( _cell.width ))+ this.mPaddingRight + this.mPaddingLeft , 
					this.mScrollBaseSize.y
				);
        }
        else {
            this.ScrollSize = 
                new Vector2(
					this.mScrollBaseSize.x , 
					this.mCellDatas.Sum(_cell => ( _cell.height )) + this.mPaddingTop + this.mPaddingBottom 
				);
        }

    }

    /// <summary>
    /// Sends the index to the controller only when the model is initialised, the index has changed
    /// and a controller exists.
    /// </summary>
    public virtual void Update()
    {
        //datasがまだ値セットされていないなら返す
        if( ! mIsInited )
        {
            return;
        }
        //今のIndexが更新してないなら返す
        if( ! mIsChangedIndex )
        {
            return;
        }
        //コントローラがないなら返す
        if( IsNothingController )
        {
            return;
        }
        //コントローラに_countを代入
        cellController.UpdateCells(mIndex);
    }

    private void UpdateIndex()
    {
        var preIndex = Index;
        Index = GetActiveIndex();
        // The flag is set only when the recomputed index differs from the previous one.
        if( preIndex != Index )
        {
            mIsChangedIndex = true;
        }
    }

    private bool mIsChangedIndex = false;

    /// <summary>
    /// 別方向に向いた処理をする
    /// </summary>
    /// <returns></returns>
    private int GetActiveIndex()
    {
        switch( scrollDirection )
        {
        case eScrollDirection.Vertical:
            return GetActiveIndex_Vertical();

        case eScrollDirection.Horizontal:
            return GetActiveIndex_Horizontal();

        // Only reached for a value outside the two defined directions.
        default:
            return 0;
        }
    }

    private int GetActiveIndex_Vertical()
    {
        if (scrollIndexer != null) {
            // The indexer receives the model's internal cell list, not a copy.
            return scrollIndexer.GetActiveIndex_Vertical(this.mScrollSize, this.mScrollBaseSize, this.mCellDatas);
        }

        return Default_GetActiveIndex_Vertical();
    }

    /// <summary>
    /// Returns the first cell whose running height passes the target offset. For heights 100, 100,
    /// 100 and Normalize 0.5, the target is 150: after cell 0 the sum is 100, after cell 1 it is
    /// 200, so the result is 1. An empty list gives 0.
    /// </summary>
    private int Default_GetActiveIndex_Vertical()
    {
        var allSumHeights = this.mCellDatas.Sum(_cell => ( _cell.height ));

        var height = ( 1 - Normalize ) * allSumHeights;
        var sumHeight = 0f;
        var i = 0;
        for( i = 0; i < mCellDatas.Count; i++ )
        {
            sumHeight += mCellDatas[i].height;
            if( sumHeight > height )
            {
                break;
            }
        }

        // When the target is never passed (for example Normalize 0 makes the target equal the full
        // 300), the loop ends at Count and is clamped to the last index, 2.
        if (mCellDatas.Count > 0 && i >= mCellDatas.Count)
            i = mCellDatas.Count - 1;

        return i;
    }

    private int GetActiveIndex_Horizontal()
    {
        if (scrollIndexer != null) {
            return scrollIndexer.GetActiveIndex_Horizontal(this.mScrollSize, this.mScrollBaseSize, this.mCellDatas);
        }

        return Default_GetActiveIndex_Horizontal();
    }

    /// <summary>
    /// Same algorithm as the vertical case, using widths instead of heights.
    /// </summary>
    private int Default_GetActiveIndex_Horizontal()
    {
        var allSumWidth = this.mCellDatas.Sum(_cell => ( _cell.width ));

        var width = ( 1 - Normalize ) * allSumWidth;
        var sumWidth = 0f;
        var i = 0;
        for( i = 0; i < mCellDatas.Count; i++ )
        {
            sumWidth += mCellDatas[i].width;
            if( sumWidth > width )
            {
                break;
            }
        }

        if (mCellDatas.Count > 0 && i >= mCellDatas.Count)
            i = mCellDatas.Count - 1;

        return i;
    }
}
