/*
 * Loads, instantiates and switches battle backgrounds by ID. Async_ChangeBackGround records the
 * requested ID, registers the asset with the resource pool and asks for it asynchronously. The
 * pool calls back with the loaded asset, and the callback either reuses an instance already in
 * m_backgrounds or creates one under m_backgroundParent. Only the background for that ID is then
 * left active, and the ready or error callback reports the ID. IsReadiedLastRequestBackground lets
 * callers poll whether the most recent request has an instance yet.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// リソースの読込、GameObjectの起動、削除
/// </summary>
public class BattleBackGroundManager : MonoBehaviour
{
    /// <summary>
    /// 生成した背景を持つ親のトランスフォーム
    /// </summary>
    [SerializeField]
    private Transform m_backgroundParent;

    /// <summary>
    /// 背景アセット群
    /// </summary>
    private ResourcePool<int, GameObject> m_resourcePool = new ResourcePool<int, GameObject>();

    /// <summary>
    /// 生成された背景群
    /// </summary>
    private Dictionary<int, GameObject> m_backgrounds = new Dictionary<int, GameObject>();

    /// <summary>
    /// 最後に読み込む背景IDを要求したID
    /// </summary>
    private int m_lastRequestedId = -1;



    /// <summary>
    /// 背景生成完了時コールバック(args:背景ID)
    /// </summary>
    public System.Action<int> cb_OnReadyBackground { get; set; }

    /// <summary>
    /// 背景生成失敗時コールバック(args:背景ID)
    /// </summary>
    public System.Action<int> cb_OnErrorBackground { get; set; }



    /// <summary>
    /// 背景を切り替える
    /// </summary>
    /// <param name="_id">背景ID</param>
    public void Async_ChangeBackGround(int _id)
    {
        // Stored before the load starts, so IsReadiedLastRequestBackground stays false until an
        // instance for this ID exists, even if an earlier ID finishes first.
        m_lastRequestedId = _id;

        m_resourcePool.Load_Add(_id, GameDataWarehouse.BACKGROUND_PATH, GameDataWarehouse.GetBackGroundObjectName(_id));
        // The delegate captures _id, so the callback knows which background the returned asset
        // belongs to.
        m_resourcePool.GetAsync(_id, Get_Async_ReadyOrCreateBackground(_id));
    }

    /// <summary>
    /// 最後にリクエストをおこなったBackGoundのIdは反映済みかどうか
    /// </summary>
    /// <returns>反映済みならtrue</returns>
    public bool IsReadiedLastRequestBackground()
    {
        return m_backgrounds.ContainsKey(m_lastRequestedId);
    }

    #region ChangeBackGround

    /// <summary>
    /// バック背景の読込、生成を行います
    /// </summary>
    /// <param name="_id">背景ID</param>
    /// <returns>アクション</returns>
    private System.Action<GameObject> Get_Async_ReadyOrCreateBackground(int _id)
    {
        return delegate (GameObject _obj)
        {
            Async_ReadyOrCreateBackground(_id, _obj);
        };
    }

    /// <summary>
    /// バック背景の読込、生成を行います
    /// </summary>
    /// <param name="_id">背景ID</param>
    /// <param name="_obj">読込済みのアセット</param>
    private void Async_ReadyOrCreateBackground(int _id, GameObject _obj)
    {
        // The load finishes asynchronously, so this component may have been destroyed by then;
        // Unity's overloaded null check stops the callback from touching a dead object.
        if (!this) { return; }
        if (!gameObject) { return; }

        // An ID that was already instantiated is only shown again, and the asset passed in is not
        // used.
        if (m_backgrounds.ContainsKey(_id))
        {
            ReadyBackGround(_id);
            return;
        }
        // Without a parent or a loaded asset nothing is created, and only the error callback runs,
        // with the ID.
        if (m_backgroundParent == null)
        {
            NullCheckUtil.Execute_Action(cb_OnErrorBackground, _id);
            return;
        }

        if (_obj == null)
        {
            NullCheckUtil.Execute_Action(cb_OnErrorBackground, _id);
            return;
        }

        m_backgrounds.Add(_id, null);
        GameObject _temp = CreateBackground(_obj);
        m_backgrounds[_id] = _temp;

        // This runs only after the instance is stored, so the activation loop in ReadyBackGround
        // also covers the new background.
        ReadyBackGround(_id);
    }

    /// <summary>
    /// 特定の背景を表示し、他の背景は非表示にする
    /// </summary>
    /// <param name="_id">背景ID</param>
    private void ReadyBackGround(int _id)
    {
        //描画する背景とそれ以外の背景を把握
        foreach (KeyValuePair<int, GameObject> _ele in m_backgrounds)
        {
            // Every stored background is switched: the one matching _id is activated and all
            // others are deactivated.
            GameObjectUtil.SetActiveWhenNeeded(_ele.Value, _ele.Key == _id);
        }

        NullCheckUtil.Execute_Action(cb_OnReadyBackground, _id);
    }

    /// <summary>
    /// 背景生成
    /// </summary>
    /// <param name="_asset">背景のアセット</param>
    /// <returns>生成した背景</returns>
    private GameObject CreateBackground(GameObject _asset)
    {
        GameObject _temp = null;

        _temp = Instantiate(_asset, m_backgroundParent);

        //子orderで強制的に前に
        _temp.transform.SetAsFirstSibling();

        return _temp;
    }

    #endregion ChangeBackGround

    /// <summary>
    /// OnDestroy
    /// </summary>
    private void OnDestroy()
    {
        cb_OnReadyBackground = null;

        // The cache is emptied after the assets are released, so IsReadiedLastRequestBackground
        // returns false from then on.
        m_resourcePool.UnLoad();
        m_backgrounds.Clear();
    }

}
