/*
 * Keeps a set of lazily filled static asset caches, each a ResourcePool keyed by an id, enum or
 * string, plus a hidden root GameObject that holds pooled instances. Most GetAsync_ methods turn a
 * key into a folder and asset name through GameDataWarehouse, register it with Load_Add and then
 * ask the same pool for it, so the asset arrives through the callback without a separate load
 * step. The UI icon and GameObject sections go one step further: they instantiate the loaded
 * prefab once under the root, keep it inactive and hand that single shared instance to every
 * caller. UnLoad_ methods release a pool's assets, and UnLoad_All runs a fixed list of them.
 */
using System.Collections.Generic;
using UnityEngine;
using GameClass;

using System;
using UIIcon;

public static class StaticResourcePool
{
    /// <summary>
    /// Pools that are not named here, such as the shop, ad, home banner, event banner and item icon
    /// sprite pools, keep their assets until their own UnLoad_ method is called.
    /// </summary>
    public static void UnLoad_All()
    {
        UnLoad_BattlePartyIconEff();
        UnLoad_BattleSkillPointEff();
        UnLoad_BattleSkillPointIcons();
        UnLoad_UnitSprites();
        UnLoad_UnitIconSprites();
        UnLoad_UnitIconBackSprites();
        UnLoad_JobIconSprites();
        UnLoad_UiIcon();
        UnLoad_GameObject();
        UnLoad_FontSprites();
        UnLoad_ItemSprites();
        UnLoad_EnemyIconSprites();
        UnLoad_AreaSelectUiSprites();
        UnLoad_JobSprites();
        UnLoad_UnitIconBackEmptySprites();
    }
    /// <summary>
    /// Cached root for pooled instances; Unity's overloaded null check makes it read as null once
    /// the object is destroyed, so the getter looks it up again.
    /// </summary>
    static GameObject m_staticParent = null;

    static Transform m_staticParentTrans = null;

    /// <summary>
    /// Both properties go through the lookup on every access, so a destroyed root is found or
    /// recreated on next use.
    /// </summary>
    static GameObject staticParent { get { return GetOrCreateStaticObjectParent(); } }

    static Transform staticParentTrans { get { return GetOrCreateStaticObjectParentTransform(); } }

    /// <summary>
    /// 静的リソースプールのルートオブジェクトがあればそれを返し
    /// 無ければ新規に作成
    /// </summary>
    /// <returns></returns>
    static GameObject GetOrCreateStaticObjectParent()
    {
        // An existing root is looked up by name first, so a root already in the scene is reused
        // rather than duplicated.
        if(m_staticParent == null)
        {
            m_staticParent = GameObject.Find(GameDataWarehouse.STATIC_RESOURCE_OBJECT_POOL_NAME);
        }
        if(m_staticParent == null)
        {
            m_staticParent = new GameObject(GameDataWarehouse.STATIC_RESOURCE_OBJECT_POOL_NAME);
            // The new root sits at y = -4000, so children instantiated under it are offset 4000
            // units down.
            m_staticParent.transform.position = new Vector3(0, -4000, 0);
        }

        // The transform cache is refreshed on every call, keeping it in step with whichever root
        // was found or created.
        m_staticParentTrans = m_staticParent.transform;

        return m_staticParent;
    }

    /// <summary>
    /// 静的リソースプールのルートオブジェクトのTransformがあればそれを返し
    /// 無ければ新規のルートオブジェクトの作成
    /// </summary>
    /// <returns></returns>
    static Transform GetOrCreateStaticObjectParentTransform()
    {
        // Called for its side effect of setting m_staticParentTrans.
        GetOrCreateStaticObjectParent();
        return m_staticParentTrans;
    }

    #region バトル画面パーティアイコン関連
    /// <summary>
    /// Holds a single prefab under key 0.
    /// </summary>
    static readonly ResourcePool<int, GameObject> m_battlePartyIconEffPool = new ResourcePool<int, GameObject>();
    public static void Load_BattlePartyIconEff()
    {
        m_battlePartyIconEffPool.Load_Add(0, "Prefabs", "Eff_PartyIcon_Main");
    }
    public static void UnLoad_BattlePartyIconEff()
    {
        m_battlePartyIconEffPool.UnLoad();
    }
    public static bool IsLoaded_BattlePartyIconEff()
    {
        // Requires at least one queued load, so this stays false until Load_BattlePartyIconEff has
        // queued the prefab.
        return m_battlePartyIconEffPool.GetLoadQueCount() > 0 && m_battlePartyIconEffPool.IsLoaded();
    }
    public static void GetAsync_BattlePartyIconEff(Action<GameObject> _assetOut)
    {
        // Key 0 matches the key registered in Load_BattlePartyIconEff.
        m_battlePartyIconEffPool.GetAsync(0, _assetOut);
    }
    #endregion

