/*
 * A list cell that shows either a unit icon or an "out" placeholder. Init shows the icon object
 * when unitId is above 0 and the placeholder when it is 0, and hides both for null data or a
 * negative id. It then loads the icon prefab asynchronously. The load callback creates the icon
 * instance once and runs its init enumerator as a coroutine, deferring it to OnEnable while the
 * object is inactive. Presses on the icon or the placeholder both fire onPress, and IconDispose
 * stops pending work and destroys the instance.
 */
using System.Collections;
using UnityEngine;

public class ChangeUnitIconCell : MonoBehaviour{
    [SerializeField] GameObject     m_iconObject       ;
    [SerializeField] GameObject     m_outObject        ;
             UIIcon.IconUnit m_iconUnit         ;
             IEnumerator     m_iconInitEnumerator;

    public System.Action onPress{get;set;}
    
    public void Init(UIIcon.IconUnit.IconUnitData _data)
    {
        var iconData = _data;
        //データはnullでないし、unitIdが0より大きいときに出力
        var b = iconData != null && iconData.unitId > 0;
        m_iconObject.SetActive(b);
        //データがnullでなく、unitIdが0の場合
        var c = iconData != null && iconData.unitId == 0;
        m_outObject.SetActive(c);

        // The load is requested even when the data is null or the id is 0; the callback still
        // passes that data to the icon.
        StaticResourcePool.GetAsync_UiIconObject
        (
            "IconUnit",
            (_asset) =>
                CreateOrInitIcon
                (
                    _asset,
                    iconData
                )
        );
    }

    private void CreateOrInitIcon(GameObject _asset, UIIcon.IconUnit.IconUnitData _data)
    {
        //コンポーネントが存在しないならリターン
        if( ! this)
        {
            return;
        }

        //オブジェクトが存在しないならリターン
        if( ! gameObject)
        {
            return;
        }

        //UnitIconObjectが存在しなければ
        if( ! m_iconUnit)
        {
            //UIのUnitIconObjectを取得
            var unitIcon = _asset.GetComponent<UIIcon.IconUnit>();
            //UnitIconObjectを作成
            m_iconUnit = Instantiate<UIIcon.IconUnit>(unitIcon, m_iconObject.transform);
            //UnitIconの設定
            m_iconUnit.resourcePool = StaticResourcePool.UnitIconSpritePool;
            m_iconUnit.SetActive(true);
        }

        //_dataの更新チェックが動いていたら
        if(m_iconInitEnumerator != null)
        {
            //StopCoroutine
            StopCoroutine(m_iconInitEnumerator);
            m_iconInitEnumerator = null;
        }

        //_dataを更新していく
        m_iconInitEnumerator = InitIcon(m_iconUnit.InitIcon(_data));

        //Enum更新
        if(gameObject.activeInHierarchy)
        {
            StartCoroutine(m_iconInitEnumerator);
        }
    }

    /// <summary>
    /// アクティブな時更新させるためのEnumが外に出る
    /// </summary>
    private IEnumerator InitIcon(IEnumerator _enumerator)
    {
        //Enumが無い場合入れ物を消す
        if( _enumerator == null )
        {
            m_iconInitEnumerator = null;
            yield break;
        }

        //ボタンを押した時のイベントを入れる
        m_iconUnit.onPressIcon = (_notUse) =>
        {
            IconPressCallBack();
        };
        //Enum入れる
        yield return _enumerator;
        //関数終わったら入れ物しまっておくゾーン
        m_iconInitEnumerator = null;
    }

    /// <summary>
    /// ユニット画像を押したら
    /// </summary>
    private void IconPressCallBack()
    {
        //押した時のイベントがnull出ないならイベントを起こす
        NullCheckUtil.Execute_Action( onPress );
    }

    void OnEnable()
    {
        //Updateが実行されていない場合は再起させる
        if(m_iconInitEnumerator != null)
        {
            StartCoroutine(m_iconInitEnumerator);
        }
    }

    public void IconDispose()
    {
        if(m_iconInitEnumerator != null)
        {
            //実行中だったらストップしとく
            StopCoroutine(m_iconInitEnumerator);
            m_iconInitEnumerator = null;
        }
        
        if( m_iconUnit )
        {
            //インスタンスも消しておく
            DestroyObject( m_iconUnit.gameObject );
            m_iconUnit = null;
        }
    }

    /// <summary>
    /// Outのやつ
    /// </summary>
    public void OnPressOut()
    {
        //押した時のイベントがnull出ないならイベントを起こす
        NullCheckUtil.Execute_Action( onPress );
    }

}
