/*
 * Holds the game's client-side state in static fields: master tables from the server or the local
 * save, the player's owned records, the current deck and the field stage in progress, along with
 * query helpers over them. SetGameData fills the master tables on load. It prefers usable server
 * data and passes that data to SaveDataManager, and otherwise falls back to the saved copy. The
 * SetData overloads merge server updates into the owned-record arrays by id. Item and user-item
 * arrays are mirrored into dictionaries whenever they are assigned through their properties, and
 * the item lookups read only those dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DB
{
    /// <summary>
    /// The master tables from here through mShopData are assigned only in SetGameData, from server
    /// data or the local save.
    /// </summary>
    public static SystemData.AdSetting mAdSetting;
    public static SystemData.ConstantParam mConstantParam;
    public static GameData.JobUnitData[] mJobUnitData;
    public static GameData.UnitData[] mUnitData;
    /// <summary>
    /// Backing store for mItemData. Writing it directly skips CreateItemDictionary, so GetItemData
    /// would keep answering from the previous table.
    /// </summary>
    public static GameData.ItemData[] m_ItemData;
    public static GameData.StageData[] mStageData;
    public static GameData.EnemyData[] mEnemyData;
    public static SystemData.ShopData[] mShopData;
    public static SystemData.PaymentShopData[] mPaymentShopData;
    public static SystemData.PureAd[] mPureAdBanner;
    public static SystemData.PureAd mPureAdInterstitial;
    public static SystemData.PresentCondition[] mPresentCondition;
    /// <summary>
    /// Player record read by GetPlayerLevel, GetPlayerName and IsGachaNoticeActive, which return 0,
    /// empty or false while it is null.
    /// </summary>
    public static UserData.User mUser;
    public static UserData.UserJobUnit[] mUserJobUnit;
    public static UserData.UserUnit[] mUserUnit;
    /// <summary>
    /// Backing store for mUserItem. Writing it directly leaves userItemDataDictionary stale, and
    /// IsHavingItem and GetUserItemData read only that dictionary.
    /// </summary>
    public static UserData.UserItem[] m_UserItem;
    public static UserData.UserStage[] mUserStage;
    public static UserData.UserShop[] mUserShop;
    public static SystemData.Notice[] mNoticeData;
    public static SystemData.PresentData[] mPresentData;
    public static SystemData.TimeBonusData[] mTimeBonus;
    public static SystemData.EncounterUnit[] mEncounterUnit;
    public static SystemData.UserTvData mUserTvData;
    public static int mServerAppVersion = 100;
    public static string mStoreUrl = string.Empty;
    public static string mAbDlUrl = string.Empty;
    /// <summary>
    /// Default deck used until SetDeckData picks one: job 1 and four slots holding 0. Deck methods
    /// treat any id ≤ 0 as an empty slot, and the array length is the slot count that SetDeckUnitId
    /// and SetDeckUnits work within.
    /// </summary>
    public static UserData.DeckData mDeckData = new UserData.DeckData() { jobId = 1, unitIds = new int[] { 0, 0, 0, 0 } };
    // フィールドバトル中（チェックポイントレスポンスから入る）のデータ
    public static UserData.UserStageProgress m_UserStageProgress;
    /// <summary>
    /// Every stage-progress accessor below goes through this property or its backing field. Null
    /// means no field stage is running, and those accessors then return 0, null, -1 or false.
    /// </summary>
    public static UserData.UserStageProgress mUserStageProgress
    {
        get { return m_UserStageProgress; }
        set { m_UserStageProgress = value; }
    }
    public static SystemData.EventData[] mEventData;

    public static EventData.BossEventStage[] mBossEventStage;
    public static EventData.PointEventRanking mMyPointRanking;
    public static EventData.PointEventRanking[] mPointEventRanking;
    public static EventData.PointEventReward[] mBossEventReward;
    /// <summary>
    /// Item master keyed by itemId. It is rebuilt from scratch each time mItemData is assigned.
    /// </summary>
    public static Dictionary<int, GameData.ItemData> itemDataDictionary = new Dictionary<int, GameData.ItemData>();
    public static GameData.ItemData[] mItemData
    {
        get { return m_ItemData; }
        // This setter keeps itemDataDictionary in step with the array. SetGameData assigns through
        // it in both the server and the saved branch.
        set
        {
            m_ItemData = value;
            CreateItemDictionary();
        }
    }
    public static SystemData.GachaData[] mGachaData;
    public static UserData.AssetData[] mAssetData;
    public static UserData.User mDataMoveUser;

    /// <summary>
    /// Owned items keyed by itemId, rebuilt whenever mUserItem is assigned. Item lookups read this
    /// dictionary rather than the array.
    /// </summary>
    public static Dictionary<int, UserData.UserItem> userItemDataDictionary = new Dictionary<int, UserData.UserItem>();

    public static UserData.UserItem[] mUserItem
    {
        get { return m_UserItem; }
        set
        {
            m_UserItem = value;
            CreateUserItemDictionary();
        }
    }
    /// <summary>
    /// Merges an update into the owned job list. With no list yet, the update is taken as is.
    /// Otherwise the update's entries come first, and an old entry is kept only if its jobUnitId is
    /// absent from the update. Example: old [1,2] merged with update [2,3] gives [2 from the
    /// update, 3, 1 kept]. A merge never drops an old id.
    /// </summary>
    public static void SetData(UserData.UserJobUnit[] _data)
    {
        if (mUserJobUnit == null)
        {
            mUserJobUnit = _data;
        }
        else
        {
            List<UserData.UserJobUnit> mUserJobUnitList = new List<UserData.UserJobUnit>(_data);
            for (int i = 0; i < mUserJobUnit.Length; i++)
            {
                // Linear search for each old entry, so the merge costs old × new comparisons.
                if (mUserJobUnitList.FirstOrDefault(x => x.jobUnitId == mUserJobUnit[i].jobUnitId) == null)
                {
                    mUserJobUnitList.Add(mUserJobUnit[i]);
                }
            }
            mUserJobUnit = mUserJobUnitList.ToArray();
        }
    }
    /// <summary>
    /// Same merge as the job overload, keyed by unitId: units in the update replace old ones, and
    /// units missing from the update are kept.
    /// </summary>
    public static void SetData(UserData.UserUnit[] _data)
    {
        if (mUserUnit == null)
        {
            mUserUnit = _data;
        }
        else
        {
            List<UserData.UserUnit> mUserUnitList = new List<UserData.UserUnit>(_data);
            for (int i = 0; i < mUserUnit.Length; i++)
            {
                if (mUserUnitList.FirstOrDefault(x => x.unitId == mUserUnit[i].unitId) == null)
                {
                    mUserUnitList.Add(mUserUnit[i]);
                }
            }
            mUserUnit = mUserUnitList.ToArray();
        }
    }
    /// <summary>
    /// Same merge, keyed by itemId. Both branches assign through mUserItem, so
    /// userItemDataDictionary is rebuilt after the merge.
    /// </summary>
    public static void SetData(UserData.UserItem[] _data)
    {
        if (mUserItem == null)
        {
            mUserItem = _data;
        }
        else
        {
            List<UserData.UserItem> mUserItemList = new List<UserData.UserItem>(_data);
            for (int i = 0; i < mUserItem.Length; i++)
            {
                UserData.UserItem existData = mUserItemList.FirstOrDefault(x => x.itemId == mUserItem[i].itemId);
                if (existData == null)
                {
                    mUserItemList.Add(mUserItem[i]);
                }
            }
            mUserItem = mUserItemList.ToArray();
        }
    }
    /// <summary>
    /// Same merge, keyed by stageId. Stage states from the update replace the old ones, and
    /// IsClearedStage, GetUserStageState and IsShowedStage read the result.
    /// </summary>
    public static void SetData(UserData.UserStage[] _data)
    {
        if (mUserStage == null)
        {
            mUserStage = _data;
        }
        else
        {
            List<UserData.UserStage> mUserStageList = new List<UserData.UserStage>(_data);
            for (int i = 0; i < mUserStage.Length; i++)
            {
                if (mUserStageList.FirstOrDefault(x => x.stageId == mUserStage[i].stageId) == null)
                {
                    mUserStageList.Add(mUserStage[i]);
                }
            }
            mUserStage = mUserStageList.ToArray();
        }
    }
    /// <summary>
    /// Same merge, keyed by userPresentId.
    /// </summary>
    public static void SetData(SystemData.PresentData[] _data)
    {
        if (mPresentData == null)
        {
            mPresentData = _data;
        }
        else
        {
            List<SystemData.PresentData> mPresentDataList = new List<SystemData.PresentData>(_data);
            for (int i = 0; i < mPresentData.Length; i++)
            {
                if (mPresentDataList.FirstOrDefault(x => x.userPresentId == mPresentData[i].userPresentId) == null)
                {
                    mPresentDataList.Add(mPresentData[i]);
                }
            }
            mPresentData = mPresentDataList.ToArray();
        }
    }
    /// <summary>
    /// Same merge, keyed by shopId. IsShopPurchaseLimit reads the purchase counts kept here.
    /// </summary>
    public static void SetData(UserData.UserShop[] _data)
    {
        if (mUserShop == null)
        {
            mUserShop = _data;
        }
        else
        {
            List<UserData.UserShop> mUserShopList = new List<UserData.UserShop>(_data);
            for (int i = 0; i < mUserShop.Length; i++)
            {
                if (mUserShopList.FirstOrDefault(x => x.shopId == mUserShop[i].shopId) == null)
                {
                    mUserShopList.Add(mUserShop[i]);
                }
            }
            mUserShop = mUserShopList.ToArray();
        }
    }
    /// <summary>
    /// Same merge, keyed by type: an update entry of a given type replaces every old entry of that
    /// type.
    /// </summary>
    public static void SetData(SystemData.TimeBonusData[] _data)
    {
        if (mTimeBonus == null)
        {
            mTimeBonus = _data;
        }
        else
        {
            List<SystemData.TimeBonusData> mTimeBonusList = new List<SystemData.TimeBonusData>(_data);
            for (int i = 0; i < mTimeBonus.Length; i++)
            {
                if (mTimeBonusList.FirstOrDefault(x => x.type == mTimeBonus[i].type) == null)
                {
                    mTimeBonusList.Add(mTimeBonus[i]);
                }
            }
            mTimeBonus = mTimeBonusList.ToArray();
        }
    }

    /// <summary>
    /// Same merge, keyed by noticeId, with one more rule. An old notice missing from the update is
    /// kept only while its endTime is later than the server time. Example: old notices 1 (ended)
    /// and 2 (still running) merged with update [3] give [3,2].
    /// </summary>
    public static void SetData(SystemData.Notice[] _data)
    {
        if (mNoticeData == null)
        {
            mNoticeData = _data;
        }
        else
        {
            List<SystemData.Notice> mNoticeDataList = new List<SystemData.Notice>(_data);
            for (int i = 0; i < mNoticeData.Length; i++)
            {
                if (mNoticeDataList.FirstOrDefault(x => x.noticeId == mNoticeData[i].noticeId) == null)
                {
                    if (mNoticeData[i].endTime > TimeManager.serverTime)
                    {
                        mNoticeDataList.Add(mNoticeData[i]);
                    }
                }
            }
            mNoticeData = mNoticeDataList.ToArray();
        }
        // Runs on the first load as well as on merges, so WriteLocalNoticeData receives the final
        // array on both branches.
        SaveDataManager.WriteLocalNoticeData(mNoticeData);
    }

    //ランキングデータ更新
    public static void SetPointRankinData(EventData.PointEventRanking _data)
    {
        // The field holds the passed object itself, so setting mainJobId also changes the caller's
        // instance. The main job comes from the current deck rather than from the ranking data.
        mMyPointRanking = _data;
        mMyPointRanking.mainJobId = GetDeckJobId();
    }

    /// <summary>
    /// Appends a new encounter record for unit_id unless one already exists, rebuilding the array
    /// one element longer.
    /// </summary>
    public static void SetEncounterUnit(int unit_id)
    {
        if (mEncounterUnit.FirstOrDefault(x => x.unitId == unit_id) == null)
        {
            List<SystemData.EncounterUnit> list = new List<SystemData.EncounterUnit>(mEncounterUnit);
            list.Add(
                new SystemData.EncounterUnit()
                {
                    unitId = unit_id,
                }
            );
            mEncounterUnit = list.ToArray();
        }
    }

    /// <summary>
    /// Each master table follows the same rule. If the server sent a usable value, it is adopted
    /// and offered to SetServerDataToLocalSave. Otherwise the table takes the locally saved copy,
    /// or an empty default when none exists. Set_GameData is called once per adopted table, and
    /// Set_GameDataWrite runs once at the end, only if at least one table went through
    /// Set_GameData.
    /// </summary>
    public static void SetGameData(BinaryLoader.app_get_all_data server_data)
    {
        bool is_server_save = false;

        SaveData.SaveGameData save_game_data = SaveDataManager.Get_SaveGameData();

        // Constant params count as usable only when silverEggExchangeNum is positive. A zero value
        // is treated like missing data, and the saved copy is used.
        if (server_data.constant_param != null && server_data.constant_param.silverEggExchangeNum > 0)
        {
            mConstantParam = server_data.constant_param;
            if (SetServerDataToLocalSave(SaveData.eServerDataType.ConstantParams, server_data.data_versinos, mConstantParam) == true)
                is_server_save = true;
        }
        else
        {
            mConstantParam = new SystemData.ConstantParam();
            if (save_game_data.constantParam != null)
                mConstantParam = save_game_data.constantParam;
        }

        // Same rule, with a positive bannerList as the test for usable ad settings.
        if (server_data.ad_setting != null && server_data.ad_setting.bannerList > 0)
        {
            mAdSetting = server_data.ad_setting;
            if (SetServerDataToLocalSave(SaveData.eServerDataType.AdSetting, server_data.data_versinos, mAdSetting) == true)
                is_server_save = true;
        }
        else
        {
            mAdSetting = new SystemData.AdSetting();
            if (save_game_data.adSetting != null)
                mAdSetting = save_game_data.adSetting;
        }

        // Array tables are usable only when non-null and non-empty, so an empty server array
        // leaves the saved table in use.
        if (server_data.job_unit_datas != null && server_data.job_unit_datas.Length > 0)
        {
            mJobUnitData = server_data.job_unit_datas;
            if (SetServerDataToLocalSave(SaveData.eServerDataType.Job, server_data.data_versinos, mJobUnitData) == true)
                is_server_save = true;
        }
        else
        {
            mJobUnitData = new GameData.JobUnitData[0];
            if (save_game_data.jobUnitData != null)
                mJobUnitData = save_game_data.jobUnitData;
        }

        if (server_data.unit_datas != null && server_data.unit_datas.Length > 0)
        {
            mUnitData = server_data.unit_datas;
            if (SetServerDataToLocalSave(SaveData.eServerDataType.Unit, server_data.data_versinos, mUnitData) == true)
                is_server_save = true;
        }
        else
        {
            mUnitData = new GameData.UnitData[0];
            if (save_game_data.unitData != null)
                mUnitData = save_game_data.unitData;
        }

        // Assigned through the mItemData property in both branches, so itemDataDictionary is
        // rebuilt from whichever table wins.
        if (server_data.item_datas != null && server_data.item_datas.Length > 0)
        {
            mItemData = server_data.item_datas;
            if (SetServerDataToLocalSave(SaveData.eServerDataType.Item, server_data.data_versinos, mItemData) == true)
                is_server_save = true;
        }
        else
        {
            mItemData = new GameData.ItemData[0];
            if (save_game_data.itemData != null)
                mItemData = save_game_data.itemData;
        }

        if (server_data.stage_datas != null && server_data.stage_datas.Length > 0)
        {
            mStageData = server_data.stage_datas;
            if (SetServerDataToLocalSave(SaveData.eServerDataType.Stage, server_data.data_versinos, mStageData) == true)
                is_server_save = true;
        }
        else
        {
            mStageData = new GameData.StageData[0];
            if (save_game_data.stageData != null)
                mStageData = save_game_data.stageData;
        }

        if (server_data.enemy_datas != null && server_data.enemy_datas.Length > 0)
        {
            mEnemyData = server_data.enemy_datas;
            if (SetServerDataToLocalSave(SaveData.eServerDataType.Enemy, server_data.data_versinos, mEnemyData) == true)
                is_server_save = true;
        }
        else
        {
            mEnemyData = new GameData.EnemyData[0];
            if (save_game_data.enamyData != null)
                mEnemyData = save_game_data.enamyData;
        }

        if (server_data.shop_datas != null && server_data.shop_datas.Length > 0)
        {
            mShopData = server_data.shop_datas;
            if (SetServerDataToLocalSave(SaveData.eServerDataType.Shop, server_data.data_versinos, mShopData) == true)
                is_server_save = true;
        }
        else
        {
            mShopData = new SystemData.ShopData[0];
            if (save_game_data.shopData != null)
                mShopData = save_game_data.shopData;
        }
        // Present conditions have no local fallback: whatever the server sent, including null,
        // replaces the field.
        mPresentCondition = server_data.presents_condition;

        // サーバーのデータを適用したものがあれば保存
        if (is_server_save == true)
        {
            SaveDataManager.Set_GameDataWrite();
        }
    }

    // ローカルに保存
    private static bool SetServerDataToLocalSave(SaveData.eServerDataType sel_type, SystemData.GameVersion[] version_datas, object data)
    {
        // Looks up the version entry for sel_type. Returns true only when that entry exists, its
        // dataVersion is positive and data is not null. A server table without such an entry is
        // still used in memory but is not passed on for saving. Example: an Item entry with
        // dataVersion 0 returns false.
        SystemData.GameVersion version = version_datas.FirstOrDefault(x => x.dataType == sel_type);

        if (version != null
        && version.dataVersion > 0
        && data != null)
        {
            SaveDataManager.Set_GameData(sel_type, version.dataVersion, data);
            return true;
        }

        return false;
    }

    public static void SetDeckData(BinaryLoader.app_user_deck_data data)
    {
        // A locally saved deck with a nonzero jobId wins. Otherwise the server deck is adopted and
        // passed to Set_DeckData. If neither exists, mDeckData keeps its current value, which on
        // first load is the built-in default.
        UserData.DeckData deck_data = SaveDataManager.Get_SaveDeck();
        if (deck_data != null && deck_data.jobId != 0)
            mDeckData = deck_data;
        else if (data.user_deck != null)
        {
            mDeckData = data.user_deck;
            SaveDataManager.Set_DeckData(mDeckData);
        }
    }

    public void Init()
    {
    }

    private static void CreateItemDictionary()
    {
        // Clears first, so a null table leaves the dictionary empty. Dictionary.Add throws on a
        // repeated key, so each itemId must appear once in the table.
        itemDataDictionary.Clear();
        if (mItemData == null) { return; }
        foreach (var itemData in mItemData)
        {
            var storeData = itemData;
            itemDataDictionary.Add(storeData.itemId, storeData);
        }
    }
    private static void CreateUserItemDictionary()
    {
        // Same rebuild for owned items; each itemId must appear once in mUserItem.
        userItemDataDictionary.Clear();
        if (mUserItem == null) { return; }
        foreach (var userItemData in mUserItem)
        {
            var storeData = userItemData;
            userItemDataDictionary.Add(storeData.itemId, storeData);
        }
    }
    /// <summary>
    /// Writes a whole lineup slot by slot through SetDeckUnitId, so the ownership and duplicate
    /// rules apply to each slot. A null input clears every slot. Ids beyond the slot count are
    /// ignored, and slots with no id in the input get 0. A slot whose id fails the checks keeps its
    /// previous value. Example: slots [5,0,0,0] with input [3,5] give [3,5,0,0].
    /// </summary>
    public static void SetDeckUnits(IEnumerable<int> _unitIds)
    {
        if (mDeckData == null) { return; }
        // The deck's slot count drives the loop, so a deck without slots leaves nothing to write.
        if (NullCheckUtil.IsNullOrEmpty_Collection(mDeckData.unitIds)) { return; }
        int[] _workUnitIds = null;
        if (_unitIds == null)
        {
            _workUnitIds = new int[mDeckData.unitIds.Length];
        }
        else
        {
            _workUnitIds = _unitIds.ToArray();
        }
        for (int v = 0; v < mDeckData.unitIds.Length; ++v)
        {
            if (_workUnitIds.Length <= v)
            {
                SetDeckUnitId(v, 0);
            }
            else
            {
                SetDeckUnitId(v, _workUnitIds[v]);
            }
        }
    }

    /// <summary>
    /// Returns 0 before the user record is loaded; GetPlayerName below returns an empty string in
    /// the same case.
    /// </summary>
    public static int GetPlayerLevel()
    {
        if (mUser == null)
        {
            return 0;
        }

        return mUser.level;
    }

    public static string GetPlayerName()
    {
        if (mUser == null)
        {
            return string.Empty;
        }

        return mUser.nickName;
    }

    public static GameData.StageData FindFirstChapterStageData(int _worldId, int _areaId, int _chapterId)
    {
        if (mStageData == null)
        {
            return null;
        }

        // Picks the chapter's lowest stageId, which may differ from the first stage in the
        // stage_order sort used by GetChapterStages.
        GameData.StageData ret = mStageData
            .Where(_item => _item.worldId == _worldId)
            .Where(_item => _item.areaId == _areaId)
            .Where(_item => _item.chapterId == _chapterId)
            .OrderBy(_item => _item.stageId)
            .FirstOrDefault();

        return ret;
    }

    public static GameData.StageData FindUseItemStage(int _itemId)
    {
        if (mStageData == null)
        {
            return null;
        }

        // Ids ≤ 0 return null without searching, so stages whose itemId is 0 are never returned.
        if (_itemId <= 0)
        {
            return null;
        }

        GameData.StageData ret = mStageData
            .Where(_item => _item.itemId == _itemId)
            .OrderBy(_item => _item.stageId)
            .FirstOrDefault();

        return ret;
    }

    /// <summary>
    /// Returns a deferred query over the table array read at call time. The filter runs each time
    /// the result is enumerated.
    /// </summary>
    public static IEnumerable<GameData.StageData> GetAreaStages(int _worldId, int _areaId)
    {
        if (mStageData == null)
        {
            return null;
        }

        IEnumerable<GameData.StageData> ret = mStageData
            .Where(_item => _item.worldId == _worldId)
            .Where(_item => _item.areaId == _areaId)
            ;
        return ret;
    }

    public static IEnumerable<GameData.StageData> GetChapterStages(int _worldId, int _areaId, int _chapterId)
    {
        if (mStageData == null)
        {
            return null;
        }

        // Sorts by stage_order from the static stage text, then by stageId. Example: stages 101
        // (order 2), 102 (no text) and 103 (order 1) come out as 102, 103, 101.
        IEnumerable<GameData.StageData> ret = mStageData
            .Where(_item => _item.worldId == _worldId)
            .Where(_item => _item.areaId == _areaId)
            .Where(_item => _item.chapterId == _chapterId)
            .OrderBy(_item => {
                s_stage_text.Record stage_text_record = StaticTextLoader.GetStageText(_item.stageId);
                // A stage with no text record, or whose record id differs from its own, sorts with
                // order 0, ahead of any positive stage_order.
                if (stage_text_record == null || stage_text_record.id != _item.stageId)
                {
                    return 0;
                }
                return stage_text_record.stage_order;})
            .ThenBy(_item => _item.stageId)
            ;
        return ret;
    }

    public static IEnumerable<GameData.StageData> GetChaptersFirstStage(int _worldId, int _areaId)
    {
        if (mStageData == null)
        {
            return null;
        }

        // After sorting by chapterId and stageId, Distinct keeps the first stage it meets for each
        // world/area/chapter. The result is each chapter's lowest stageId, listed by ascending
        // chapterId.
        IEnumerable<GameData.StageData> ret = mStageData
            .Where(_item => _item.worldId == _worldId)
            .Where(_item => _item.areaId == _areaId)
            .OrderBy(_item => _item.chapterId)
            .ThenBy(_item => _item.stageId)
            .Distinct(new StageDataChapterIdComparer())
            ;
        return ret;
    }

    public static IEnumerable<GameData.StageData> GetChaptersLastStage(int _worldId, int _areaId)
    {
        if (mStageData == null)
        {
            return null;
        }

        // Mirror of GetChaptersFirstStage: the descending sort makes Distinct keep each chapter's
        // highest stageId, listed by descending chapterId.
        IEnumerable<GameData.StageData> ret = mStageData
            .Where(_item => _item.worldId == _worldId)
            .Where(_item => _item.areaId == _areaId)
            .OrderByDescending(_item => _item.chapterId)
            .ThenByDescending(_item => _item.stageId)
            .Distinct(new StageDataChapterIdComparer())
            ;
        return ret;
    }

    public static GameData.StageData GetStageData(int _worldId, int _areaId, int _chapterId, int _stageId)
    {
        if (mStageData == null)
        {
            return null;
        }

        // No ordering is applied, so if several rows match, the first in table order is returned.
        GameData.StageData ret = mStageData
            .Where(_item => _item.worldId == _worldId)
            .Where(_item => _item.areaId == _areaId)
            .Where(_item => _item.chapterId == _chapterId)
            .Where(_item => _item.stageId == _stageId)
            .FirstOrDefault();
        return ret;
    }

    public static GameData.StageData GetStageData(int _stageId)
    {
        if (mStageData == null)
        {
            return null;
        }

        GameData.StageData ret = mStageData
            .Where(_item => _item.stageId == _stageId)
            .FirstOrDefault();
        return ret;
    }

    /// <summary>
    /// The next stage comes from the static text order, not from stageId arithmetic. The current
    /// stage must exist in mStageData, and the next id must be positive and also present in
    /// mStageData for a non-null result.
    /// </summary>
    public static GameData.StageData GetNextStageData(int _currentStageId)
    {
        if (mStageData == null)
        {
            return null;
        }

        GameData.StageData currentStageData = GetStageData(_currentStageId);
        if (currentStageData == null)
        {
            return null;
        }

        // 自分の次
        s_stage_text.Record stage_text_record = StaticTextLoader.FindNextStageText(_currentStageId);
        if (stage_text_record.id <= 0)
        {
            return null;
        }
        return GetStageData(stage_text_record.id);
    }

    /// <summary>
    /// Mirror of GetNextStageData, using the previous record in the static text order.
    /// </summary>
    public static GameData.StageData GetPrevStageData(int _currentStageId)
    {
        if (mStageData == null)
        {
            return null;
        }

        GameData.StageData currentStageData = GetStageData(_currentStageId);
        if (currentStageData == null)
        {
            return null;
        }

        // 自分の前
        s_stage_text.Record stage_text_record = StaticTextLoader.FindPrevStageText(_currentStageId);
        if (stage_text_record.id <= 0)
        {
            return null;
        }
        return GetStageData(stage_text_record.id);
    }

    public static IEnumerable<GameData.StageData> GetAllWorldFirstStages()
    {
        if (mStageData == null)
        {
            return null;
        }

        // Keeps one stage per world: the first by area, then chapter, then stageId within that
        // world, listed by ascending worldId.
        IEnumerable<GameData.StageData> ret = mStageData
            .OrderBy(_item => _item.worldId)
            .ThenBy(_item => _item.areaId)
            .ThenBy(_item => _item.chapterId)
            .ThenBy(_item => _item.stageId)
            .Distinct(new StageDataWorldIdComparer())
            ;
        return ret;
    }

    public static IEnumerable<GameData.StageData> GetAllWorldLastStages()
    {
        if (mStageData == null)
        {
            return null;
        }

        // Descending sort on all four keys, so each world's entry is its last stage, and worlds
        // are listed from the highest worldId down.
        IEnumerable<GameData.StageData> ret = mStageData
            .OrderByDescending(_item => _item.worldId)
            .ThenByDescending(_item => _item.areaId)
            .ThenByDescending(_item => _item.chapterId)
            .ThenByDescending(_item => _item.stageId)
            .Distinct(new StageDataWorldIdComparer())
            ;
        return ret;
    }

    public static IEnumerable<GameData.StageData> GetAllAreaFirstStages(int _worldId)
    {
        if (mStageData == null)
        {
            return null;
        }

        // Keeps one stage per area of the world. The sort uses only chapterId and stageId, so each
        // area's entry is its stage with the lowest chapterId, then stageId. Areas appear in the
        // order their first such stage is reached.
        IEnumerable<GameData.StageData> ret = mStageData
            .Where(_item => _item.worldId == _worldId)
            .OrderBy(_item => _item.chapterId)
            .ThenBy(_item => _item.stageId)
            .Distinct(new StageDataAreaIdComparer())
            ;
        return ret;
    }

    public static GameData.EnemyData GetEnemyData(int _enemyId)
    {
        if (mEnemyData == null)
        {
            return null;
        }

        GameData.EnemyData ret = mEnemyData
            .Where(_item => _item.enemyId == _enemyId)
            .FirstOrDefault()
            ;
        return ret;
    }

    /// <summary>
    /// Returns the first enemy entry in table order whose unitId matches.
    /// </summary>
    public static GameData.EnemyData GetEnemyDataByUnitId(int _unitId)
    {
        if (mEnemyData == null)
        {
            return null;
        }

        GameData.EnemyData ret = mEnemyData
            .Where(_item => _item.unitId == _unitId)
            .FirstOrDefault()
            ;
        return ret;
    }

    public static bool IsStagePlaying
    {
        get
        {
            return mUserStageProgress != null;
        }
    }

    /// <summary>
    /// Changes an enemy's state by index in the current progress. When GetDataFromList returns null
    /// for the index, nothing changes.
    /// </summary>
    public static void SetStageEnemyState(int _index, GameClass.eEnemyStateType _enemyState)
    {
        if (mUserStageProgress == null || NullCheckUtil.IsNullOrEmpty_Collection(mUserStageProgress.enemyData))
        {
            return;
        }

        UserData.StageEnemy data = NullCheckUtil.GetDataFromList(mUserStageProgress.enemyData, _index);
        if (data == null)
        {
            return;
        }

        data.enemyState = _enemyState;
    }

    /// <summary>
    /// Same for added enemies. Here addEnemyData is passed to GetDataFromList without the
    /// empty-collection check that the main list gets.
    /// </summary>
    public static void SetStageAddEnemyState(int _index, GameClass.eEnemyStateType _enemyState)
    {
        if (mUserStageProgress == null)
        {
            return;
        }

        UserData.StageEnemy data = NullCheckUtil.GetDataFromList(mUserStageProgress.addEnemyData, _index);
        if (data == null)
        {
            return;
        }

        data.enemyState = _enemyState;
    }

    /// <summary>
    /// Step counter of the running stage. Setting it without a stage does nothing, and GetStageStep
    /// then returns 0.
    /// </summary>
    public static void SetStageStep(int _step)
    {
        if (mUserStageProgress == null)
        {
            return;
        }

        mUserStageProgress.numberOfStep = _step;
    }

    public static int GetStageStep()
    {
        return mUserStageProgress == null ? 0 : mUserStageProgress.numberOfStep;
    }

    public static UserData.StageEnemy[] GetStageEnemies()
    {
        return mUserStageProgress == null ? null : mUserStageProgress.enemyData;
    }

    public static UserData.StageEnemy GetStageEnemy(int _index)
    {
        if (mUserStageProgress == null)
        {
            return null;
        }

        return NullCheckUtil.GetDataFromList(mUserStageProgress.enemyData, _index);
    }

    /// <summary>
    /// A boss counts as alive only while its enemyState is still None; any other state counts as
    /// defeated here.
    /// </summary>
    public static bool IsStageBossAlive()
    {
        if (mUserStageProgress == null)
        {
            return false;
        }

        if (mUserStageProgress.enemyData == null)
        {
            return false;
        }

        bool ret = mUserStageProgress.enemyData.Any(_item => _item.isBoss && _item.enemyState == GameClass.eEnemyStateType.None);
        return ret;
    }

    /// <summary>
    /// Scans in array order and returns the enemyId of the first boss still in state None, or 0
    /// when there is none or no stage is running.
    /// </summary>
    public static int GetBossEnemyId()
    {
        if (mUserStageProgress == null) return 0;
        if (mUserStageProgress.enemyData == null) return 0;

        for (int i = 0; i < mUserStageProgress.enemyData.Length; i++)
        {
            if (mUserStageProgress.enemyData[i].isBoss && mUserStageProgress.enemyData[i].enemyState == GameClass.eEnemyStateType.None)
            {
                return mUserStageProgress.enemyData[i].enemyId;
            }
        }
        return 0;
    }

    public static UserData.StageEnemy GetStageAddEnemy(int _index)
    {
        if (mUserStageProgress == null)
        {
            return null;
        }

        return NullCheckUtil.GetDataFromList(mUserStageProgress.addEnemyData, _index);
    }

    public static UserData.StageBox GetStageBox(int _boxId)
    {
        if (mUserStageProgress == null)
        {
            return null;
        }

        if (NullCheckUtil.IsNullOrEmpty_Collection(mUserStageProgress.fieldBox))
        {
            return null;
        }

        return mUserStageProgress.fieldBox.FirstOrDefault(_box => _box.boxId == _boxId);
    }

    /// <summary>
    /// Returns the box's index in fieldBox, or -1 when it is absent, when no stage is running or
    /// when there are no boxes. Callers cannot tell these cases apart.
    /// </summary>
    public static int GetStageBoxNum(int _boxId)
    {
        if (mUserStageProgress == null)
        {
            return -1;
        }

        if (NullCheckUtil.IsNullOrEmpty_Collection(mUserStageProgress.fieldBox))
        {
            return -1;
        }

        return Array.FindIndex(mUserStageProgress.fieldBox, _box => _box.boxId == _boxId);
    }

    // playerHp をセットする
    public static void SetStagePlayerHp(float _normalizedHp)
    {
        if (mUserStageProgress == null)
        {
            return;
        }
        // Stores HP as an integer in ten-thousandths, truncating toward zero. Example: 0.5 becomes
        // 5000, and 0.12345 becomes 1234.
        m_UserStageProgress.playerHp = (int)(_normalizedHp * 10000f);
    }
    // 正規化されていない playerHp を取得する
    public static int GetStageNormalizedPlayerHp_Server()
    {
        if (mUserStageProgress == null)
        {
            return 0;
        }
        // Returns the stored ten-thousandths unchanged, for example 5000 for a stored half.
        return (int)m_UserStageProgress.playerHp;
    }
    // playerHp を正規化して渡す
    public static float GetStageNormalizedPlayerHp()
    {
        if (mUserStageProgress == null)
        {
            return 0;
        }
        // Float division undoes the scaling, so a stored 1234 returns 0.1234. Precision lost by
        // the truncation in the setter is not recovered.
        return m_UserStageProgress.playerHp / 10000f;
    }

    // enemyHp をセットする
    public static void SetStageEnemyHp(float _normalizedHp)
    {
        if (mUserStageProgress == null)
        {
            return;
        }
        // Same ten-thousandths scaling as the player HP: 0.75 becomes 7500.
        m_UserStageProgress.enemyHp = (int)(_normalizedHp * 10000f);
    }
    // enemyHp を正規化して渡す
    public	static float GetStageNormalizedEnemyHp()
    {
        if (mUserStageProgress == null)
        {
            return 0;
        }
        // Divides by 10000, so a stored 7500 returns 0.75.
        return m_UserStageProgress.enemyHp / 10000f;
    }
    // 正規化されていない enemyHp を取得する
    public static float GetStageNormalizedEnemyHp_Server()
    {
        if (mUserStageProgress == null)
        {
            return 0;
        }
        // Returns the stored integer as a float without dividing, so a stored 7500 returns 7500.
        return m_UserStageProgress.enemyHp;
    }

    // shieldHp をセットする
    public static void SetStageShieldHp(float _normalizedHp)
    {
        if (mUserStageProgress == null)
        {
            return;
        }
        // Same ten-thousandths scaling for the shield.
        m_UserStageProgress.shieldHp = (int)(_normalizedHp * 10000f);
    }
    // shieldHp を正規化して渡す
    public static float GetStageNormalizedShieldHp()
    {
        if (mUserStageProgress == null)
        {
            return 0;
        }
        // Divides by 10000, matching SetStageShieldHp.
        return m_UserStageProgress.shieldHp / 10000f;
    }
    // 正規化されていない shieldHp を取得する
    public static float GetStageNormalizedShieldHp_Server()
    {
        if (mUserStageProgress == null)
        {
            return 0;
        }
        // Returns the raw stored integer as a float, without dividing.
        return m_UserStageProgress.shieldHp;
    }

    /// <summary>
    /// Pairs deck units with skill point arrays by position. Example: deck [11,12,13] with points
    /// [[1],[2]] gives three entries. The entry for unit 13 keeps whatever points a new
    /// UnitSkillPoints holds. Extra point arrays beyond the deck length are ignored, and a null
    /// list counts as empty.
    /// </summary>
    public static void SetStageUnitSkillPoints(IEnumerable<int> _deckUnitIds, IEnumerable<int[]> _unitSkillPoints)
    {
        if (mUserStageProgress == null)
        {
            return;
        }

        int[] deckUnitIds = null;
        if (_deckUnitIds == null)
        {
            deckUnitIds = new int[0];
        }
        else
        {
            deckUnitIds = _deckUnitIds.ToArray();
        }

        int[][] unitSkillPoints = null;
        if (_unitSkillPoints == null)
        {
            unitSkillPoints = new int[0][];
        }
        else
        {
            unitSkillPoints = _unitSkillPoints.ToArray();
        }
        int deckCount = deckUnitIds.Length;
        int unitSkillPointCount = unitSkillPoints.Length;
        // Replaces the whole array, so entries from an earlier call are dropped. The array length
        // follows the deck list, not the skill list.
        mUserStageProgress.skillPoints = new UserData.UnitSkillPoints[deckCount];
        for (int i = 0; i < deckCount; ++i)
        {
            mUserStageProgress.skillPoints[i] = new UserData.UnitSkillPoints();
            mUserStageProgress.skillPoints[i].unit_id = deckUnitIds[i];

            if (i < unitSkillPointCount)
            {
                mUserStageProgress.skillPoints[i].points = unitSkillPoints[i];
            }
        }
    }

    public static UserData.UnitSkillPoints[] GetStageUnitSkillPoints()
    {
        if (mUserStageProgress == null)
        {
            return null;
        }
        return mUserStageProgress.skillPoints;
    }

    /// <summary>
    /// ステージのクリア判定がされたかどうか。
    /// </summary>
    public static bool IsClearedStage(int _stageId)
    {
        if (mUserStage == null)
        {
            return false;
        }

        // Only the Cleared state counts, and a stage with no record counts as not cleared.
        UserData.UserStage userStage = mUserStage.FirstOrDefault(_item => _item.stageId == _stageId);
        return userStage != null && userStage.state == GameClass.eStageClearState.Cleared;
    }

    /// <summary>
    /// ステージのクリア状態の取得
    /// </summary>
    public static GameClass.eStageClearState GetUserStageState(int _stageId)
    {
        // Two empty cases differ. Before any stage list is loaded the answer is New, but once a
        // list exists, a stage absent from it is Unknown.
        if (mUserStage == null)
        {
            return GameClass.eStageClearState.New;
        }

        UserData.UserStage userStage = mUserStage.FirstOrDefault(_item => _item.stageId == _stageId);
        return userStage != null ? userStage.state : GameClass.eStageClearState.Unknown;
    }

    /// <summary>
    /// ステージのお話のクリア判定がされたかどうか。
    /// </summary>
    public static bool IsClearedChapter(int _worldId, int _areaId, int _chapterId)
    {
        if (mUserStage == null)
        {
            return false;
        }

        // Requires every stage of the chapter to be cleared. A chapter with no stages counts as
        // cleared here, while IsShowedChapter treats the same empty chapter as not shown.
        var chapterStageDatas = GetChapterStages(_worldId, _areaId, _chapterId);
        if (NullCheckUtil.IsNullOrEmpty_Collection(chapterStageDatas))
        {
            return true;
        }

        foreach (var stageData in chapterStageDatas)
        {
            if (IsClearedStage(stageData.stageId) == false)
            {
                return false;
            }
        }

        return true;
    }

    public static bool IsShowedStage(int _stageId)
    {
        if (mUserStage == null)
        {
            return false;
        }

        // A stage counts as shown once it has a record in any state other than Unknown, whether
        // cleared or not.
        UserData.UserStage userStage = mUserStage.FirstOrDefault(_item => _item.stageId == _stageId);
        return userStage != null && userStage.state != GameClass.eStageClearState.Unknown;
    }

    public static bool IsShowedChapter(int _worldId, int _areaId, int _chapterId)
    {
        if (mUserStage == null)
        {
            return false;
        }

        var chapterStageDatas = GetChapterStages(_worldId, _areaId, _chapterId);
        if (NullCheckUtil.IsNullOrEmpty_Collection(chapterStageDatas))
        {
            return false;
        }

        // Shown as soon as any stage of the chapter is shown; the check stops at the first one.
        return chapterStageDatas.Any(_stage => IsShowedStage(_stage.stageId));
    }

    public static bool IsShowedArea(int _worldId, int _areaId)
    {
        if (mUserStage == null)
        {
            return false;
        }

        var areaStageDatas = GetAreaStages(_worldId, _areaId);
        if (NullCheckUtil.IsNullOrEmpty_Collection(areaStageDatas))
        {
            return false;
        }

        // For each stage of the area, the whole chapter of that stage is checked again, and the
        // check stops at the first chapter that is shown.
        return areaStageDatas.Any(_stage => IsShowedChapter(_worldId, _areaId, _stage.chapterId));
    }

    public static UserData.UserJobUnit GetUserJobUnit(int _jobUnitId)
    {
        if (mUserJobUnit == null)
        {
            return null;
        }

        UserData.UserJobUnit ret = mUserJobUnit
            .Where(_item => _item.jobUnitId == _jobUnitId)
            .FirstOrDefault();
        return ret;
    }

    public static bool IsHavingItem(int _itemId)
    {
        if (mUserItem == null)
        {
            return false;
        }

        UserData.UserItem userItemData = GetUserItemData(_itemId);
        // An item counts as owned only when its record has an amount above zero, so a record at 0
        // counts as not owned.
        return userItemData != null && userItemData.amount > 0;
    }

    public static bool IsHavingJob(int _jobUnitId)
    {
        if (mUserJobUnit == null)
        {
            return false;
        }

        // Job ownership is presence in the list; there is no amount check.
        bool ret = mUserJobUnit
            .Any(_job => _job.jobUnitId == _jobUnitId);
        return ret;
    }

    public static bool IsHavingUnit(int _unitId)
    {
        if (mUserUnit == null)
        {
            return false;
        }

        // Unit ownership is likewise presence in the list.
        bool ret = mUserUnit
            .Any(_job => _job.unitId == _unitId);
        return ret;
    }

    public static int GetDeckJobId()
    {
        return mDeckData == null ? 0 : mDeckData.jobId;
    }
    public static int[] GetDeckUnitIds()
    {
        return mDeckData == null ? null : mDeckData.unitIds;
    }

    public static int GetDeckFirstEmptyUnitSlotIndex()
    {
        if (mDeckData == null) { return -1; }
        if (mDeckData.unitIds == null) { return -1; }

        // First slot whose id is ≤ 0, or -1 when every slot is filled. Example: [3,0,5,0] gives 1.
        return Array.FindIndex(mDeckData.unitIds, _item => _item <= 0);
    }

    public static bool SetDeckJobId(int _jobId)
    {
        if (mDeckData == null) { UnityEngine.Debug.LogError("デッキデータがNULLです。"); return false; }
        if (mUserJobUnit == null) { UnityEngine.Debug.LogError("未所持のジョブです。"); return false; }

        // Only an owned job can be set. On success the header's party job icon is updated at once
        // through the GameManager singleton.
        UserData.UserJobUnit userJobUnit = mUserJobUnit.FirstOrDefault(_item => _item.jobUnitId == _jobId);
        if (userJobUnit == null) { UnityEngine.Debug.LogError("未所持のジョブです。"); return false; }

        mDeckData.jobId = _jobId;
        Singleton<GameManager>.Instance.GetHeader().SetPartyJobIcon(_jobId);

        return true;
    }
    /// <summary>
    /// Puts a unit in one slot. A positive id must be owned, and every slot already holding that id
    /// is cleared first, so the unit ends up in this slot only. Example: [7,2,0,0] with (2,7) gives
    /// [0,2,7,0]. An id ≤ 0 skips both steps and writes that value, which empties the slot.
    /// </summary>
    public static bool SetDeckUnitId(int _index, int _unitId)
    {
        if (_index < 0) { UnityEngine.Debug.LogError("指定indexが0未満です。"); return false; }
        if (mDeckData == null) { UnityEngine.Debug.LogError("デッキデータがNULLです。"); return false; }
        if (NullCheckUtil.IsNullOrEmpty_Collection(mDeckData.unitIds)) { UnityEngine.Debug.LogError("デッキデータユニットID配列がNULLか空です。"); return false; }
        if (mDeckData.unitIds.Length <= _index) { UnityEngine.Debug.LogError("デッキデータユニットID配列の長さ以上のインデックスが渡されました。"); return false; }

        if (0 < _unitId)
        {
            if (mUserUnit == null) { UnityEngine.Debug.LogError("未所持のユニットです。"); return false; }

            UserData.UserUnit userUnit = mUserUnit.FirstOrDefault(_item => _item.unitId == _unitId);
            if (userUnit == null) { UnityEngine.Debug.LogError("未所持のユニットです。"); return false; }

            IEnumerable<int> containsUnitIdIndexes =
                mDeckData.unitIds
                .Select((_item, _i) => new { Value = _item, Index = _i })
                .Where(_item => _item.Value == _unitId)
                .Select(_item => _item.Index)
                ;
            // If _index itself already holds the unit, it is cleared here and written back below,
            // leaving the deck unchanged.
            foreach (int index in containsUnitIdIndexes)
            {
                mDeckData.unitIds[index] = 0;
            }
        }

        mDeckData.unitIds[_index] = _unitId;
        return true;
    }

    public static int GetDeckUnitSlotCount()
    {
        if (mDeckData == null) { return 0; }
        if (mDeckData.unitIds == null) { return 0; }

        return mDeckData.unitIds.Length;
    }

    public static int GetDeckEmptyUnitSlotCount()
    {
        if (mDeckData == null) { return 0; }
        if (mDeckData.unitIds == null) { return 0; }

        // Counts slots whose id is ≤ 0, matching the empty test in GetDeckFirstEmptyUnitSlotIndex.
        return mDeckData.unitIds.Count(_item => _item <= 0);
    }

    public static bool IsDeckContainsUnitId(int _unitId)
    {
        // Ids ≤ 0 return false even though empty slots hold 0, so an empty slot never counts as
        // containing a unit.
        if (_unitId <= 0) { return false; }
        if (mDeckData == null) { return false; }
        if (mDeckData.unitIds == null) { return false; }

        return mDeckData.unitIds.Contains(_unitId);
    }

    public static GameData.JobUnitData GetJobUnitData(int _jobId)
    {
        if (mJobUnitData == null)
        {
            return null;
        }

        GameData.JobUnitData ret = mJobUnitData
            .Where(_item => _item.jobUnitId == _jobId)
            .FirstOrDefault();
        return ret;
    }

    public static GameData.UnitData GetUnitData(int _unitId)
    {
        if (mUnitData == null)
        {
            return null;
        }

        GameData.UnitData ret = mUnitData
            .Where(_item => _item.unitId == _unitId)
            .FirstOrDefault();
        return ret;
    }

    public static UserData.UserUnit GetUserUnit(int _unitId)
    {
        if (mUserUnit == null)
        {
            return null;
        }

        UserData.UserUnit ret = mUserUnit
            .Where(_item => _item.unitId == _unitId)
            .FirstOrDefault();
        return ret;
    }

    /// <summary>
    /// Creates a one-record array when none exists. Otherwise it appends only ids not yet present,
    /// so this method never adds a second record for the same unitId.
    /// </summary>
    public static void AddEncounterUnit(int _unitId)
    {
        if (mEncounterUnit == null)
        {
            mEncounterUnit = new[]
            {
                new SystemData.EncounterUnit()
                {
                    unitId = _unitId,
                },
            };
            return;
        }

        if (mEncounterUnit.Any(_item => _item.unitId == _unitId))
        {
            return;
        }

        List<SystemData.EncounterUnit> list = new List<SystemData.EncounterUnit>();
        list.AddRange(mEncounterUnit);
        list.Add(new SystemData.EncounterUnit()
        {
            unitId = _unitId,
        });
        mEncounterUnit = list.ToArray();
    }

    public static SystemData.EncounterUnit GetEncounterUnit(int _unitId)
    {
        if (mEncounterUnit == null)
        {
            return null;
        }

        SystemData.EncounterUnit ret = mEncounterUnit
            .Where(_item => _item.unitId == _unitId)
            .FirstOrDefault();
        return ret;
    }

    public static GameData.ItemData GetItemData(int _itemId)
    {
        // Reads only itemDataDictionary, so the result reflects the last table assigned through
        // mItemData; unknown ids give null.
        if (!itemDataDictionary.ContainsKey(_itemId))
        {
            return null;
        }

        return itemDataDictionary[_itemId];
    }

    public static UserData.UserItem GetUserItemData(int _itemId)
    {
        if (!userItemDataDictionary.ContainsKey(_itemId))
        {
            return null;
        }

        return userItemDataDictionary[_itemId];
    }

    public static IEnumerable<GameData.ItemData> GetCategoryItemDatas(GameClass.eItemCategory _itemCategory)
    {
        if (mItemData == null)
        {
            // Returns an empty array rather than null when no table is loaded, so callers can
            // enumerate without a check.
            return new GameData.ItemData[0];
        }

        IEnumerable<GameData.ItemData> ret = mItemData
            .Where(_item => _item.category == _itemCategory)
            ;

        return ret;
    }

    public static bool IsEncounteredUnit(int _unitId)
    {
        if (mEncounterUnit == null)
        {
            return false;
        }

        bool ret = mEncounterUnit
            .Any(_item => _item.unitId == _unitId)
            ;

        return ret;
    }

    public static int GetSumEffValue_HavingItem(GameClass.eItemUseCategory _useCategory)
    {
        if (mItemData == null || NullCheckUtil.IsNullOrEmpty_Collection(mUserItem))
        {
            return 0;
        }

        // Sums effectValue over the items of that use category that the player owns. Example: two
        // matching items with effects 5 and 10, where only the second has an amount above zero,
        // give 10.
        int ret = mItemData
            .Where(_item => _item.useCategory == _useCategory)
            .Where(_item => IsHavingItem(_item.itemId))
            .Sum(_item => _item.effectValue)
            ;
        return ret;
    }
    public static IEnumerable<GameData.ItemData> GetCanUseBattleItems()
    {
        if (mItemData == null)
        {
            return new GameData.ItemData[0];
        }

        // Filters by category alone through CanUseBattleItem; the player's ownership is not
        // checked here.
        IEnumerable<GameData.ItemData> ret = mItemData
            .Where(CanUseBattleItem)
            ;
        return ret;
    }

    public static IEnumerable<GameData.ItemData> GetCanUseFieldItems()
    {
        if (mItemData == null)
        {
            return new GameData.ItemData[0];
        }

        // Same for the field, through CanUseFieldItem; ownership is again not checked.
        IEnumerable<GameData.ItemData> ret = mItemData
            .Where(CanUseFieldItem)
            ;
        return ret;
    }

    public static bool CanUseBattleItem(int _itemId)
    {
        GameData.ItemData itemData = GetItemData(_itemId);
        return CanUseBattleItem(itemData);
    }

    public static bool CanUseBattleItem(GameData.ItemData _itemData)
    {
        if (_itemData == null)
        {
            return false;
        }

        // The two heal categories are shared with CanUseFieldItem. The six Battle change
        // categories are accepted here but not by CanUseFieldItem.
        bool isCanUse =
               _itemData.useCategory == GameClass.eItemUseCategory.BattleAndFieldHeal ||
               _itemData.useCategory == GameClass.eItemUseCategory.BattleAndFieldShieldHeal ||
               _itemData.useCategory == GameClass.eItemUseCategory.BattleAtkChange ||
               _itemData.useCategory == GameClass.eItemUseCategory.BattleDefChange ||
               _itemData.useCategory == GameClass.eItemUseCategory.BattleSpeedChange ||
               _itemData.useCategory == GameClass.eItemUseCategory.BattleEnemyAtkChange ||
               _itemData.useCategory == GameClass.eItemUseCategory.BattleEnemyDefChange ||
               _itemData.useCategory == GameClass.eItemUseCategory.BattleEnemySpeedChange;

        return isCanUse;
    }

    public static bool CanUseFieldItem(int _itemId)
    {
        GameData.ItemData itemData = GetItemData(_itemId);
        return CanUseFieldItem(itemData);
    }

    public static bool CanUseFieldItem(GameData.ItemData _itemData)
    {
        if (_itemData == null)
        {
            return false;
        }

        // Shares the two heal categories with CanUseBattleItem and adds Field, AddEnemy and
        // EncounterUp.
        bool isCanUse =
               _itemData.useCategory == GameClass.eItemUseCategory.BattleAndFieldHeal ||
               _itemData.useCategory == GameClass.eItemUseCategory.BattleAndFieldShieldHeal ||
               _itemData.useCategory == GameClass.eItemUseCategory.Field ||
               _itemData.useCategory == GameClass.eItemUseCategory.AddEnemy ||
               _itemData.useCategory == GameClass.eItemUseCategory.EncounterUp;

        return isCanUse;
    }
    public static IEnumerable<GameData.ItemData> GetRouletteSecretItems()
    {
        if (mItemData == null) { return new GameData.ItemData[0]; }

        // The three roulette getters filter by one use category each and return an empty array
        // when no table is loaded.
        IEnumerable<GameData.ItemData> ret = mItemData.Where(_item => _item.useCategory == GameClass.eItemUseCategory.RouletteSecret);
        return ret;
    }
    public static IEnumerable<GameData.ItemData> GetRouletteStrangeItems()
    {
        if (mItemData == null) { return new GameData.ItemData[0]; }

        IEnumerable<GameData.ItemData> ret = mItemData.Where(_item => _item.useCategory == GameClass.eItemUseCategory.RouletteStrange);
        return ret;
    }
    public static IEnumerable<GameData.ItemData> GetRouletteEducationFreeItems()
    {
        if (mItemData == null) { return new GameData.ItemData[0]; }

        IEnumerable<GameData.ItemData> ret = mItemData.Where(_item => _item.useCategory == GameClass.eItemUseCategory.RouletteEducationFree);
        return ret;
    }
    public static IEnumerable<IGrouping<GameClass.eItemUseCategory, GameData.ItemData>> GetRouletteUseItems()
    {
        // An empty grouping keeps the return type when no table is loaded.
        if (mItemData == null) { return new List<GameData.ItemData>().GroupBy(_item => _item.useCategory); }

        // Sorting before grouping leaves each group's items in ascending effectValue. Groups
        // appear in the order their category is first met in that sort, so the category holding
        // the lowest effectValue comes first.
        var ret = mItemData
            .Where(_item => _item.useCategory == GameClass.eItemUseCategory.RouletteSecret || _item.useCategory == GameClass.eItemUseCategory.RouletteStrange || _item.useCategory == GameClass.eItemUseCategory.RouletteEducationFree)
            .OrderBy(_item => _item.effectValue)
            .GroupBy(_item => _item.useCategory);

        return ret;
    }

    /// <summary>
    /// ショップはG購入制限を満たしているか
    /// </summary>
    public static bool IsShopPurchaseLimit(int _shop_id, int _purchase_limit)
    {
        // True means another purchase is allowed. A missing shop list or a limit ≤ 0 ignores the
        // limit.
        if (mUserShop == null || _purchase_limit <= 0)
        {
            return true; // 何かあったら購入制限を無視する
        }

        UserData.UserShop userShopData = mUserShop.FirstOrDefault(x => x.shopId == _shop_id);

        // With no purchase record the shop counts as unbought. Example: limit 3 with purchaseCount
        // 2 gives true, and with 3 gives false.
        if (userShopData == null || userShopData.purchaseCount < _purchase_limit)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// ボーナス時間
    /// </summary>
    public static int GetTimeBonusSec(GameClass.eTimeType _type)
    {
        if (mTimeBonus == null)
        {
            return 0;
        }

        SystemData.TimeBonusData timeBonus = mTimeBonus.FirstOrDefault(x => x.type == _type);

        if (timeBonus == null)
        {
            return 0;
        }

        // Returns the stored updateTime unchanged, or 0 without data. GetTimeBonusIsEnable
        // compares the same field with the server time.
        return timeBonus.updateTime;
    }

    /// <summary>
    /// ボーナスを取得できるかどうか
    /// </summary>
    public static bool GetTimeBonusIsEnable(GameClass.eTimeType _type)
    {
        if (mTimeBonus == null)
        {
            // Missing data has an asymmetric default: the login bonus is unavailable, while every
            // other bonus type counts as available.
            return _type == GameClass.eTimeType.LoginBonus ? false : true;
        }

        SystemData.TimeBonusData timeBonus = mTimeBonus.FirstOrDefault(x => x.type == _type);

        if (timeBonus == null)
        {
            return _type == GameClass.eTimeType.LoginBonus ? false : true;
        }

        // Available once updateTime is strictly earlier than the server time; equal times still
        // count as unavailable.
        return timeBonus.updateTime < TimeManager.serverTime;
    }

    public static bool IsLoginBonusGoldEgg()
    {
        if (mTimeBonus == null)
        {
            return false;
        }

        SystemData.TimeBonusData timeBonus = mTimeBonus.FirstOrDefault(x => x.type == GameClass.eTimeType.LoginBonus);

        if (timeBonus == null)
        {
            return false;
        }

        // True only when the login bonus record's content is the GoldEgg asset.
        return timeBonus.contentType == GameClass.eAssetType.GoldEgg;
    }

    public static SystemData.Notice[] GetNoticeList()
    {
        if (mNoticeData == null)
        {
            // Returns an empty array rather than null before notices load.
            return new SystemData.Notice[0];
        }

        return mNoticeData;
    }

    public static int GetReviveGoldEggCount(GameClass.eRevivalPlan _plan)
    {
        if (mConstantParam == null)
        {
            return 0;
        }

        // Each plan maps to its own constant; an unlisted plan gives 0.
        switch (_plan)
        {
            case GameClass.eRevivalPlan.A:
                return mConstantParam.revivalNeedGoldEgg_A;
            case GameClass.eRevivalPlan.B:
                return mConstantParam.revivalNeedGoldEgg_B;
            case GameClass.eRevivalPlan.C:
                return mConstantParam.revivalNeedGoldEgg_C;
        }

        return 0;
    }

    /// <summary>
    /// ガチャお知らせ表示するか(引けるガチャがあるか)
    /// </summary>
    public static bool IsGachaNoticeActive()
    {
        // Checks sources in order and stops at the first success: owning a gacha ticket, a gold
        // gacha offering an ad draw, a gold gacha affordable with gold_egg_sum, and finally a GP
        // draw still allowed today.
        if (mUser == null)
        {
            return false;
        }

        bool hasTicket = false;
        // Takes the first item with the GachaTicket category and checks ownership of that item
        // only.
        GameData.ItemData itemData = mItemData.FirstOrDefault(_itemData => _itemData.useCategory == GameClass.eItemUseCategory.GachaTicket);

        if (itemData != null && 0 < itemData.itemId)
        {
            hasTicket = IsHavingItem(itemData.itemId);
        }

        if (hasTicket)
        {
            return true;
        }

        if (mGachaData == null)
        {
            return false;
        }

        var goldGachas = GetGoldGachas().ToArray();

        bool isCanDrawGachaByAd = IsCanDrawGachaByAd(goldGachas);
        if (isCanDrawGachaByAd)
        {
            return true;
        }

        bool result = goldGachas.Any(_gacha => _gacha.singlePrice <= mUser.gold_egg_sum);
        if (result)
        {
            return true;
        }

        // A GP gacha qualifies only with a positive daily maximum not yet reached, and when gp
        // covers singlePrice times the next draw number. Example: price 100, two draws today and
        // 300 GP give 100 × 3 = 300, which qualifies.
        bool isCanDrawGachaByGp = mGachaData
            .Where(_gacha => _gacha.gachaType == GameClass.eGatchaType.GP_ONLY && _gacha.oneDayGpDrawMax > 0 && _gacha.toDayGpDrawCount < _gacha.oneDayGpDrawMax)
            .Any(_gacha => _gacha.singlePrice * (_gacha.toDayGpDrawCount + 1) <= mUser.gp);

        return isCanDrawGachaByGp;
    }

    /// <summary>
    /// ゴールドガチャ一覧
    /// </summary>
    public static IEnumerable<SystemData.GachaData> GetGoldGachas()
    {
        if (mGachaData == null)
        {
            return new SystemData.GachaData[0];
        }

        // Entries with singlePrice 0 are excluded, so they count for neither the price check nor
        // the ad check in IsGachaNoticeActive.
        var goldGachas = mGachaData
            .Where(_gacha => _gacha.gachaType == GameClass.eGatchaType.GOLD_EGG_ONLY && _gacha.singlePrice > 0);

        return goldGachas;
    }

    /// <summary>
    /// 広告を見てガチャが引けるか
    /// </summary>
    public static bool IsCanDrawGachaByAd(IEnumerable<SystemData.GachaData> _goldGachaDatas)
    {
        if (_goldGachaDatas == null)
        {
            return false;
        }
        // A gacha offers an ad draw once its nextMovieTime is at or before the server time. An
        // empty list gives false.
        bool isCanDrawGachaByAd = _goldGachaDatas.Any(_gacha => _gacha.nextMovieTime <= TimeManager.serverTime);
        return isCanDrawGachaByAd;
    }

    /// <summary>
    /// Treats stages as equal by worldId alone, so Distinct keeps one stage per world. The hash
    /// uses the same field, keeping equal stages in one bucket.
    /// </summary>
    private class StageDataWorldIdComparer : IEqualityComparer<GameData.StageData>
    {
        public bool Equals(GameData.StageData _stageDataX, GameData.StageData _stageDataY)
        {
            if (_stageDataX == null && _stageDataY == null) { return true; }
            if (_stageDataX == null || _stageDataY == null) { return false; }
            return _stageDataX.worldId == _stageDataY.worldId;
        }

        public int GetHashCode(GameData.StageData _stageData)
        {
            return _stageData.worldId.GetHashCode()
                 ;
        }
    }

    /// <summary>
    /// Equal by worldId and areaId. The XOR hash lets different pairs collide, for example (1,2)
    /// and (2,1) both give 3, but Equals still keeps them apart.
    /// </summary>
    private class StageDataAreaIdComparer : IEqualityComparer<GameData.StageData>
    {
        public bool Equals(GameData.StageData _stageDataX, GameData.StageData _stageDataY)
        {
            if (_stageDataX == null && _stageDataY == null) { return true; }
            if (_stageDataX == null || _stageDataY == null) { return false; }
            if (_stageDataX.worldId != _stageDataY.worldId) { return false; }
            return _stageDataX.areaId == _stageDataY.areaId;
        }

        public int GetHashCode(GameData.StageData _stageData)
        {
            return _stageData.worldId.GetHashCode()
                 ^ _stageData.areaId.GetHashCode()
                 ;
        }
    }

    /// <summary>
    /// Equal by world, area and chapter, so Distinct keeps one stage per chapter. The XOR hash over
    /// all three fields matches that equality.
    /// </summary>
    private class StageDataChapterIdComparer : IEqualityComparer<GameData.StageData>
    {
        public bool Equals(GameData.StageData _stageDataX, GameData.StageData _stageDataY)
        {
            if (_stageDataX == null && _stageDataY == null) { return true; }
            if (_stageDataX == null || _stageDataY == null) { return false; }
            if (_stageDataX.worldId != _stageDataY.worldId) { return false; }
            if (_stageDataX.areaId != _stageDataY.areaId) { return false; }
            return _stageDataX.chapterId == _stageDataY.chapterId;
        }

        public int GetHashCode(GameData.StageData _stageData)
        {
            return _stageData.worldId.GetHashCode()
                 ^ _stageData.areaId.GetHashCode()
                 ^ _stageData.chapterId.GetHashCode()
                 ;
        }
    }
}