    #region スキルポイント関連
    /// <summary>
    /// Same single key-0 layout as the party icon effect pool, but with a different prefab.
    /// </summary>
    static readonly ResourcePool<int, GameObject> m_battleSkillPointEffPool = new ResourcePool<int, GameObject>();
    public static void Load_BattleSkillPointEff()
    {
        m_battleSkillPointEffPool.Load_Add(0, "Prefabs", "Eff_PartyIcon");
    }
    public static void UnLoad_BattleSkillPointEff()
    {
        m_battleSkillPointEffPool.UnLoad();
    }
    public static bool IsLoaded_BattleSkillPointEff()
    {
        return m_battleSkillPointEffPool.GetLoadQueCount() > 0 && m_battleSkillPointEffPool.IsLoaded();
    }
    public static void GetAsync_BattleSkillPointEff(Action<GameObject> _assetOut)
    {
        m_battleSkillPointEffPool.GetAsync(0, _assetOut);
    }
    /// <summary>
    /// Keyed by skill point state; each state's sprite name suffix comes from
    /// BATTLE_SKILL_POINT_SPRITE_NAME_KEY at the state's integer value.
    /// </summary>
    readonly static ResourcePool<CompanionBattleIconSkillIcons.eSkillPointState,Sprite> m_battleSkillPointIconSpritePool = new ResourcePool<CompanionBattleIconSkillIcons.eSkillPointState, Sprite>();

    /// <summary>
    /// Indexed by the integer value of eSkillPointState, so the order of entries has to follow the
    /// enum's values.
    /// </summary>
    public readonly static string[] BATTLE_SKILL_POINT_SPRITE_NAME_KEY = { "Empty", "01", "02", "03", "04" };

    public static void Load_BattleSkillPointIcons()
    {
        // Because the whole set is queued in one pass, a second call cannot queue any state twice.
        if (m_battleSkillPointIconSpritePool.GetLoadQueCount() > 0) //Loadをキューに入れていたら何もしない
        {
            return;
        }
        foreach (CompanionBattleIconSkillIcons.eSkillPointState _state in Enum.GetValues(typeof(CompanionBattleIconSkillIcons.eSkillPointState)))
        {
            CompanionBattleIconSkillIcons.eSkillPointState point_state = _state;
            // For example, a state whose value is 2 reads "02" and loads "Icon_SkillEgg_02" from
            // image/UICommon.
            m_battleSkillPointIconSpritePool.Load_Add(point_state, "image/UICommon", "Icon_SkillEgg_" + NullCheckUtil.GetDataFromList(BATTLE_SKILL_POINT_SPRITE_NAME_KEY,(int)point_state));
        }
    }
    public static void UnLoad_BattleSkillPointIcons()
    {
        m_battleSkillPointIconSpritePool.UnLoad();
    }

    public static bool IsLoaded_BattleSkillPointIcons()
    {
        return m_battleSkillPointIconSpritePool.GetLoadQueCount() > 0 && m_battleSkillPointIconSpritePool.IsLoaded();
    }

    public static void GetAsync_BattleSkillPointIcon(CompanionBattleIconSkillIcons.eSkillPointState _state, Action<Sprite> _assetOut)
    {
        m_battleSkillPointIconSpritePool.GetAsync(_state, _assetOut);
    }
    #endregion

