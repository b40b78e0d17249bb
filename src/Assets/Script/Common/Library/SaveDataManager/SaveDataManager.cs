/*
 * Keeps one static SaveData in memory and mirrors parts of it to local files through a single
 * SaveDataHander. Init must run first: it loads the GUID, game data, setting data and notice data,
 * and puts empty objects in place of missing game and setting data. It also publishes the notices
 * that have not ended to DB.mNoticeData. Getters read the in-memory copy, and several return fixed
 * defaults when settings are absent. Setters change memory only; data reaches disk only through
 * Set_Guid, Set_GameDataWrite, WriteSettingData or WriteLocalNoticeData, which serialize a section
 * and pass the text to the handler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

public static class SaveDataManager
{
    /// <summary>
    /// Shared by every member and never reassigned here, so only its per-section fields can be
    /// null.
    /// </summary>
    private static SaveData mSaveData = new SaveData();
    private static SaveDataHander mSaveDataHander = new SaveDataHander();

    /// <summary>
    /// Game and setting data are read with JsonUtility, matching how Set_GameDataWrite and
    /// WriteSettingData serialize them.
    /// </summary>
    public static void Init()
    {
        // GUID

        mSaveData.UserGuid = mSaveDataHander.Read<string>(SaveDataHander.eDataType.GUID);

        // ゲームデータ

        mSaveData.mSaveGameData = mSaveDataHander.Read<SaveData.SaveGameData>(SaveDataHander.eDataType.GAME_DATA, true);
        // If the read yields null, a default object takes its place, because Set_GameData and the
        // setting setters dereference these sections without checking.
        if(mSaveData.mSaveGameData == null)
        {
            mSaveData.mSaveGameData = new SaveData.SaveGameData();
        }

        // 設定データ

        mSaveData.mSaveSettingData = mSaveDataHander.Read<SaveData.SaveSettingData>(SaveDataHander.eDataType.SETTING_DATA, true);
        if (mSaveData.mSaveSettingData == null)
        {
            mSaveData.mSaveSettingData = new SaveData.SaveSettingData();
        }

		// お知らせデータ

		mSaveData.mSaveNoticeData = mSaveDataHander.Read<SaveData.SaveNoticeData>(SaveDataHander.eDataType.NOTICE_DATA, true);
		// Notice data gets no default, so when it is absent DB.mNoticeData keeps whatever value it
		// had.
		if (mSaveData.mSaveNoticeData != null && mSaveData.mSaveNoticeData.noticeDatas != null)
		{
			List<SystemData.Notice> notices = new List<SystemData.Notice>();
			for (int i = 0; i < mSaveData.mSaveNoticeData.noticeDatas.Length; i++)
			{
				// A notice is dropped only when it ended strictly before the server time: with
				// serverTime 150, an endTime of 149 is dropped and an endTime of 150 is kept.
				if (mSaveData.mSaveNoticeData.noticeDatas[i].endTime < TimeManager.serverTime) { continue; }
				notices.Add(mSaveData.mSaveNoticeData.noticeDatas[i]);
			}
			// お知らせポップアップ用
			DB.mNoticeData = notices.ToArray();

		}

    }

    public static string Get_Guid()
    {
        return mSaveData.UserGuid;
    }

    public static SaveData.SaveGameData Get_SaveGameData()
    {
        return mSaveData.mSaveGameData;
    }

    public static SaveData.SaveSettingData Get_SaveSetting()
    {
        return mSaveData.mSaveSettingData;
    }

    /// <summary>
    /// Returns null rather than a new deck when setting data is absent.
    /// </summary>
    public static UserData.DeckData Get_SaveDeck()
    {
        if (mSaveData == null || mSaveData.mSaveSettingData == null)
        {
            return null;
        }
        return mSaveData.mSaveSettingData.DeckData;
    }

    /// <summary>
    /// The fallback is the current server time, so a caller measuring elapsed time from it gets
    /// zero.
    /// </summary>
    public static double Get_LastInterstitialTime()
    {
        if (mSaveData == null || mSaveData.mSaveSettingData == null)
        {
            return TimeManager.serverTime;
        }

        return mSaveData.mSaveSettingData.lastInterstitialTime;
    }

    public static GameClass.eUnitSortType Get_UnitSortType()
    {
        if (mSaveData == null || mSaveData.mSaveSettingData == null)
        {
            return GameClass.eUnitSortType.Num;
        }

        return mSaveData.mSaveSettingData.UnitSortType;
    }

    public static GameClass.eJobType Get_JobSortType()
    {
        if (mSaveData == null || mSaveData.mSaveSettingData == null)
        {
            return GameClass.eJobType.None;
        }

        return mSaveData.mSaveSettingData.JobSortType;
    }

    /// <summary>
    /// Returns -1 when setting data is absent, which differs from any version stored by
    /// SetAbVersion only if callers never store -1.
    /// </summary>
    public static int Get_AbVersion()
    {
        if (mSaveData == null || mSaveData.mSaveSettingData == null)
        {
            return -1;
        }

        return mSaveData.mSaveSettingData.abVersion;
    }

    public static bool Get_IsHighPower()
    {
        if (mSaveData == null || mSaveData.mSaveSettingData == null)
        {
            return false;
        }

        return mSaveData.mSaveSettingData.isHighPower;
    }

	/// <summary>
	/// Applies the same end-time rule as Init, using the server time at the moment of the call, and
	/// builds a new array on each call; it returns null only when no notice data was loaded or
	/// written.
	/// </summary>
	public static SystemData.Notice[] Get_NoticeData()
	{
        if (mSaveData.mSaveNoticeData == null || mSaveData.mSaveNoticeData.noticeDatas == null)
        {
            return null;
        }

        List<SystemData.Notice> notices = new List<SystemData.Notice>();
        for (int i = 0; i < mSaveData.mSaveNoticeData.noticeDatas.Length; i++)
        {
            if (mSaveData.mSaveNoticeData.noticeDatas[i].endTime < TimeManager.serverTime) { continue; }
            notices.Add(mSaveData.mSaveNoticeData.noticeDatas[i]);
        }

        return notices.ToArray();

	}

    /// <summary>
    /// Builds a JSON object whose keys 2 through 7 carry, in order, the versions of ad setting, job
    /// unit, unit, item, stage and enemy data.
    /// </summary>
    public static string Get_SaveGameDataVersions()
    {
        if (mSaveData.mSaveGameData == null)
        {
            return string.Empty;
        }

        Hashtable dataVersions = new Hashtable();
        dataVersions.Add(2, mSaveData.mSaveGameData.adSettingVersion);
        dataVersions.Add(3, mSaveData.mSaveGameData.jobUnitDataVersion);
        dataVersions.Add(4, mSaveData.mSaveGameData.unitDataVersion);
        dataVersions.Add(5, mSaveData.mSaveGameData.itemDataVersion);
        dataVersions.Add(6, mSaveData.mSaveGameData.stageDataVersion);
        dataVersions.Add(7, mSaveData.mSaveGameData.enamyDataVersion);

        return Json.Serialize(dataVersions);
    }

    /// <summary>
    /// Returns an empty string, not null, when there is no deck to serialize.
    /// </summary>
    public static string Get_DeckDataJson()
    {
        if (mSaveData.mSaveSettingData == null || mSaveData.mSaveSettingData.DeckData == null)
        {
            return string.Empty;
        }

        return UnityEngine.JsonUtility.ToJson(mSaveData.mSaveSettingData.DeckData);
    }

	/// <summary>
	/// Reads DB.mNoticeData rather than the saved notices and keys each kept entry by its index in
	/// that array.
	/// </summary>
	public static string Get_ExclusionNoticeData()
	{
		if (DB.mNoticeData == null || DB.mNoticeData.Length <= 0)
		{
			return string.Empty;
		}

		Hashtable noticeDatas = new Hashtable();

        for (int i = 0; i < DB.mNoticeData.Length; i++)
        {
            if (DB.mNoticeData[i].endTime < TimeManager.serverTime) { continue; }

            Hashtable noticeData = new Hashtable();
            noticeData.Add("noticeId", DB.mNoticeData[i].noticeId);
            noticeData.Add("startTime", DB.mNoticeData[i].startTime);
            noticeData.Add("endTime", DB.mNoticeData[i].endTime);

            // Skipped entries leave gaps in the keys: with three notices where index 1 has ended,
            // the keys are 0 and 2.
            noticeDatas.Add(i, noticeData);
        }

        return Json.Serialize(noticeDatas);
	}

    /// <summary>
    /// Stringデータのセット
    /// </summary>
    public static void Set_Guid(string _guid)
    {
        // セーブデータにセット
        mSaveData.UserGuid = _guid;
        // ローカルデータに書き込み
        mSaveDataHander.Write(SaveDataHander.eDataType.GUID, mSaveData.UserGuid);
    }

    /// <summary>
    /// ゲームデータのセット
    /// </summary>
    public static void Set_GameData(SaveData.eServerDataType data_type, int data_version, object data)
    {
        // The data argument must be of the array or object type that matches the chosen kind, or
        // the cast throws; a kind with no case is ignored. Only memory changes here, so call
        // Set_GameDataWrite to persist.
        switch ((SaveData.eServerDataType)data_type)
        {
            case SaveData.eServerDataType.AdSetting:
                mSaveData.mSaveGameData.adSettingVersion = data_version;
                mSaveData.mSaveGameData.adSetting = (SystemData.AdSetting)data;
                break;
            case SaveData.eServerDataType.Job:
                mSaveData.mSaveGameData.jobUnitDataVersion = data_version;
                mSaveData.mSaveGameData.jobUnitData = (GameData.JobUnitData[])data;
                break;
            case SaveData.eServerDataType.Unit:
                mSaveData.mSaveGameData.unitDataVersion = data_version;
                mSaveData.mSaveGameData.unitData = (GameData.UnitData[])data;
                break;
            case SaveData.eServerDataType.Item:
                mSaveData.mSaveGameData.itemDataVersion = data_version;
                mSaveData.mSaveGameData.itemData = (GameData.ItemData[])data;
                break;
            case SaveData.eServerDataType.Stage:
                mSaveData.mSaveGameData.stageDataVersion = data_version;
                mSaveData.mSaveGameData.stageData = (GameData.StageData[])data;
                break;
            case SaveData.eServerDataType.Enemy:
                mSaveData.mSaveGameData.enamyDataVersion = data_version;
                mSaveData.mSaveGameData.enamyData = (GameData.EnemyData[])data;
                break;
            case SaveData.eServerDataType.Shop:
                mSaveData.mSaveGameData.shopDataVersion = data_version;
                mSaveData.mSaveGameData.shopData = (SystemData.ShopData[])data;
                break;
        }
    }

    /// <summary>
    /// Serializes the whole game-data section and passes it as a string, so the handler writes it
    /// without comparing against the file.
    /// </summary>
    public static void Set_GameDataWrite()
    {
        if (mSaveData.mSaveGameData == null) { return; }

        string dataJosn = UnityEngine.JsonUtility.ToJson(mSaveData.mSaveGameData);

        mSaveDataHander.Write(SaveDataHander.eDataType.GAME_DATA, dataJosn);
    }

    /// <summary>
    /// Persists all setting data in one write; the volume, deck, power, sort and version setters
    /// change memory only and need this call to reach disk.
    /// </summary>
    public static void WriteSettingData()
    {
        if (mSaveData != null && mSaveData.mSaveSettingData == null) { DebugUtil.DebugBreak(); }
        string dataJosn = UnityEngine.JsonUtility.ToJson(mSaveData.mSaveSettingData);

        if (string.IsNullOrEmpty(dataJosn)) { DebugUtil.DebugBreak(); }
        mSaveDataHander.Write(SaveDataHander.eDataType.SETTING_DATA, dataJosn);
    }

    /// <summary>
    /// ボリュームの設定
    /// </summary>
    public static void Set_VolumeData(float bgmVolume, float seVolume, float voiceVolume)
    {
        mSaveData.mSaveSettingData.BgmMasterVolume = bgmVolume;
        mSaveData.mSaveSettingData.SeMasterVolume = seVolume;
        mSaveData.mSaveSettingData.VoiceMasterVolume = voiceVolume;
    }
    /// <summary>
    /// 最後にインターステージ広告を見た時間の設定
    /// </summary>
    public static void Set_LastInterstitialTime(double last_view_time)
    {
        mSaveData.mSaveSettingData.lastInterstitialTime = last_view_time;
    }
    /// <summary>
    /// 最後に選択したデッキの保存
    /// </summary>
    public static void Set_DeckData(UserData.DeckData deck_data)
    {
        mSaveData.mSaveSettingData.DeckData = new UserData.DeckData();
        mSaveData.mSaveSettingData.DeckData = deck_data;
    }

    /// <summary>
    /// 省エネの保存
    /// </summary>
    public static void Set_Power(bool _isHighPower)
    {
        mSaveData.mSaveSettingData.isHighPower = _isHighPower;
    }

    /// <summary>
    /// 最後に選択した並び順を保存
    /// </summary>
    public static void SetUnitSortType(GameClass.eUnitSortType _unitUnitSortType)
    {
        mSaveData.mSaveSettingData.UnitSortType = _unitUnitSortType;
    }
    /// <summary>
    /// ジョブの並び順を保存
    /// </summary>
    public static void SetJobSortType(GameClass.eJobType job_sort_type)
    {
        mSaveData.mSaveSettingData.JobSortType = job_sort_type;
    }

    /// <summary>
    /// assetbundleのバージョンを保存
    /// </summary>
    public static void SetAbVersion(int _ab_version)
    {
        mSaveData.mSaveSettingData.abVersion = _ab_version;
    }

	/// <summary>
	/// Replaces the saved notices with the given array and writes them. A null array leaves both
	/// memory and the file untouched, and DB.mNoticeData is not changed here.
	/// </summary>
	public static void WriteLocalNoticeData(SystemData.Notice[] _notice_datas)
	{
		if (_notice_datas == null) { return; }
		mSaveData.mSaveNoticeData = new SaveData.SaveNoticeData();
		mSaveData.mSaveNoticeData.noticeDatas = _notice_datas;
		string dataJosn = UnityEngine.JsonUtility.ToJson(mSaveData.mSaveNoticeData);
		if (string.IsNullOrEmpty(dataJosn)) { return; }
		mSaveDataHander.Write(SaveDataHander.eDataType.NOTICE_DATA, dataJosn);
	}
}
