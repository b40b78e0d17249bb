/*
 * A scroll cell that shows a row of job icons for one JobChangeListCellData. UpdateContent sizes
 * the row, then requests the IconJob prefab asynchronously for each icon slot. Each callback
 * creates the icon once per slot, shows it only for a positive job id, and starts a coroutine that
 * initializes it. Pending init coroutines are kept per slot so that a newer update can stop an
 * older one, and OnEnable restarts any that could not start while the cell was inactive. A pressed
 * icon reports its job id through the cell data's onPressIcon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UIIcon;

public class JobChangeListScrollCell : DataScrollCell
{
    [SerializeField]
    Transform m_iconParent = null;

    List<IconJob> m_jobIcons = new List<IconJob>();
    List<IEnumerator> m_initIconEnumerators = new List<IEnumerator>();

    JobChangeListCellData m_cellData = null;

    RectTransform m_rectTransform = null;

    RectTransform rectTransform
    {
        get
        {
            if ( m_rectTransform == null )
            {
                m_rectTransform = transform as RectTransform;
            }
            return m_rectTransform;
        }
    }

    public override void UpdateContent( params object[] _objects )
    {
        m_cellData = _objects.GetDataFromObjectArray<JobChangeListCellData>( 0 );
        // The height comes from the cell data; the same height is used below as the square icon
        // size.
        rectTransform.sizeDelta = new Vector2( 0f, m_cellData.height );
        UpdateIcons();
        base.UpdateContent( _objects );
    }
    void UpdateIcons()
    {
        // コンテンツ更新
        for ( int i = 0; i < m_cellData.jobIconCount; i++ )
        {
            // クロージャで変数をキャプチャするとクロージャの評価が後になって必要な分だけの要素しかStaticResourcePool内の配列に積まれなくなる為、
            // Foreach文の中の1回のイテレートでずっと処理するようにする
            int createOrInitIndex = i;
            // Since i grows by one each pass, this adds at most one null slot and keeps
            // m_jobIcons.Count at least jobIconCount. The asynchronous callback fills the slot
            // later.
            if ( ( m_jobIcons.Count <= i ) )
            {
                m_jobIcons.Add( null );
            }
            StaticResourcePool.GetAsync_UiIconObject( "IconJob", asset => CreateOrInitIcon( asset, createOrInitIndex ) );
        }
    }
    void CreateOrInitIcon( GameObject _asset, int _index )
    {
        int index = _index;
        // Instances are reused across UpdateContent calls; only an empty slot instantiates a new
        // icon.
        if ( !m_jobIcons[ index ] )
        {
            IconJob origin = _asset.GetComponent<IconJob>();
            m_jobIcons[ index ] = Instantiate( origin, m_iconParent );
            m_jobIcons[ index ].resourcePool = StaticResourcePool.JobIconSpritePool;
            m_jobIcons[ index ].rectTransform.sizeDelta = new Vector2( m_cellData.height, m_cellData.height );
        }
        bool isUse = GetJobIdByIndex( index ) > 0;
        if ( m_jobIcons[ index ].gameObject.activeSelf != isUse )
        {
            m_jobIcons[ index ].gameObject.SetActive( isUse );
        }
        int initiIconCoroutineArrayCount = m_initIconEnumerators.Count;
        // Pads the list so that index is valid. With 1 entry and index 3, addCount is 3 and the
        // count becomes 4; a negative addCount adds nothing.
        int addCount = index + 1 - initiIconCoroutineArrayCount;
        for ( int j = 0; j < addCount; j++ ) 
        {
            m_initIconEnumerators.Add( null );
        }
        // Stops any init still running for this slot so that an older job id cannot finish after
        // the newer one.
        if ( m_initIconEnumerators[ index ] != null )
        {
            StopCoroutine( m_initIconEnumerators[ index ] );
            m_initIconEnumerators[ index ] = null;
        }
        int jobId = GetJobIdByIndex( index );
        GameData.JobUnitData job_data = DB.GetJobUnitData( jobId );
        // The icon is marked as in use only when usingJobId is positive and equals this slot's job
        // id.
        m_initIconEnumerators[ index ] = InitIcon( index, m_jobIcons[ index ].InitIcon( new IconJob.IconJobData()
        {
            jobId = jobId,
            isUseForDeckChange = true,
            job_data = job_data,
            isUsing = ( m_cellData.usingJobId > 0 ) && ( m_cellData.usingJobId == jobId ),
        } ) );
        // Coroutines cannot start on an inactive object, so the enumerator stays stored for
        // OnEnable to start.
        if ( gameObject.activeInHierarchy )
        {
            StartCoroutine( m_initIconEnumerators[ index ] );
        }
    }
    IEnumerator InitIcon( int _index, IEnumerator _enumerator )
    {
        int index = _index;
        if ( _enumerator == null )
        {
            m_initIconEnumerators[ _index ] = null;
            yield break;
        }
        // IconInit前でセットしないと、ロード時間が被った場合、処理順の都合で無効になる為、実行
        m_jobIcons[ index ].onPressIcon = _notUse =>
        {
            IconPressCallBack( index );
        };
        yield return _enumerator;

        // Clearing the slot after completion keeps OnEnable from restarting a finished init.
        m_initIconEnumerators[ _index ] = null;
    }
    void OnEnable()
    {
        foreach ( var enumerator in m_initIconEnumerators )
        {
            if ( enumerator != null )
            {
                StartCoroutine( enumerator );
            }
        }
    }
    void OnDestroy()
    {
        for ( int i = 0; i < m_initIconEnumerators.Count; i++ )
        {
            if ( m_initIconEnumerators[ i ] != null )
            {
                StopCoroutine( m_initIconEnumerators[ i ] );
                m_initIconEnumerators[ i ] = null;
            }
            if ( m_jobIcons[ i ] )
            {
                DestroyObject( m_jobIcons[ i ] );
                m_jobIcons[ i ] = null;
            }
        }
        m_initIconEnumerators.Clear();
        m_jobIcons.Clear();
    }
    /// <summary>
    /// Returns 0 when there is no cell data, which hides the icon in CreateOrInitIcon.
    /// </summary>
    int GetJobIdByIndex( int _index )
    {
        if ( m_cellData == null ) return 0;

        return m_cellData.jobIds.GetDataFromList( _index );
    }
    void IconPressCallBack( int _index )
    {
        if ( m_cellData == null ) return;
        if ( m_cellData.jobIds == null ) return;
        // Ignores presses whose slot index lies beyond the current jobIds.
        if ( m_cellData.jobIds.Length <= _index ) return;
        NullCheckUtil.Execute_Action( m_cellData.onPressIcon, GetJobIdByIndex( _index ) );
    }
}