    #region アイテム関連
    readonly static ResourcePool<int, Sprite> m_itemSpritePool = new ResourcePool<int, Sprite>();
    /// <summary>
    /// Entries are keyed by item id while the asset name comes from that item's image_id, so each
    /// item id gets its own entry even when items share an image.
    /// </summary>
    public static void GetAsync_ItemSprite(int _itemId, Action<Sprite> _assetOut)
    {
        s_item_text.Record item_text = StaticTextLoader.GetItemText(_itemId);
        m_itemSpritePool.Load_Add(_itemId, GameDataWarehouse.ITEM_SPRITE_PATH, GameDataWarehouse.GetItemSpriteName(item_text.image_id));
        m_itemSpritePool.GetAsync(_itemId, _assetOut);
    }
    public static void UnLoad_ItemSprites()
    {
        m_itemSpritePool.UnLoad();
    }
    public static ResourcePool<int, Sprite> ItemIconSpritePool
    {
        get{ return m_itemIconSpritePool; }
    }
    readonly static ResourcePool<int, Sprite> m_itemIconSpritePool = new ResourcePool<int, Sprite>();
    /// <summary>
    /// Takes an image id directly, so it needs no item text lookup, and items with the same image
    /// share one entry.
    /// </summary>
    public static void GetAsync_ItemIconSprite(int _imageId, Action<Sprite> _assetOut)
    {
        m_itemIconSpritePool.Load_Add(_imageId, GameDataWarehouse.ITEM_SPRITE_PATH, GameDataWarehouse.GetItemSpriteName(_imageId));
        m_itemIconSpritePool.GetAsync(_imageId, _assetOut);
    }
    public static void UnLoad_ItemIconSprites()
    {
        m_itemIconSpritePool.UnLoad();
    }
    #endregion

    #region ユニットアイコン関連
    readonly static ResourcePool<int, Sprite> m_unitSpritePool = new ResourcePool<int, Sprite>();
    /// <summary>
    /// Looks up the unit's text record and keys the pool by its image_id, so units that share an
    /// image share one entry and get the same sprite.
    /// </summary>
    public static void GetAsync_UnitSprite(int _unitId, Action<Sprite> _assetOut)
    {
        s_unit_text.Record unit_text = StaticTextLoader.GetUnitText(_unitId);
        m_unitSpritePool.Load_Add(unit_text.image_id, GameDataWarehouse.GetUnitSpritePath(unit_text.image_id), GameDataWarehouse.GetUnitSpriteName(unit_text.image_id));
        m_unitSpritePool.GetAsync(unit_text.image_id, _assetOut);
    }
    public static void UnLoad_UnitSprites()
    {
        m_unitSpritePool.UnLoad();
    }
    public static ResourcePool<int, Sprite> UnitIconSpritePool
    {
        get{ return m_unitIconSpritePool; }
    }
    readonly static ResourcePool<int, Sprite> m_unitIconSpritePool = new ResourcePool<int, Sprite>();
    /// <summary>
    /// Same lookup as GetAsync_UnitSprite, but with a fixed icon folder, whereas the full unit
    /// sprite folder depends on the image id.
    /// </summary>
    public static void GetAsync_UnitIconSprite(int _unitId, Action<Sprite> _assetOut)
    {
        s_unit_text.Record unit_text = StaticTextLoader.GetUnitText(_unitId);
        m_unitIconSpritePool.Load_Add(unit_text.image_id, GameDataWarehouse.UNIT_ICON_SPRITE_PATH, GameDataWarehouse.GetUnitIconSpriteName(unit_text.image_id));
        m_unitIconSpritePool.GetAsync(unit_text.image_id, _assetOut);
    }
    public static void UnLoad_UnitIconSprites()
    {
        m_unitIconSpritePool.UnLoad();
    }
    public static ResourcePool<eTypeSkillCategory, Sprite> UnitIconBackSpritePool
    {
        get{ return m_unitIconBackSpritePool; }
    }
    readonly static ResourcePool<eTypeSkillCategory, Sprite> m_unitIconBackSpritePool = new ResourcePool<eTypeSkillCategory, Sprite>();
    /// <summary>
    /// One background per skill category; the category picks the sprite name inside a shared
    /// folder.
    /// </summary>
    public static void GetAsync_UnitIconBackSprite(eTypeSkillCategory _type, Action<Sprite> _assetOut)
    {
        m_unitIconBackSpritePool.Load_Add(_type, GameDataWarehouse.UNIT_TYPE_BACK_SPRITE_PATH, GameDataWarehouse.GetUnitTypeBackSpriteName(_type));
        m_unitIconBackSpritePool.GetAsync(_type, _assetOut);
    }
    public static void UnLoad_UnitIconBackSprites()
    {
        m_unitIconBackSpritePool.UnLoad();
    }
    readonly static ResourcePool<GameDataWarehouse.eUnitEmptyType, Sprite> m_unitIconBackEmptySpritePool = new ResourcePool<GameDataWarehouse.eUnitEmptyType, Sprite>();
    public static ResourcePool<GameDataWarehouse.eUnitEmptyType, Sprite> UnitIconBackEmptySpritePool
    {
        get{ return m_unitIconBackEmptySpritePool; }
    }
    public static void GetAsync_UnitIconBackEmptySprite(GameDataWarehouse.eUnitEmptyType _type, Action<Sprite> _assetOut)
    {
        // Uses the same folder as the category backgrounds, but a separate pool and name function
        // for the empty-slot variants.
        m_unitIconBackEmptySpritePool.Load_Add(_type, GameDataWarehouse.UNIT_TYPE_BACK_SPRITE_PATH, GameDataWarehouse.GetUnitTypeBackEmptySpriteName(_type));
        m_unitIconBackEmptySpritePool.GetAsync(_type, _assetOut);
    }
    public static void UnLoad_UnitIconBackEmptySprites()
    {
        m_unitIconBackEmptySpritePool.UnLoad();
    }
    #endregion

    #region エネミースプライト
    readonly static ResourcePool<int, Sprite> m_enemySpritePool = new ResourcePool<int, Sprite>();
    public static ResourcePool<int, Sprite> EnemySpritePool
    {
        get{ return m_enemySpritePool; }
    }
    public static void GetAsync_EnemySprite(int _enemyImgId, Action<Sprite> _assetOut)
    {
        // Both path and name depend on the enemy image id, unlike the enemy icon pool below, which
        // uses a fixed folder.
        m_enemySpritePool.Load_Add(_enemyImgId, GameDataWarehouse.GetEnemySpritePath(_enemyImgId), GameDataWarehouse.GetEnemySpriteName(_enemyImgId));
        m_enemySpritePool.GetAsync(_enemyImgId, _assetOut);
    }
    public static void UnLoad_EnemyIconSprites()
    {
        m_enemySpritePool.UnLoad();
    }
    readonly static ResourcePool<int, Sprite> m_enemyIconSpritePool = new ResourcePool<int, Sprite>();
    public static ResourcePool<int, Sprite> EnemyIconSpritePool
    {
        get{ return m_enemyIconSpritePool; }
    }
    public static void GetAsync_EnemyIconSprite(int _enemyImgId, Action<Sprite> _assetOut)
    {
        m_enemyIconSpritePool.Load_Add(_enemyImgId, GameDataWarehouse.ENEMY_ICON_SPRITE_PATH, GameDataWarehouse.GetEnemyIconSpriteName(_enemyImgId));
        m_enemyIconSpritePool.GetAsync(_enemyImgId, _assetOut);
    }
    public static void UnLoad_EnemySprites()
    {
        m_enemyIconSpritePool.UnLoad();
    }
    #endregion

    #region ジョブアイコン関連
    readonly static ResourcePool<int, Sprite> m_JobIconSpritePool = new ResourcePool<int, Sprite>();
    public static ResourcePool<int, Sprite> JobIconSpritePool
    {
        get{ return m_JobIconSpritePool; }
    }
    public static void GetAsync_JobIconSprite(int _jobId, Action<Sprite> _assetOut)
    {
        // Job icons use a fixed folder, while the job sprite pool below derives both folder and
        // name from the job id.
        m_JobIconSpritePool.Load_Add(_jobId, GameDataWarehouse.JOB_ICON_SPRITE_PATH, GameDataWarehouse.GetJobIconSpriteName(_jobId));
        m_JobIconSpritePool.GetAsync(_jobId, _assetOut);
    }
    public static void UnLoad_JobIconSprites()
    {
        m_JobIconSpritePool.UnLoad();
    }
    readonly static ResourcePool<int, Sprite> m_JobSpritePool = new ResourcePool<int, Sprite>();
    public static ResourcePool<int, Sprite> JobSpritePool
    {
        get{ return m_JobSpritePool; }
    }
    public static void GetAsync_JobSprite(int _jobId, Action<Sprite> _assetOut)
    {
        m_JobSpritePool.Load_Add(_jobId, GameDataWarehouse.GetJobSpritePath(_jobId), GameDataWarehouse.GetJobSpriteName(_jobId));
        m_JobSpritePool.GetAsync(_jobId, _assetOut);
    }
    public static void UnLoad_JobSprites()
    {
        m_JobSpritePool.UnLoad();
    }
    #endregion

    #region アイコン関連
    /// <summary>
    /// Each member's name serves as both the pool key and the prefab name under ICON_OBJECT_PATH,
    /// so renaming a member changes which prefab loads.
    /// </summary>
    public enum eIconResourceType
    {
        IconJob,
        IconUnit,
        IconItem,
        IconUnit_StageClear,
    }

    /// <summary>
    /// Loaded UI icon prefabs, keyed by name.
    /// </summary>
    readonly static ResourcePool<string, GameObject> m_uiIconResourcePool = new ResourcePool<string, GameObject>();
    /// <summary>
    /// One inactive instance per key, created from the matching prefab and stored as IUiIcon so the
    /// component is checked only once.
    /// </summary>
    readonly static Dictionary<string, IUiIcon> m_uiIconPool = new Dictionary<string, IUiIcon>();

    public static void GetAsync_UiIconObject(string _key, Action<GameObject> _assetOut)
    {
        // The key is also the asset name, so a string key has to match a prefab name in
        // ICON_OBJECT_PATH.
        m_uiIconResourcePool.Load_Add(_key, GameDataWarehouse.ICON_OBJECT_PATH, _key);
        m_uiIconResourcePool.GetAsync(_key, (GameObject _asset) =>
        {
            GetUiIconObjectWrap(_key, _asset,_assetOut);
        }
        );
    }
    public static void GetAsync_UiIconObject(eIconResourceType _key,Action<GameObject> _assetOut)
    {
        // For example, eIconResourceType.IconUnit becomes "IconUnit", the same key the string
        // overload would use, so both overloads share one pool entry and one instance.
        string key = _key.ToString();
        m_uiIconResourcePool.Load_Add(key, GameDataWarehouse.ICON_OBJECT_PATH, key);
        m_uiIconResourcePool.GetAsync(key, (GameObject _asset) =>
        {
            GetUiIconObjectWrap(key, _asset,_assetOut);
        }
        );
    }
    private static void GetUiIconObjectWrap(string _key,GameObject _asset, Action<GameObject> _assetOut)
    {
        // A failed load still answers the caller, with null.
        if (_asset == null)
        {
            _assetOut.Execute_Action(null);
            return;
        }

        // Only the first successful request for a key instantiates; later requests get the cached
        // object.
        if (!m_uiIconPool.ContainsKey(_key))
        {
            GameObject obj = GameObject.Instantiate(_asset, staticParentTrans);
            IUiIcon icon = obj.GetComponent<IUiIcon>();
            // A prefab without an IUiIcon component is destroyed and the callback is not invoked,
            // so the caller gets no answer, and the next request for that key instantiates again.
            if (icon == null)
            {
                GameObject.Destroy(obj);
                return;
            }
            // Kept inactive so the pooled copy stays hidden until a caller activates it.
            obj.SetActive(false);
            m_uiIconPool.Add(_key, icon);
        }
        // Every caller receives this one shared instance, not a fresh copy.
        _assetOut.Execute_Action(m_uiIconPool[_key].GetGameObject());
    }

    public static void UnLoad_UiIcon()
    {
        // Instances are destroyed before the dictionary is cleared; the Unity bool test skips ones
        // already destroyed elsewhere.
        foreach(KeyValuePair<string,IUiIcon> pair in m_uiIconPool)
        {
            GameObject pairObj = pair.Value.GetGameObject();
            if (pairObj)
            {
                GameObject.Destroy(pairObj);
            }

        }
        // The prefab pool is unloaded too, so the next request loads and instantiates from
        // scratch.
        m_uiIconResourcePool.UnLoad();
        m_uiIconPool.Clear();
    }
    #endregion

    #region ゲームオブジェクト
    readonly static ResourcePool<string, GameObject> m_gameObjectResourcePool = new ResourcePool<string, GameObject>();
    readonly static Dictionary<string, GameObject> m_gameObjectPool = new Dictionary<string, GameObject>();

    public static void GetAsync_GameObject(string _path,string _name, Action<GameObject> _assetOut)
    {
        string path = _path;
        string name = _name;
        // Path and name are joined without a separator to form the key, e.g. path "Prefabs" and
        // name "Menu" give "PrefabsMenu".
        string key = path + name;
        m_gameObjectResourcePool.Load_Add(key, path, name);
        m_gameObjectResourcePool.GetAsync(key, (GameObject _asset) =>
        {
            GetGameObjectWrap(key, _asset, _assetOut);
        }
        );
    }
    private static void GetGameObjectWrap(string _key, GameObject _asset, Action<GameObject> _assetOut)
    {
        if (_asset == null)
        {
            _assetOut.Execute_Action(null);
            return;
        }

        // As with UI icons, the first successful load instantiates once under the hidden root; no
        // component is required here.
        if (!m_gameObjectPool.ContainsKey(_key))
        {
            GameObject obj = GameObject.Instantiate(_asset, staticParentTrans);
            m_gameObjectPool.Add(_key, obj);

            // 非アクティブにしておかないと共通UIの末尾に表示されてしまう処理で戻り処理が残る場合がある
            obj.SetActive(false);
        }

        // Callers share this instance, so activating or changing it affects every holder of the
        // same key.
        _assetOut.Execute_Action(m_gameObjectPool[_key]);
    }
    public static void UnLoad_GameObject()
    {
        // Destroys the shared instances, then drops the prefabs and the key map, so later requests
        // rebuild them.
        foreach (KeyValuePair<string, GameObject> pair in m_gameObjectPool)
        {
            GameObject pairObj = pair.Value;
            if (pairObj)
            {
                GameObject.Destroy(pairObj);
            }

        }
        m_gameObjectResourcePool.UnLoad();
        m_gameObjectPool.Clear();
    }
    #endregion

    #region フォントスプライト
    readonly static ResourcePool<string, Sprite> m_fontSpritePool = new ResourcePool<string, Sprite>();
    private static ResourcePool<string, Sprite> FontSpritePool
    {
        get{ return m_fontSpritePool; }
    }
    public static void GetAsync_FontSprite(string _name, Action<Sprite> _assetOut)
    {
        // The sprite name is both the pool key and the asset name under FONT_SPRITE_PATH.
        m_fontSpritePool.Load_Add(_name, GameDataWarehouse.FONT_SPRITE_PATH, _name);
        m_fontSpritePool.GetAsync(_name, _assetOut);
    }
    public static void UnLoad_FontSprites()
    {
        m_fontSpritePool.UnLoad();
    }
    readonly static ResourcePool<string, Sprite> m_raritySpritePool = new ResourcePool<string, Sprite>();
    static ResourcePool<string, Sprite> raritySpritePool
    {
        get{ return m_raritySpritePool; }
    }
    public static void GetAsync_RaritySprite(string _name, Action<Sprite> _assetOut)
    {
        m_fontSpritePool.Load_Add(_name, GameDataWarehouse.RARITY_SPRITE_PATH, _name);
        m_fontSpritePool.GetAsync(_name, _assetOut);
    }
    public static void UnLoad_RaritySprites()
    {
        m_fontSpritePool.UnLoad();
    }

    readonly static ResourcePool<string, Sprite> m_jobTypeSpritePool = new ResourcePool<string, Sprite>();
    static ResourcePool<string, Sprite> jobTypeSpritePool
    {
         get{ return m_jobTypeSpritePool; }
    }
    public static void GetAsync_JobTypeSprite(string _name, Action<Sprite> _assetOut)
    {
        m_fontSpritePool.Load_Add(_name, GameDataWarehouse.JOB_TYPE_SPRITE_PATH, _name);
        m_fontSpritePool.GetAsync(_name, _assetOut);
    }
    public static void UnLoad_JobTypeSprites()
    {
        m_fontSpritePool.UnLoad();
    }

    readonly static ResourcePool<string, Sprite> m_jobIconFrameSpritePool = new ResourcePool<string, Sprite>();
    static ResourcePool<string, Sprite> jobIconFrameSpritePool
    {
        get{ return m_jobIconFrameSpritePool; }
    }
    public static void GetAsync_JobIconFrameSprite(string _name, Action<Sprite> _assetOut)
    {
        m_fontSpritePool.Load_Add(_name, GameDataWarehouse.JOB_ICON_FRAME_SPRITE_PATH, _name);
        m_fontSpritePool.GetAsync(_name, _assetOut);
    }
    public static void UnLoad_JobIconFrameSprites()
    {
        m_fontSpritePool.UnLoad();
    }
    #endregion

    #region エリアセレクト画面の背景スプライト
    readonly static ResourcePool<int, Sprite> m_areaSelectUiSpritePool = new ResourcePool<int, Sprite>();
    static ResourcePool<int, Sprite> AreaSelectUiSpritePool
    {
        get{ return m_areaSelectUiSpritePool; }
    }
    public static void GetAsync_AreaSelectUiSprite(int _backgroundId, Action<Sprite> _assetOut)
    {
        // Keyed by background id, with the sprite name taken from GetBackGroundButtonSpriteName.
        m_areaSelectUiSpritePool.Load_Add(_backgroundId, GameDataWarehouse.BUTTN_AREA_SPRITE_PATH, GameDataWarehouse.GetBackGroundButtonSpriteName(_backgroundId));
        m_areaSelectUiSpritePool.GetAsync(_backgroundId, _assetOut);
    }
    public static void UnLoad_AreaSelectUiSprites()
    {
        m_areaSelectUiSpritePool.UnLoad();
    }
    #endregion

    #region ショップ画面のスプライト
    readonly static ResourcePool<int, Sprite> m_ShopSpritePool = new ResourcePool<int, Sprite>();
    public static ResourcePool<int, Sprite> ShopSpritePool
    {
        get{ return m_ShopSpritePool; }
    }
    /// <summary>
    /// ショップ画面で使用するスプライトのロード、表示
    /// </summary>
    /// <param name="_shop_set_item_id">ロードするスプライトのショップセットアイテムID</param>
    /// <param name="_assetOut">表示するスプライトを指定するターゲット</param>
    public static void GetAsync_ShopSprite(int _shop_set_item_id, Action<Sprite> _assetOut)
    {
        // Keyed by shop set item id, with a fixed folder and a name derived from that id.
        m_ShopSpritePool.Load_Add(_shop_set_item_id, GameDataWarehouse.SHOP_SET_ITEM_SPRITE_PATH, GameDataWarehouse.GetShopSpriteName(_shop_set_item_id));
        m_ShopSpritePool.GetAsync(_shop_set_item_id, _assetOut);
    }
    public static void UnLoad_ShopSprites()
    {
        m_ShopSpritePool.UnLoad();
    }
    #endregion

    #region 広告のスプライト
    readonly static ResourcePool<int, Sprite> m_adSpritePool = new ResourcePool<int, Sprite>();
    public static ResourcePool<int, Sprite> AdSpritePool
    {
        get{ return m_adSpritePool; }
    }
    public static void GetAsync_AdSprite(int _ad_id,string path, Action<Sprite> _assetOut)
    {
        // The caller supplies the folder, but the pool is then asked for the ad id alone, so the
        // path only affects how that id's entry is registered.
        m_adSpritePool.Load_Add(_ad_id, path, GameDataWarehouse.GetAdSpriteName(_ad_id));
        m_adSpritePool.GetAsync(_ad_id, _assetOut);
    }
    public static void UnLoad_AdSprites()
    {
        m_adSpritePool.UnLoad();
    }
    #endregion

    #region ホーム画面のBannerのスプライト
    readonly static ResourcePool<int, Sprite> m_HomeBannerSpritePool = new ResourcePool<int, Sprite>();
    public static ResourcePool<int, Sprite> HomeBannerSpritePool
    {
        get{ return m_HomeBannerSpritePool; }
    }
    public static void GetAsync_HomeBannerSprite(int _img_id, string path, Action<Sprite> _assetOut)
    {
        // As with the ad pool, the caller supplies the folder and the image id is the key.
        m_HomeBannerSpritePool.Load_Add(_img_id, path, GameDataWarehouse.GetHomeBannerSpriteName(_img_id));
        m_HomeBannerSpritePool.GetAsync(_img_id, _assetOut);
    }
    public static void UnLoad_HomeBannerSprite()
    {
        m_HomeBannerSpritePool.UnLoad();
    }
    #endregion

    #region ボス討伐イベント画面のBannerのスプライト
    readonly static ResourcePool<int, Sprite> m_EventBannerSpritePool = new ResourcePool<int, Sprite>();
    public static ResourcePool<int, Sprite> EventBannerSpritePool
    {
        get{ return m_EventBannerSpritePool; }
    }
    public static void GetAsync_EventBannerSprite(int _id, Action<Sprite> _assetOut)
    {
        // Boss event banners use a fixed folder, with the name derived from the id.
        m_EventBannerSpritePool.Load_Add(_id, GameDataWarehouse.BOSS_EVENT_BANNER_SPRITE_PATH, GameDataWarehouse.GetBossEventBannerSpriteName(_id));
        m_EventBannerSpritePool.GetAsync(_id, _assetOut);
    }
    public static void UnLoad_EventBannerSprite()
    {
        m_EventBannerSpritePool.UnLoad();
    }
    #endregion

}
