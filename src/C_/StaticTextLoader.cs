/*
 * Loads game master tables through ResourceManager and serves typed lookups over them from static
 * state. Each Init_ coroutine builds a load queue for one named table under the asset-bundle data
 * path, hands it to the ResourceManager singleton and polls isDone once per frame; the SetData
 * overload whose parameter type matches that table stores it and, for many tables, also builds a
 * faster structure such as an id dictionary, a DataBranch path tree, a GameData.UnitSkill map or
 * converted adventure lists. Initialize runs every loader except the local-text one in a fixed
 * sequence, while InitializeLocalData loads that table from its own path. The Get, Find and Is
 * methods read those fields afterwards; many misses yield a default record, an empty string or an
 * empty list, several return null, and some lookups assume their table is already loaded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Being static lets IsTownStage and GetMangaPageNames be declared as extension methods here. All
/// state lives in static fields, so there is one copy shared by every caller, and a second run of a
/// loader replaces or refills what the first run stored.
/// </summary>
public static class StaticTextLoader
{

	//=======================================================================
	//	Asset参照方法で取る必要の無いデータはここに。
	//=======================================================================

	#region Asset参照方法で取る必要の無いデータはここに
	//=======================================================================
	//	Asset参照方法で取る必要の無いデータはここに。
	//=======================================================================
	private const string ASSET_BUNDLE_DEFAULT_DATA_PATH = "ab_game_data/text_datas";
	/// <summary>
	/// Used only by Init_s_local_text; every other loader reads from the asset-bundle path above,
	/// which is what lets the local text be loaded on its own through InitializeLocalData before
	/// Initialize runs.
	/// </summary>
	private const string LOCAL_TEXT_DATA_PATH = "LocalTextData";


	//nend広告動画関連定義
	private static s_nend_setting mAdNendDatas = null;

	/// <summary>
	/// nend広告動画情報設定を返す
	/// </summary>
	public static s_nend_setting s_mAdNendDatas
	{
		get
		{
			return StaticTextLoader.mAdNendDatas;
		}
	}

	/// <summary>
	/// nend広告動画情報設定を初期化する
	/// </summary>
	private static IEnumerator Init_s_ad_nend_datas()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_nend_setting> que = new ResourceManager.ResourceLoadQue<s_nend_setting>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_nend_setting",
			StaticTextLoader.SetData);

		// Completion is observed solely through que.isDone in the loop below. The table reaches
		// this class through the SetData method group given to the queue constructor, which C#
		// binds to the overload taking s_nend_setting.
		Singleton<ResourceManager>.Instance.Load(que);

		// The loop checks nothing but isDone, so the coroutine ends the same way whether or not a
		// table was handed to SetData; a caller can only tell by whether the field is still null
		// afterwards.
		while (!que.isDone)
		{
			// Under Unity's coroutine scheduler, yielding null resumes on the next frame, so the
			// wait costs one isDone check per frame and does not block the main thread.
			yield return null;
		}

	}
	/// <summary>
	/// nend広告動画情報設定を初期化する
	/// </summary>
	private static void SetData(s_nend_setting _data)
	{
		// Replaces any table stored by an earlier load; nothing here merges the two.
		StaticTextLoader.mAdNendDatas = _data;

	}


	/// <summary>
	/// 指定したnendIDから広告表示の情報を返します
	/// </summary>
	/// <param name="nend_id"></param>
	public static s_nend_setting.Record GetNendAdData(int nend_id)
	{
        // Before the table is loaded the field is null, so the method returns null instead of
        // throwing.
        if (StaticTextLoader.mAdNendDatas != null)
        {
            // FirstOrDefault scans records in order and stops at the first id match, so if two
            // records share an id the later one can never be returned; no match also gives null.
            return StaticTextLoader
                .mAdNendDatas
                .records
                .FirstOrDefault(_record => {

                    return _record.id == nend_id;
                });
        }

        return null;
    }

	//imobile広告動画関連定義
	private static s_imobile_setting mAdImobileDatas = null;

	/// <summary>
	/// imobile広告動画情報設定を返す
	/// </summary>
	public static s_imobile_setting s_AdImobileDatas
	{
		get
		{
			return StaticTextLoader.mAdImobileDatas;
		}
	}

	/// <summary>
	/// imobile広告動画情報設定を初期化する
	/// </summary>
	private static IEnumerator Init_s_ad_imobile_datas()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_imobile_setting> que = new ResourceManager.ResourceLoadQue<s_imobile_setting>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_imobile_setting",
			StaticTextLoader.SetData);

		// Same wait pattern as the first ad table; this queue's SetData argument binds to the
		// s_imobile_setting overload.
		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}
	/// <summary>
	/// imobile広告動画情報設定を初期化する
	/// </summary>
	private static void SetData(s_imobile_setting _data)
	{
		StaticTextLoader.mAdImobileDatas = _data;

	}


	/// <summary>
	/// 指定したIDから広告表示の情報を返します
	/// </summary>
	/// <param name="id"></param>
	public static s_imobile_setting.Record GetImobileAdData(int id)
	{
		// Null is returned both before loading and when no id matches, so callers cannot tell an
		// unloaded table from a missing id.
		if (StaticTextLoader.mAdImobileDatas != null)
		{
			return StaticTextLoader
				.mAdImobileDatas
				.records
				.FirstOrDefault(_record =>
				{

					return _record.id == id;
				});
		}

		return null;
	}



	//【ファイブ】five広告動画関連定義
	private static s_five_setting mAdFiveDatas = null;

	/// <summary>
	/// five広告動画情報設定を返す
	/// </summary>
	public static s_five_setting s_mAdFiveDatas
	{
		get
		{
			return StaticTextLoader.mAdFiveDatas;
		}
	}

	/// <summary>
	/// five広告動画情報設定を初期化する
	/// </summary>
	private static IEnumerator Init_s_ad_five_datas()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_five_setting> que = new ResourceManager.ResourceLoadQue<s_five_setting>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_five_setting",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}
	/// <summary>
	/// five広告動画情報設定を初期化する
	/// </summary>
	private static void SetData(s_five_setting _data)
	{
		StaticTextLoader.mAdFiveDatas = _data;

	}


	/// <summary>
	/// 指定したfiveIDから広告表示の情報を返します
	/// </summary>
	/// <param name="id"></param>
	public static s_five_setting.Record GetFiveAdData(int id)
	{
		// A zero or negative id gets no special handling; it matches only if some record actually
		// carries that id.
		if (StaticTextLoader.mAdFiveDatas != null)
		{
			return StaticTextLoader
				.mAdFiveDatas
				.records
				.FirstOrDefault(_record =>
				{

					return _record.id == id;
				});
		}

		return null;
	}



	//=======================================================================
	//	ルーレット設定
	//=======================================================================
	private static s_roulette_setting mRouletteSetting = null;

	public static s_roulette_setting s_mRouletteSetting
	{
		get
		{
			return StaticTextLoader.mRouletteSetting;
		}
	}

	/// <summary>
	/// データを初期化する
	/// </summary>
	private static IEnumerator Init_s_roulette_setting()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_roulette_setting> que = new ResourceManager.ResourceLoadQue<s_roulette_setting>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_roulette_setting",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}
	/// <summary>
	/// Every SetData overload in this class takes a different table type, so each Init_ method's
	/// method-group argument binds to exactly one of them. Adding a second overload for the same
	/// table type would make those constructor calls ambiguous.
	/// </summary>
	private static void SetData(s_roulette_setting _data)
	{
		StaticTextLoader.mRouletteSetting = _data;

	}

    /// <summary>
    /// 指定したuser_level, enemy_level, rarityから確率設定を返します
    /// </summary>
    /// <param name="user_level"></param>
    /// <param name="enemy_level"></param>
    /// <param name="rarity"></param>
    public static s_roulette_setting.Record GetRouletteSetting(int user_level, int enemy_level, int rarity)
    {
        // Positive means the user outranks the enemy. For user_level 12 and enemy_level 15 the
        // difference is -3, and that value is what is matched against each record's level column.
        int level_difference = user_level - enemy_level;
        // Before loading, the method returns null without computing a fallback.
        if (StaticTextLoader.mRouletteSetting != null)
        {
            s_roulette_setting.Record record = StaticTextLoader.mRouletteSetting
                .records
                .FirstOrDefault(_record =>
                {

                    // Both the level difference and the rarity must match the same record; a
                    // record matching only one of them is not chosen.
                    return _record.level == level_difference && _record.rarity == rarity;
                });

            // With no exact match, the sign of the difference picks the fallback. For user 12 and
            // enemy 10 the difference is 2, so the first record in the table is returned
            // regardless of its rarity or level.
            if (record == null && level_difference > 0)
            {
                record = StaticTextLoader.mRouletteSetting.records.FirstOrDefault();
            }
            else if (record == null)
            {
                // This branch covers a difference of zero or below, for example user 10 against
                // enemy 13, giving -3; the last record in the table is used.
                record =  StaticTextLoader.mRouletteSetting.records.LastOrDefault();
            }

            // Still null when the records list is empty, because FirstOrDefault and LastOrDefault
            // both return null for an empty sequence.
            return record;
        }

        return null;
	}

	//=======================================================================
	//	初期ローカルデータ
	//=======================================================================

	private static s_local_text mLocalText = null;

	public static s_local_text s_mLocalText
	{
		get
		{
			return StaticTextLoader.mLocalText;
		}
	}
	/// <summary>
	/// 指定したキーから文字列を返します
	/// </summary>
	/// <param name="_key"></param>
	public static string GetLocalText(string _key)
	{
		// There is no null check here, so InitializeLocalData must have finished and stored the
		// table before the first call.
		s_local_text.Record record = StaticTextLoader.mLocalText
			.records
			.FirstOrDefault(_record =>
			{

				return _record.key == _key;
			});

		// A missing key returns string.Empty, which callers cannot tell apart from a record whose
		// content is empty.
		if (record == null)
		{
			return string.Empty;
		}

		return record.content;
	}

	/// <summary>
	/// データを初期化する
	/// </summary>
	public static IEnumerator InitializeLocalData()
	{
		// Yielding the nested enumerator makes Unity run it to completion before this coroutine
		// finishes, so awaiting InitializeLocalData means the local table has been through its
		// load.
		yield return StaticTextLoader.Init_s_local_text();
	}



	/// <summary>
	/// データを初期化する
	/// </summary>
	private static IEnumerator Init_s_local_text()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_local_text> que = new ResourceManager.ResourceLoadQue<s_local_text>(
			StaticTextLoader.LOCAL_TEXT_DATA_PATH,
			"s_local_text",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}
	}
	/// <summary>
	/// データを初期化する
	/// </summary>
	private static void SetData(s_local_text _data)
	{
		// Stores the table reference that GetLocalText scans.
		StaticTextLoader.mLocalText = _data;

	}


	//=======================================================================
	//	アプリケーション全体の小スコープのテキストデータ
	//=======================================================================

	private static s_common_text mCommon = null;

	public static s_common_text s_mCommon
	{
		get
		{
			return StaticTextLoader.mCommon;
		}
	}

	/// <summary>
	/// データを初期化する
	/// </summary>
	private static IEnumerator Init_s_common_text()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_common_text> que = new ResourceManager.ResourceLoadQue<s_common_text>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_common_text",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}
	/// <summary>
	/// データを初期化する
	/// </summary>
	private static void SetData(s_common_text _data)
	{
		StaticTextLoader.mCommon = _data;

	}


	/// <summary>
	/// 指定したキーから文字列を返します
	/// </summary>
	/// <param name="_key"></param>
	public static string GetCommonText(string _key)
	{
		// No null check: Initialize must have loaded the common table first. Matching is exact
		// string equality on key.
		s_common_text.Record record = StaticTextLoader.mCommon
			.records
			.FirstOrDefault(_record =>
			{

				return _record.key == _key;
			});

		if (record == null)
		{
			return string.Empty;
		}

		// The content is read from the result of Clone() rather than straight from the stored
		// record.
		return record.Clone().content;
	}



	/// <summary>
	/// ブランチ用のデータテーブル
	/// </summary>
	private static s_branch_table_text mBranchTableText = null;

	/// <summary>
	/// Tree of branch records addressed by a string path of up to five levels;
	/// SetData(s_branch_table_text) rebuilds it on every load.
	/// </summary>
	private static DataBranch<string, s_branch_table_text.Record> mBranchTableText_Branch = null;

	public static s_branch_table_text s_mBranchTableText
	{
		get
		{
			return StaticTextLoader.mBranchTableText;
		}
	}

	public static DataBranch<string, s_branch_table_text.Record> s_mBranchTableText_Branch
	{
		get { return mBranchTableText_Branch; }
		// The public setter lets outside code swap the tree; GetBranchText and GetBranch read this
		// field directly, so a replacement takes effect on their next call.
		set { mBranchTableText_Branch = value; }
	}
	/// <summary>
	/// データを初期化する
	/// </summary>
	private static IEnumerator Init_branch_table_text()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_branch_table_text> que = new ResourceManager.ResourceLoadQue<s_branch_table_text>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_branch_table_text",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}
	/// <summary>
	/// データを初期化する
	/// </summary>
	private static void SetData(s_branch_table_text _data)
	{
		StaticTextLoader.mBranchTableText = _data;

		// A new tree per load means paths from an earlier load do not survive into the new one.
		StaticTextLoader.s_mBranchTableText_Branch = new DataBranch<string, s_branch_table_text.Record>();

		// One list is reused for every record; ToArray below hands each Add its own array, so
		// clearing the list for the next record does not disturb paths already added.
		var exportPath = new List<string>();

		foreach (var record in mBranchTableText.records)
		{
			CreateBranchTablePath(exportPath, record);

			// A record with key "A", subKey_1 "B" and blank remaining sub-keys is stored under the
			// path ["A", "B"].
			DataBranchUtil.Add(s_mBranchTableText_Branch, record, exportPath.ToArray());
		}

	}

	private static void CreateBranchTablePath(List<string> _exportPath, s_branch_table_text.Record _data)
	{
		// Clearing first is required because the caller reuses the same list for every record.
		_exportPath.Clear();

		// A null record leaves the path empty, and the caller still passes that empty array to
		// DataBranchUtil.Add.
		if (_data == null) return;

		// The path stops at the first blank level. With key "A", subKey_1 "B", subKey_2 "" and
		// subKey_3 "C", the path is ["A", "B"] and "C" is ignored.
		if (StringUtil.IsNullOrEmptyOrWhiteSpace(_data.key)) return;
		_exportPath.Add(_data.key);

		if (StringUtil.IsNullOrEmptyOrWhiteSpace(_data.subKey_1)) return;
		_exportPath.Add(_data.subKey_1);

		if (StringUtil.IsNullOrEmptyOrWhiteSpace(_data.subKey_2)) return;
		_exportPath.Add(_data.subKey_2);

		if (StringUtil.IsNullOrEmptyOrWhiteSpace(_data.subKey_3)) return;
		_exportPath.Add(_data.subKey_3);

		if (StringUtil.IsNullOrEmptyOrWhiteSpace(_data.subKey_4)) return;
		_exportPath.Add(_data.subKey_4);
	}


	/// <summary>
	/// 指定したキーから文字列を返します
	/// </summary>
	/// <param name="_path"></param>
	public static string GetBranchText(params string[] _path)
	{
		// Before the branch table is loaded every lookup yields an empty string.
		if (mBranchTableText_Branch == null) return string.Empty;
		// The params array lets callers pass keys inline, for example GetBranchText("JobTypeText",
		// name), and is walked level by level from the root.
		var record = DataBranchUtil.Get(mBranchTableText_Branch, _path);
		// A missing record and a record with null content both collapse to string.Empty, so
		// callers need no null checks.
		if (record == null)return string.Empty;
		if (record.content == null) return string.Empty;

		return record.content;
	}

	public static DataBranch<string, s_branch_table_text.Record> GetBranch(string[] _path)
	{
		// Returns a fresh empty branch rather than null so callers can use the result without
		// checks; each miss allocates a new object.
		if (mBranchTableText_Branch == null) return new DataBranch<string, s_branch_table_text.Record>();
		var text = DataBranchUtil.GetBranchData(mBranchTableText_Branch, _path);
		if (text == null) return new DataBranch<string, s_branch_table_text.Record>();
		return text;
	}

	/// <summary>
	/// First-level keys of the branch table; the helpers below pair each with an enum member name
	/// as the second level.
	/// </summary>
	private static readonly string JOB_TYPE_NAME_KEY = "JobTypeText";
	private static readonly string UNIT_CHANGE_CORRECTION_TEXT_KEY = "UnitChangeCorrectionValueText";
	private static readonly string UNIT_CORRECTION_TEXT_KEY = "UnitCorrectionValueText";
	private static readonly string UNIT_CHANGE_SORT_TEXT_KEY = "UnitSortSelectable";
	public static string GetJobTypeText(GameClass.eJobType _job)
	{
		// Enum ToString yields the member name, so the second path level must spell that name
		// exactly; a numeric value with no named member becomes its digits, such as "7", and
		// normally finds nothing.
		return GetBranchText(new string[]{ JOB_TYPE_NAME_KEY, _job.ToString() });
	}

	public static string GetUnitChangeCorrectionText(GameClass.eUnitCorrectionType _correctionType)
	{
		return GetBranchText(new string[] { UNIT_CHANGE_CORRECTION_TEXT_KEY, _correctionType.ToString() });
	}

	public static string GetUnitCorrectionText(GameClass.eUnitCorrectionType _correctionType)
	{
		return GetBranchText(new string[] { UNIT_CORRECTION_TEXT_KEY, _correctionType.ToString() });
	}

	public static string GetUnitChangeSortText(GameClass.eUnitSortType _unitSortType)
	{
		return GetBranchText(new string[] { UNIT_CHANGE_SORT_TEXT_KEY, _unitSortType.ToString() });
	}



	/// <summary>
	/// ウィンドウのテキスト
	/// </summary>
	private static s_window_text mWindowText = null;

	public static s_window_text s_mWindowText
	{
		get
		{
			return StaticTextLoader.mWindowText;
		}
	}

	/// <summary>
	/// データを初期化する
	/// </summary>
	private static IEnumerator Init_s_window_text()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_window_text> que = new ResourceManager.ResourceLoadQue<s_window_text>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_window_text",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}
	/// <summary>
	/// データを初期化する
	/// </summary>
	private static void SetData(s_window_text _data)
	{
		StaticTextLoader.mWindowText = _data;

	}


	/// <summary>
	/// 指定したキーから文字列を返します
	/// </summary>
	/// <param name="_key"></param>
	public static s_window_text.Record GetWindowText(string _key)
	{
		// Like the other key lookups, this assumes the window table is loaded; there is no null
		// guard.
		s_window_text.Record record = StaticTextLoader.mWindowText
			.records
			.FirstOrDefault(_record =>
			{

				return _record.key == _key;
			});

		if (record == null)
		{

			// A missing key yields a fresh default record instead of null, so callers can read
			// fields straight away.
			return new s_window_text.Record();
		}

		//複製して渡す
		return record.Clone();
	}



	/// <summary>
	/// TIPSのテキスト
	/// </summary>
	private static s_tips_text mTipsText = null;

	public static s_tips_text s_mTipsText
	{
		get
		{
			return StaticTextLoader.mTipsText;
		}
	}

	/// <summary>
	/// データを初期化する
	/// </summary>
	private static IEnumerator Init_s_tips_text()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_tips_text> que = new ResourceManager.ResourceLoadQue<s_tips_text>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_tips_text",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}
	/// <summary>
	/// データを初期化する
	/// </summary>
	private static void SetData(s_tips_text _data)
	{
		StaticTextLoader.mTipsText = _data;

	}

	//ランダムでTIPSを返す
	public static s_tips_text.Record GetTipsTextRandm()
	{
		// Guards against an unloaded table, a null list and an empty list, each of which returns
		// null.
		if ((s_mTipsText == null) || (s_mTipsText.records == null) || (s_mTipsText.records.Count <= 0)) return null;

		// A new Random is created on every call.
		System.Random rand = new System.Random();

		// Next(Count) returns a value from 0 to Count - 1, so with 5 records any index 0 through 4
		// can be picked.
		return s_mTipsText.records [rand.Next(s_mTipsText.records.Count)];
	}



	/// <summary>
	/// 本陣セリフテキスト
	/// </summary>
	private static s_castle_serif mCastleSerifText = null;

	public static s_castle_serif s_mCastleSerifText
	{
		get
		{
			return StaticTextLoader.mCastleSerifText;
		}
	}

	/// <summary>
	/// データを初期化する
	/// </summary>
	private static IEnumerator Init_s_castle_serif()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_castle_serif> que = new ResourceManager.ResourceLoadQue<s_castle_serif>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_castle_serif",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}
	/// <summary>
	/// データを初期化する
	/// </summary>
	private static void SetData(s_castle_serif _data)
	{
		StaticTextLoader.mCastleSerifText = _data;

	}

	public static List<s_castle_serif.Record> GetCastleSerifTexts(int type)
	{

		// FindAll builds a new list of every record with this type; the table itself is not
		// null-checked.
		var records = StaticTextLoader.mCastleSerifText.records.FindAll(delegate (s_castle_serif.Record _record)
		{
			return _record.type == type;
		});

		// An empty result is turned into null, so callers must check for null rather than for an
		// empty list.
		if (records.Count <= 0) return null;

		return records;
	}



	private static s_opening_serif mOpeningSerifText = null;

	public static s_opening_serif s_mOpeningSerifText
	{
		get
		{
			return StaticTextLoader.mOpeningSerifText;
		}
	}

	/// <summary>
	/// データを初期化する
	/// </summary>
	private static IEnumerator Init_s_opening_serif()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_opening_serif> que = new ResourceManager.ResourceLoadQue<s_opening_serif>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_opening_serif",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}

	/// <summary>
	/// データを初期化する
	/// </summary>
	private static void SetData(s_opening_serif _data)
	{
		StaticTextLoader.mOpeningSerifText = _data;

	}

	public static List<s_opening_serif.Record> GetOpeningSerifTexts()
	{

		// Unloaded, null and empty tables all return null.
		if ((StaticTextLoader.mOpeningSerifText == null) || (StaticTextLoader.mOpeningSerifText.records == null) || (StaticTextLoader.mOpeningSerifText.records.Count <= 0)) return null;


		// The stored list itself is returned, not a copy, so a caller that edits it changes what
		// later calls see.
		return StaticTextLoader.mOpeningSerifText.records;
	}


	//=======================================================================
	//	職業データ
	//=======================================================================

	private static s_job_param mJobParam = null;
    /// <summary>
    /// Job parameter records indexed by the two-level path [job_id, level], rebuilt by
    /// SetData(s_job_param).
    /// </summary>
    private static DataBranch<int, s_job_param.Record> mJobParam_Branch = null;

    public static s_job_param s_jobParam
	{
		get
		{
			return StaticTextLoader.mJobParam;
		}
		private set
		{
			StaticTextLoader.mJobParam = value;
		}
	}
    public static DataBranch<int, s_job_param.Record> s_jobParam_Branch
    {
        get
        {
            return StaticTextLoader.mJobParam_Branch;
        }
        private set
        {
            StaticTextLoader.mJobParam_Branch = value;
        }
    }

    private static IEnumerator Init_s_jobParam()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_job_param> que = new ResourceManager.ResourceLoadQue<s_job_param>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_job_param",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}

	private static void SetData (s_job_param _data)
	{
		// Goes through the private setter; both the table and its tree are replaced on each load.
		StaticTextLoader.s_jobParam = _data;

        // A fresh tree per load keeps records from an earlier load from mixing with the new ones.
        StaticTextLoader.s_jobParam_Branch = new DataBranch<int, s_job_param.Record>();
        foreach(var record in StaticTextLoader.s_jobParam.records)
        {
            // A record with job_id 3 and level 5 is stored under the path [3, 5], which
            // GetJobLevelParam looks up with the same order.
            DataBranchUtil.Add(StaticTextLoader.s_jobParam_Branch, record, new int[] { record.job_id, record.level });
        }
    }

    public static s_job_param.Record GetJobLevelParam (int _jobId, int _level)
	{
        // The argument order must match the build order: job id first, then level.
        var record = DataBranchUtil.Get(s_jobParam_Branch, new int[] { _jobId, _level });
        if (record == null)
        {
            // A miss returns a new record whose hp is 1 and whose other fields keep their
            // defaults.
            return new s_job_param.Record() { hp = 1 };
        }
        
        return record;
	}




	//=======================================================================
	//	武器クラスレベルマスターデータ
	//=======================================================================

	private static s_job_correction nJobCorrection = null;
    /// <summary>
    /// Correction records indexed by the path [rarity, level], rebuilt by
    /// SetData(s_job_correction).
    /// </summary>
    private static DataBranch<int, s_job_correction.Record> nJobCorrection_Branch = null;

    public static s_job_correction s_jobCorrection
	{
		get
		{
			return StaticTextLoader.nJobCorrection;
		}
		private set
		{
			StaticTextLoader.nJobCorrection = value;
		}
	}
    public static DataBranch<int, s_job_correction.Record> s_jobCorrection_Branch
    {
        get
        {
            return StaticTextLoader.nJobCorrection_Branch;
        }
        private set
        {
            StaticTextLoader.nJobCorrection_Branch = value;
        }
    }

    private static IEnumerator Init_s_jobCorrection()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_job_correction> que = new ResourceManager.ResourceLoadQue<s_job_correction>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_job_correction",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}

	private static void SetData (s_job_correction _data)
	{
		StaticTextLoader.s_jobCorrection = _data;

        StaticTextLoader.s_jobCorrection_Branch = new DataBranch<int, s_job_correction.Record>();
        foreach (var record in StaticTextLoader.s_jobCorrection.records)
        {
            // For rarity 4 at level 2 the record is stored under [4, 2]; GetJobCorrection passes
            // its arguments in that same order.
            DataBranchUtil.Add(StaticTextLoader.s_jobCorrection_Branch, record, new int[] { record.rarity, record.level });
        }
    }

    public static s_job_correction.Record GetJobCorrection( int _rarity, int _overlapLevel )
	{
        var record = DataBranchUtil.Get(s_jobCorrection_Branch, new int[] { _rarity, _overlapLevel });
        if (record == null)
        {
            // A miss returns a new record with every field at its default value.
            return new s_job_correction.Record();
        }

        return record;
	}


	//=======================================================================
	//	アースデータ
	//=======================================================================

	private static s_area_text mAreaText = null;

	public static s_area_text s_AreaText
	{
		get
		{
			return StaticTextLoader.mAreaText;
		}
		private set
		{
			StaticTextLoader.mAreaText = value;
		}
	}

	/// <summary>
	/// The dictionary is created once and SetData clears and refills it rather than replacing it,
	/// so a reference taken from s_areaTextDic stays the live one across reloads.
	/// </summary>
	private static System.Collections.Generic.Dictionary<int, s_area_text.Record> mAreaTextDic = new System.Collections.Generic.Dictionary<int, s_area_text.Record>();

	public static System.Collections.Generic.Dictionary<int, s_area_text.Record> s_areaTextDic
	{
		get
		{
			return StaticTextLoader.mAreaTextDic;
		}
		private set
		{
			StaticTextLoader.mAreaTextDic = value;
		}
	}


	private static IEnumerator Init_s_area_text( )
	{

		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_area_text> que = new ResourceManager.ResourceLoadQue<s_area_text>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_area_text",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load( que );

		while( !que.isDone )
		{
			yield return null;
		}

	}

	private static void SetData ( s_area_text _data )
	{
		StaticTextLoader.s_AreaText = _data;

		// Clearing first drops ids that an earlier load had but the new table lacks.
		StaticTextLoader.mAreaTextDic.Clear();

		foreach( s_area_text.Record record in StaticTextLoader.s_AreaText.records )
		{
			// A duplicate id is logged and then overwritten, so the last record with that id in
			// the table wins.
			if( StaticTextLoader.s_areaTextDic.ContainsKey( record.id ) == true )
			{
				Debug.LogError( "エリアIdの重複 " + record.id );
				StaticTextLoader.s_areaTextDic[record.id] = record;
			}
			else
			{
				StaticTextLoader.s_areaTextDic.Add( record.id, record );
			}
		}

	}

	/// <summary>
	/// 指定したエリアIDの設定内容を返します
	/// </summary>
	/// <param name="_areaId"></param>
	public static s_area_text.Record GetAreaText( int _areaId )
	{
		s_area_text.Record record = null;

		// The helper reports through its bool result and out value; both a false result and a null
		// record are treated as a miss below.
		bool result = NullCheckUtil.GetDataFromDictionary<int, s_area_text.Record> (s_areaTextDic, _areaId, out record);

		// A miss returns a new empty record on each call, so callers may change it without
		// affecting anyone else.
		if( ( result == false ) || ( record == null ) )
		{
			return new s_area_text.Record();
		}

		return record;
	}


	//=======================================================================
	//	チャプターデータ
	//=======================================================================

	private static s_chapter_text mChapterText = null;

	public static s_chapter_text s_ChapterText
	{
		get
		{
			return StaticTextLoader.mChapterText;
		}
		private set
		{
			StaticTextLoader.mChapterText = value;
		}
	}

	private static System.Collections.Generic.Dictionary<int, s_chapter_text.Record> mChapterTextDic = new System.Collections.Generic.Dictionary<int, s_chapter_text.Record>();

	public static System.Collections.Generic.Dictionary<int, s_chapter_text.Record> s_chapterTextDic
	{
		get
		{
			return StaticTextLoader.mChapterTextDic;
		}
		private set
		{
			StaticTextLoader.mChapterTextDic = value;
		}
	}


	private static IEnumerator Init_s_chapter_text( )
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_chapter_text> que = new ResourceManager.ResourceLoadQue<s_chapter_text>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_chapter_text",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load( que );

		while( !que.isDone )
		{
			yield return null;
		}

	}

	private static void SetData ( s_chapter_text _data )
	{
		StaticTextLoader.s_ChapterText = _data;

		StaticTextLoader.mChapterTextDic.Clear();

		foreach( s_chapter_text.Record record in StaticTextLoader.s_ChapterText.records )
		{
			if( StaticTextLoader.s_chapterTextDic.ContainsKey( record.id ) == true )
			{
				Debug.LogError( "チャプターIdの重複 " + record.id );
				StaticTextLoader.s_chapterTextDic[record.id] = record;
			}
			else
			{
				StaticTextLoader.s_chapterTextDic.Add( record.id, record );
			}
		}

	}


	/// <summary>
	/// 指定したチャプターのIDの設定内容を返します
	/// </summary>
	/// <param name="_chapterId"></param>
	public static s_chapter_text.Record GetChapterText ( int _chapterId )
	{
		s_chapter_text.Record record = null;

		bool result = NullCheckUtil.GetDataFromDictionary<int, s_chapter_text.Record> (s_chapterTextDic, _chapterId, out record);

		if( ( result == false ) || ( record == null ) )
		{
			return new s_chapter_text.Record();
		}

		return record;
	}


	//=======================================================================
	//	ステージデータ
	//=======================================================================

	private static s_stage_text mStageText = null;

	public static s_stage_text s_StageText
	{
		get
		{
			return StaticTextLoader.mStageText;
		}
		private set
		{
			StaticTextLoader.mStageText = value;
		}
	}

	private static System.Collections.Generic.Dictionary<int, s_stage_text.Record> mStageTextDic = new System.Collections.Generic.Dictionary<int, s_stage_text.Record>();

	/// <summary>
	/// This one instance is returned by every stage lookup miss, so a caller that changes its
	/// fields changes the default seen by all later misses. Its id of 0 is what FindNextStageText
	/// and FindPrevStageText compare against to detect a miss.
	/// </summary>
	private static s_stage_text.Record DEFAULT_STAGE_DATA = new s_stage_text.Record()
	{
		id = 0,
		background_id = 0,
		is_town = 0,
		name = string.Empty,
		description = string.Empty,
		id_name = string.Empty,
		id_num = string.Empty,
		root_series_id = 0,
		boss_bgm_id = 3,
		field_bgm_id = 9,
		root_id = 0,
		bonded_id = 0
	};

	public static System.Collections.Generic.Dictionary<int, s_stage_text.Record> s_stageTextDic
	{
		get
		{
			return StaticTextLoader.mStageTextDic;
		}
		private set
		{
			StaticTextLoader.mStageTextDic = value;
		}
	}


	private static IEnumerator Init_s_stage_text( )
	{

		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_stage_text> que = new ResourceManager.ResourceLoadQue<s_stage_text>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_stage_text",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load( que );

		while( !que.isDone )
		{
			yield return null;
		}

	}

	private static void SetData ( s_stage_text _data )
	{
		StaticTextLoader.s_StageText = _data;

		StaticTextLoader.mStageTextDic.Clear();

		foreach( s_stage_text.Record record in StaticTextLoader.s_StageText.records )
		{
			if( StaticTextLoader.s_stageTextDic.ContainsKey( record.id ) == true )
			{
				// As with areas and chapters, a duplicate stage id is logged and the later record
				// replaces the earlier one.
				Debug.LogError( "ステージIdの重複 " + record.id );
				StaticTextLoader.s_stageTextDic[record.id] = record;
			}
			else
			{
				StaticTextLoader.s_stageTextDic.Add( record.id, record );
			}
		}

	}


	/// <summary>
	/// 指定したステージのIDの設定内容を返します
	/// </summary>
	/// <param name="_stageId"></param>
	public static s_stage_text.Record GetStageText ( int _stageId )
	{
		s_stage_text.Record record = null;

		bool result = NullCheckUtil.GetDataFromDictionary<int, s_stage_text.Record> (s_stageTextDic, _stageId, out record);

		if( ( result == false ) || ( record == null ) )
		{
			// Unlike the area and chapter lookups, a miss returns the shared default instead of a
			// new record.
			return StaticTextLoader.DEFAULT_STAGE_DATA;
		}

		return record;
	}
    //=======================================================================
    //	拡張
    //=======================================================================
    public static bool IsTownStage( this s_stage_text.Record _record)
    {
        if( _record == null) return false;
        // Any positive is_town counts as a town; zero and negative values do not.
        var ret = (_record.is_town > 0)? true : false;
        return ret;
    }

	/// <summary>
	/// ステージのレコードから次のステージのレコードを返します
	/// </summary>
	/// <param name="_currentStageId"></param>
	public static s_stage_text.Record FindNextStageText( int _currentStageId )
	{
		// Non-positive ids return the default without a lookup.
		if( _currentStageId <= 0 ) return StaticTextLoader.DEFAULT_STAGE_DATA;

		s_stage_text.Record currentStageText = StaticTextLoader.GetStageText( _currentStageId );
		// GetStageText returns the default (id 0) on a miss, so a mismatched id means the stage
		// does not exist.
		if( currentStageText.id != _currentStageId ) return StaticTextLoader.DEFAULT_STAGE_DATA;

		// Calls the series overload with the current stage's position; stages are linked by
		// root_series_id and consecutive root_id, not by stage id.
		return StaticTextLoader.FindNextStageText( currentStageText.root_series_id, currentStageText.root_id );
	}

	/// <summary>
	/// ステージのレコードから前のステージのレコードを返します
	/// </summary>
	/// <param name="_currentStageId"></param>
	public static s_stage_text.Record FindPrevStageText( int _currentStageId )
	{
		if( _currentStageId <= 0 ) return StaticTextLoader.DEFAULT_STAGE_DATA;

		s_stage_text.Record currentStageText = StaticTextLoader.GetStageText( _currentStageId );
		// Same existence check as FindNextStageText, then a search one position back in the same
		// series.
		if( currentStageText.id != _currentStageId ) return StaticTextLoader.DEFAULT_STAGE_DATA;

		return StaticTextLoader.FindPrevStageText( currentStageText.root_series_id, currentStageText.root_id );
	}

	/// <summary>
	/// 指定したルートシリーズIDとルートIDを持つステージのレコードから次のステージのレコードを返します
	/// </summary>
	/// <param name="_rootSeriesId">The root series identifier.</param>
	/// <param name="_rootId">The root identifier.</param>
	/// <returns>
	/// ステージのレコード
	/// 引数が不正なら id と root_id が 0
	/// </returns>
	public static s_stage_text.Record FindNextStageText( int _rootSeriesId, int _rootId )
	{
		// Unloaded stage data gives the default rather than an exception.
		if( ( StaticTextLoader.s_StageText == null ) || ( StaticTextLoader.s_StageText.records == null ) ) return StaticTextLoader.DEFAULT_STAGE_DATA;

		// Zero or negative series or position ids mark a stage outside any series, so there is no
		// neighbour.
		if( ( _rootSeriesId <= 0 ) || ( _rootId <= 0 ) ) return StaticTextLoader.DEFAULT_STAGE_DATA;

		// Find scans the list in order and returns the first match. From series 2, position 4, the
		// search is for series 2, position 5.
		s_stage_text.Record record = StaticTextLoader.s_StageText.records.Find(_stage => ( _stage.root_series_id == _rootSeriesId ) && ( _stage.root_id == _rootId + 1 ) );

		if( record == null ) return StaticTextLoader.DEFAULT_STAGE_DATA;
		// The match was required to have the series id, which is positive after the earlier check,
		// and a root_id above 1, so in this method this guard does not change the result.
		if( ( record.root_series_id <= 0 ) || ( record.root_id <= 0 ) ) return StaticTextLoader.DEFAULT_STAGE_DATA;

		return record;
	}

	/// <summary>
	/// 指定したルートシリーズIDとルートIDを持つステージのレコードから前のステージのレコードを返します
	/// </summary>
	/// <param name="_rootSeriesId"></param>
	/// <param name="_rootId"></param>
	/// <returns>
	/// ステージのレコード
	/// 引数が不正なら id と root_id が 0
	/// </returns>
	public static s_stage_text.Record FindPrevStageText( int _rootSeriesId, int _rootId )
	{
		if( ( StaticTextLoader.s_StageText == null ) || ( StaticTextLoader.s_StageText.records == null ) ) return StaticTextLoader.DEFAULT_STAGE_DATA;

		if( ( _rootSeriesId <= 0 ) || ( _rootId <= 0 ) ) return StaticTextLoader.DEFAULT_STAGE_DATA;

		// From position 1 the search is for position 0; if such a record exists, the guard below
		// still returns the default.
		s_stage_text.Record record = StaticTextLoader.s_StageText.records.Find(_stage => ( _stage.root_series_id == _rootSeriesId ) && ( _stage.root_id == _rootId - 1 ) );

		if( record == null ) return StaticTextLoader.DEFAULT_STAGE_DATA;
		// Rejects a neighbour at position 0 or below, so the first stage of a series never has a
		// previous stage.
		if( ( record.root_series_id <= 0 ) || ( record.root_id <= 0 ) ) return StaticTextLoader.DEFAULT_STAGE_DATA;

		return record;
	}


	//=======================================================================
	//	職業データ
	//=======================================================================

	private static System.Collections.Generic.Dictionary<int, s_job_text.Record> mJobTextDic = new System.Collections.Generic.Dictionary<int, s_job_text.Record>();

	public static System.Collections.Generic.Dictionary<int, s_job_text.Record> s_jobTextDic
	{
		get
		{
			return StaticTextLoader.mJobTextDic;
		}
		private set
		{
			StaticTextLoader.mJobTextDic = value;
		}
	}


	private static IEnumerator Init_s_job_text()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_job_text> que = new ResourceManager.ResourceLoadQue<s_job_text>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_job_text",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}
	}


	private static void SetData(s_job_text _data)
	{
		// Only the dictionary is kept for job text; the table object is not stored anywhere here.
		StaticTextLoader.s_jobTextDic.Clear();

		foreach (s_job_text.Record record in _data.records)
		{
			// Dictionary.Add throws ArgumentException on a duplicate id, which ends the fill
			// partway through the table.
			StaticTextLoader.s_jobTextDic.Add(record.id, record);
		}
	}


	public static s_job_text.Record GetJobText(int _jobId)
	{
		s_job_text.Record record = null;

		bool result = NullCheckUtil.GetDataFromDictionary<int, s_job_text.Record>(s_jobTextDic, _jobId, out record);

		if ((result == false) || (record == null))
		{
			// A miss returns a new empty record, so GetAssetNameAndDescription reads its name and
			// description without a null check.
			return new s_job_text.Record();
		}

		return record;
	}



	//=======================================================================
	//	職種データ
	//=======================================================================

	private static System.Collections.Generic.Dictionary<int, s_unit_text.Record> mUnitTextDic = new System.Collections.Generic.Dictionary<int, s_unit_text.Record>();

	public static System.Collections.Generic.Dictionary<int, s_unit_text.Record> s_unitTextDic
	{
		get
		{
			return StaticTextLoader.mUnitTextDic;
		}
		private set
		{
			StaticTextLoader.mUnitTextDic = value;
		}
	}


	private static IEnumerator Init_s_unit_text()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_unit_text> que = new ResourceManager.ResourceLoadQue<s_unit_text>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_unit_text",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}
	}


	private static void SetData(s_unit_text _data)
	{
		// Same clear-and-fill pattern as job text; a duplicate unit id makes Add throw.
		StaticTextLoader.s_unitTextDic.Clear();

		foreach (s_unit_text.Record record in _data.records)
		{
			StaticTextLoader.s_unitTextDic.Add(record.id, record);
		}
	}


	public static s_unit_text.Record GetUnitText(int _unitId)
	{
		s_unit_text.Record record = null;

		bool result = NullCheckUtil.GetDataFromDictionary<int, s_unit_text.Record>(s_unitTextDic, _unitId, out record);

		if ((result == false) || (record == null))
		{
			return new s_unit_text.Record();
		}

		return record;
	}



	//=======================================================================
	//	装備データ
	//=======================================================================

	private static s_item_text mItemText = null;

	public static s_item_text s_ItemText
	{
		get
		{
			return StaticTextLoader.mItemText;
		}
		private set
		{
			StaticTextLoader.mItemText = value;
		}
	}

	private static System.Collections.Generic.Dictionary<int, s_item_text.Record> mItemTextDic = new System.Collections.Generic.Dictionary<int, s_item_text.Record>();

	public static System.Collections.Generic.Dictionary<int, s_item_text.Record> s_itemTextDic
	{
		get
		{
			return StaticTextLoader.mItemTextDic;
		}
		private set
		{
			StaticTextLoader.mItemTextDic = value;
		}
	}


	private static IEnumerator Init_s_item_text( )
	{

		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_item_text> que = new ResourceManager.ResourceLoadQue<s_item_text>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_item_text",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load( que );

		while( !que.isDone )
		{
			yield return null;
		}

	}


	/// <summary>
	/// The reference is readonly but the record's fields are not, and the same instance is returned
	/// for every miss.
	/// </summary>
	private static readonly s_item_text.Record DEFAULT_ITEM_DATA = new s_item_text.Record() { id = 0 , image_id = 0, description = string.Empty, name = string.Empty };

	private static void SetData ( s_item_text _data )
	{
		StaticTextLoader.s_ItemText = _data;

		StaticTextLoader.mItemTextDic.Clear();

		foreach( s_item_text.Record record in StaticTextLoader.s_ItemText.records )
		{
			// Dictionary.Add throws on a duplicate item id, unlike the area, chapter and stage
			// loaders, which log and overwrite.
			StaticTextLoader.s_itemTextDic.Add( record.id, record );
		}

	}


	public static s_item_text.Record GetItemText ( int _itemId )
	{
		s_item_text.Record record = null;

		bool result = NullCheckUtil.GetDataFromDictionary<int, s_item_text.Record> (s_itemTextDic, _itemId, out record);

		if( ( result == false ) || ( record == null ) )
		{
			// Returns the shared default item instead of a new one.
			return StaticTextLoader.DEFAULT_ITEM_DATA;
		}

		return record;
	}



	//=======================================================================
	//	ボイスデータ
	//=======================================================================

	private static s_temp_voice mTempVoice = null;

	public static s_temp_voice s_tempVoice
	{
		get
		{
			return StaticTextLoader.mTempVoice;
		}
		private set
		{
			StaticTextLoader.mTempVoice = value;
		}
	}

	/// <summary>
	/// Null until the voice table loads; this dictionary is replaced on each load rather than
	/// cleared.
	/// </summary>
	private static System.Collections.Generic.Dictionary<int, s_temp_voice.Record> mTempVoiceDic = null;

	public static System.Collections.Generic.Dictionary<int, s_temp_voice.Record> s_tempVoiceDic
	{
		get
		{
			return StaticTextLoader.mTempVoiceDic;
		}
		private set
		{
			StaticTextLoader.mTempVoiceDic = value;
		}
	}


	private static IEnumerator Init_s_temp_voice()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_temp_voice> que = new ResourceManager.ResourceLoadQue<s_temp_voice>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_temp_voice",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}


	private static void SetData(s_temp_voice _data)
	{
		StaticTextLoader.s_tempVoice = _data;
		// A new dictionary per load means a reference obtained before a reload keeps the old
		// contents.
		StaticTextLoader.s_tempVoiceDic = new Dictionary<int, s_temp_voice.Record> ();
		foreach (s_temp_voice.Record record in StaticTextLoader.s_tempVoice.records) 
		{
			StaticTextLoader.s_tempVoiceDic.Add (record.id, record);
		}
	}

	public static s_temp_voice.Record GetVoice(int _voiceId)
	{
		// This overload of the helper returns the value directly, and a null result is treated as
		// a miss.
		s_temp_voice.Record record = NullCheckUtil.GetDataFromDictionary<int, s_temp_voice.Record> (s_tempVoiceDic, _voiceId);

		if ( record == null)
		{
			// A miss returns a new default record rather than null.
			return new s_temp_voice.Record();
		}

		return record;
	}

	private static s_unit_voice mUnitVoice = null;

	public static s_unit_voice s_unitVoice
	{
		get
		{
			return StaticTextLoader.mUnitVoice;
		}
		private set
		{
			StaticTextLoader.mUnitVoice = value;
		}
	}

	private static System.Collections.Generic.Dictionary<int, s_unit_voice.Record> mUnitVoiceDic = null;

	public static System.Collections.Generic.Dictionary<int, s_unit_voice.Record> s_unitVoiceDic
	{
		get
		{
			return StaticTextLoader.mUnitVoiceDic;
		}
		private set
		{
			StaticTextLoader.mUnitVoiceDic = value;
		}
	}


	private static IEnumerator Init_s_unit_voice()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_unit_voice> que = new ResourceManager.ResourceLoadQue<s_unit_voice>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_unit_voice",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}


	private static void SetData(s_unit_voice _data)
	{
		StaticTextLoader.s_unitVoice = _data;
		// Same replace-per-load pattern as the temporary voice dictionary; a duplicate id makes
		// Add throw.
		StaticTextLoader.s_unitVoiceDic = new Dictionary<int, s_unit_voice.Record> ();
		foreach (s_unit_voice.Record record in StaticTextLoader.s_unitVoice.records) 
		{
			StaticTextLoader.s_unitVoiceDic.Add (record.id, record);
		}
	}

	public static s_unit_voice.Record GetUnitVoice(int _voiceId)
	{
		// A miss or an unloaded dictionary both go through the helper with the same null-handling
		// as GetVoice.
		s_unit_voice.Record record = NullCheckUtil.GetDataFromDictionary<int, s_unit_voice.Record> (s_unitVoiceDic, _voiceId);

		if ( record == null)
		{
			return new s_unit_voice.Record();
		}

		return record;
	}

	private static s_unit_other_voice mUnitOtherVoice = null;

	public static s_unit_other_voice s_unitOtherVoice
	{
		get
		{
			return StaticTextLoader.mUnitOtherVoice;
		}
		private set
		{
			StaticTextLoader.mUnitOtherVoice = value;
		}
	}


	private static IEnumerator Init_s_unit_other_voice()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_unit_other_voice> que = new ResourceManager.ResourceLoadQue<s_unit_other_voice>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_unit_other_voice",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}


	private static void SetData(s_unit_other_voice _data)
	{
		// No index is built; the two lookups below scan the table on every call.
		StaticTextLoader.s_unitOtherVoice = _data;
	}

	public static List<s_unit_other_voice.Record> GetUnitOtherVoices(int _unitId)
	{
		// A new list per call holds every record whose id equals the unit id, in table order; an
		// unknown unit gives an empty list.
		List<s_unit_other_voice.Record> list = new List<s_unit_other_voice.Record>();
		foreach (var record in s_unitOtherVoice.records) 
		{
			if (record.id == _unitId) 
			{
				list.Add (record);
			}
		}
		return list;
	}

	public static s_unit_other_voice.Record GetUnitOtherVoice(int _unitId, int _voice_index)
	{
		List<s_unit_other_voice.Record> list = GetUnitOtherVoices(_unitId);
		// Builds the whole list for the unit first, then returns the first record with the
		// requested index, or null if none has it.
		foreach (var record in list) 
		{
			if (record.index == _voice_index) 
			{
				return record;
			}
		}
		return null;
	}

	private static s_job_voice mJobVoice = null;

	public static s_job_voice s_jobVoice
	{
		get
		{
			return StaticTextLoader.mJobVoice;
		}
		private set
		{
			StaticTextLoader.mJobVoice = value;
		}
	}

	private static System.Collections.Generic.Dictionary<int, s_job_voice.Record> mJobVoiceDic = null;

	public static System.Collections.Generic.Dictionary<int, s_job_voice.Record> s_jobVoiceDic
	{
		get
		{
			return StaticTextLoader.mJobVoiceDic;
		}
		private set
		{
			StaticTextLoader.mJobVoiceDic = value;
		}
	}


	private static IEnumerator Init_s_job_voice()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_job_voice> que = new ResourceManager.ResourceLoadQue<s_job_voice>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_job_voice",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}


	private static void SetData(s_job_voice _data)
	{
		StaticTextLoader.s_jobVoice = _data;
		// Same replace-per-load pattern as the other voice dictionaries, keyed by record id.
		StaticTextLoader.s_jobVoiceDic = new Dictionary<int, s_job_voice.Record> ();
		foreach (s_job_voice.Record record in StaticTextLoader.s_jobVoice.records) 
		{
			StaticTextLoader.s_jobVoiceDic.Add (record.id, record);
		}
	}

	public static s_job_voice.Record GetJobVoice(int _voiceId)
	{
		s_job_voice.Record record = NullCheckUtil.GetDataFromDictionary<int, s_job_voice.Record> (s_jobVoiceDic, _voiceId);

		if ( record == null)
		{
			return new s_job_voice.Record();
		}

		return record;
	}


	//=======================================================================
	//	BGMデータ
	//=======================================================================

	private static s_intro_bgm mIntroBgm = null;

	public static s_intro_bgm s_introBgm
	{
		get
		{
			return StaticTextLoader.mIntroBgm;
		}
		private set
		{
			StaticTextLoader.mIntroBgm = value;
		}
	}

	private static IEnumerator Init_s_intro_bgm()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_intro_bgm> que = new ResourceManager.ResourceLoadQue<s_intro_bgm>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_intro_bgm",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}


	private static void SetData(s_intro_bgm _data)
	{
		StaticTextLoader.s_introBgm = _data;
	}

	public static s_intro_bgm.Record GetBgmData(int id)
	{
		// Assumes the BGM table is loaded; returns the first record with this id, or null.
		var records = StaticTextLoader.s_introBgm.records;
		foreach(var item in records)
		{
			if(item.id == id)
			{
				return item;
			}
		}
		return null;
	}

	//=======================================================================
	//	SEデータ
	//=======================================================================

	private static s_se_info mSeInfo = null;

	public static s_se_info s_seInfo
	{
		get
		{
			return StaticTextLoader.mSeInfo;
		}
		private set
		{
			StaticTextLoader.mSeInfo = value;
		}
	}

	private static IEnumerator Init_s_se_info()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_se_info> que = new ResourceManager.ResourceLoadQue<s_se_info>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_se_info",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}


	private static void SetData(s_se_info _data)
	{
		StaticTextLoader.s_seInfo = _data;
	}

	public static s_se_info.Record GetSeData(int id)
	{
		// A linear scan of the SE table, stopping at the first matching id; an unknown id gives
		// null.
		var records = StaticTextLoader.s_seInfo.records;
		foreach(var item in records)
		{
			if(item.id == id)
			{
				return item;
			}
		}
		return null;
	}

	public static List<s_se_info.Record> GetSeTypeData(SoundManager.SE_TYPE type)
	{
		var list = new List<s_se_info.Record>();

		var records = StaticTextLoader.s_seInfo.records;
		foreach(var item in records)
		{
			// The enum is compared through its integer value, so the table's se_type column must
			// store that integer.
			if(item.se_type == (int)type)
			{
				list.Add(item);
			}
		}
		return list;
	}

	//=======================================================================
	//	個別リアクションSEデータ
	//=======================================================================

	private static s_common_anim_se_info mCommonAnimSeInfo = null;

	public static s_common_anim_se_info s_commonAnimSeInfo
	{
		get
		{
			return StaticTextLoader.mCommonAnimSeInfo;
		}
		private set
		{
			StaticTextLoader.mCommonAnimSeInfo = value;
		}
	}

	private static IEnumerator Init_s_common_anim_se_info()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_common_anim_se_info> que = new ResourceManager.ResourceLoadQue<s_common_anim_se_info>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_common_anim_se_info",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}


	private static void SetData(s_common_anim_se_info _data)
	{
		StaticTextLoader.s_commonAnimSeInfo = _data;
	}

	public static List<s_common_anim_se_info.Record> GetCommonAnimSeInfos(int id)
	{
		var list = new List<s_common_anim_se_info.Record>();

		// Collects every record whose unit_id equals the argument, in table order; no match gives
		// an empty list, not null.
		var records = StaticTextLoader.s_commonAnimSeInfo.records;
		foreach(var item in records)
		{
			if(item.unit_id == id)
			{
				list.Add(item);
			}
		}
		return list;
	}

	//=======================================================================
	//	個別リアクションSEデータ
	//=======================================================================

	private static s_personal_anim_se_info mPersonalAnimSeInfo = null;

	public static s_personal_anim_se_info s_personalAnimSeInfo
	{
		get
		{
			return StaticTextLoader.mPersonalAnimSeInfo;
		}
		private set
		{
			StaticTextLoader.mPersonalAnimSeInfo = value;
		}
	}

	private static IEnumerator Init_s_personal_anim_se_info()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_personal_anim_se_info> que = new ResourceManager.ResourceLoadQue<s_personal_anim_se_info>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_personal_anim_se_info",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}


	private static void SetData(s_personal_anim_se_info _data)
	{
		StaticTextLoader.s_personalAnimSeInfo = _data;
	}

	public static List<s_personal_anim_se_info.Record> GetPersonalAnimSeInfos(int id)
	{
		var list = new List<s_personal_anim_se_info.Record>();

		// Same scan as the common reaction table but over the personal one, so a unit can have
		// records in both.
		var records = StaticTextLoader.s_personalAnimSeInfo.records;
		foreach(var item in records)
		{
			if(item.unit_id == id)
			{
				list.Add(item);
			}
		}
		return list;
	}

	//=======================================================================
	//	マンガSEデータ
	//=======================================================================

	private static s_manga_sound_info mMangaSoundInfo = null;

	public static s_manga_sound_info s_mangaSoundInfo
	{
		get
		{
			return StaticTextLoader.mMangaSoundInfo;
		}
		private set
		{
			StaticTextLoader.mMangaSoundInfo = value;
		}
	}

	private static IEnumerator Init_s_manga_sound_info()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_manga_sound_info> que = new ResourceManager.ResourceLoadQue<s_manga_sound_info>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_manga_sound_info",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}


	private static void SetData(s_manga_sound_info _data)
	{
		StaticTextLoader.s_mangaSoundInfo = _data;
	}

	public static List<s_manga_sound_info.Record> GetMangaSeInfos(int id)
	{
		var list = new List<s_manga_sound_info.Record>();

		// Filters on manga_id; the result may be empty but is never null.
		var records = StaticTextLoader.s_mangaSoundInfo.records;
		foreach(var item in records)
		{
			if(item.manga_id == id)
			{
				list.Add(item);
			}
		}
		return list;
	}

	//=======================================================================
	//	BOSS音流用データ
	//=======================================================================

	private static s_use_same_sound_boss_info mUseSameSoundBossInfo = null;

	public static s_use_same_sound_boss_info s_useSameSoundBossInfo
	{
		get
		{
			return StaticTextLoader.mUseSameSoundBossInfo;
		}
		private set
		{
			StaticTextLoader.mUseSameSoundBossInfo = value;
		}
	}

	private static IEnumerator Init_s_use_same_sound_boss_info()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_use_same_sound_boss_info> que = new ResourceManager.ResourceLoadQue<s_use_same_sound_boss_info>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_use_same_sound_boss_info",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}


	private static void SetData(s_use_same_sound_boss_info _data)
	{
		StaticTextLoader.s_useSameSoundBossInfo = _data;
	}

	public static int GetSameSoundBossInfo(int unit_id)
	{

		// Returns base_unit_id from the first record whose unit_id matches.
		var records = StaticTextLoader.s_useSameSoundBossInfo.records;
		foreach(var item in records)
		{
			if(item.unit_id == unit_id)
			{
				return item.base_unit_id;
			}
		}
		// Zero is returned when the unit has no entry, so callers need to treat 0 as "no shared
		// sound".
		return 0;
	}

	//=======================================================================
	//	ギュ〜デフ゛ォイスデータ
	//=======================================================================

	private static s_gyude_voice_unit mGyudeVoiceUnit = null;

	public static s_gyude_voice_unit s_GyudeVoiceUnit
	{
		get
		{
			return StaticTextLoader.mGyudeVoiceUnit;
		}
		private set
		{
			StaticTextLoader.mGyudeVoiceUnit = value;
		}
	}


	private static IEnumerator Init_s_gyude_voice_unit()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_gyude_voice_unit> que = new ResourceManager.ResourceLoadQue<s_gyude_voice_unit>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_gyude_voice_unit",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}
	}




	private static void SetData ( s_gyude_voice_unit _data )
	{
		StaticTextLoader.s_GyudeVoiceUnit = _data;
    }

	//ギュ検索
	public static bool IsGyude(int unit_id)
	{
		// True if any record names this unit; the first match ends the scan.
		var records = StaticTextLoader.s_GyudeVoiceUnit.records;
		foreach(var item in records)
		{
			if(item.unit_id == unit_id)
			{
				return true;
			}
		}
		return false;
	}



	private static s_gyude_voice_job mGyudeVoiceJob = null;

	public static s_gyude_voice_job s_GyudeVoiceJob
	{
		get
		{
			return StaticTextLoader.mGyudeVoiceJob;
		}
		private set
		{
			StaticTextLoader.mGyudeVoiceJob = value;
		}
	}


	private static IEnumerator Init_s_gyude_voice_job()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_gyude_voice_job> que = new ResourceManager.ResourceLoadQue<s_gyude_voice_job>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_gyude_voice_job",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}
	}




	private static void SetData ( s_gyude_voice_job _data )
	{
		StaticTextLoader.s_GyudeVoiceJob = _data;
	}

	//ギュ検索
	public static bool IsGyudeJob(int job_id)
	{
		// Same membership test as IsGyude but against job ids in the job table.
		var records = StaticTextLoader.s_GyudeVoiceJob.records;
		foreach(var item in records)
		{
			if(item.job_id == job_id)
			{
				return true;
			}
		}
		return false;
	}

	//=======================================================================
	//	ボイスデータ
	//=======================================================================

	private static s_item_voice mItemVoice = null;

	public static s_item_voice s_ItemVoice
	{
		get
		{
			return StaticTextLoader.mItemVoice;
		}
		private set
		{
			StaticTextLoader.mItemVoice = value;
		}
	}


	private static IEnumerator Init_s_item_voice()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_item_voice> que = new ResourceManager.ResourceLoadQue<s_item_voice>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_item_voice",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}
	}


	private static void SetData(s_item_voice _data)
	{
		StaticTextLoader.s_ItemVoice = _data;
	}

	public static List<string> GetAllItemVoices()
	{
		List<string> list = new List<string>();
		// Collects voice names from every record, so a name shared by two items appears twice.
		foreach (var item in s_ItemVoice.records)
		{
			if (!StringUtil.IsNullOrEmptyOrWhiteSpace(item.voice1))
			{
				list.Add(item.voice1);
				// Each non-blank voice is listed twice, plain and with "_gyude" appended: "v_a"
				// gives "v_a" and "v_a_gyude".
				list.Add(item.voice1 + "_gyude");
			}
			if (!StringUtil.IsNullOrEmptyOrWhiteSpace(item.voice2))
			{
				list.Add(item.voice2);
				list.Add(item.voice2 + "_gyude");
			}
			if (!StringUtil.IsNullOrEmptyOrWhiteSpace(item.voice3))
			{
				list.Add(item.voice3);
				list.Add(item.voice3 + "_gyude");
			}
		}
		return list;
	}

	public static List<string> GetItemVoices(int item_id, bool is_gyude)
	{
		List<string> list = new List<string>();
		foreach (var item in s_ItemVoice.records)
		{
			if (item.item_id == item_id)
			{
				// The suffix is chosen once and applied to all three voice columns of the matching
				// record.
				string gyude = string.Empty;
				if(is_gyude)
				{
					gyude = "_gyude";
				}

				// Blank columns are skipped, so a record with only voice2 set gives a one-element
				// list.
				if (!StringUtil.IsNullOrEmptyOrWhiteSpace(item.voice1))
				{
					list.Add(item.voice1 + gyude);
				}

				if (!StringUtil.IsNullOrEmptyOrWhiteSpace(item.voice2))
				{
					list.Add(item.voice2 + gyude);
				}

				if (!StringUtil.IsNullOrEmptyOrWhiteSpace(item.voice3))
				{
					list.Add(item.voice3 + gyude);
				}
				// Only the first record with this item id is used; later records for the same item
				// are ignored.
				break;
			}
		}
		return list;
	}

	public static bool IsNoEffOnField(int item_id)
	{
		foreach (var item in s_ItemVoice.records)
		{
			if (item.item_id == item_id)
			{
				// Only the value 1 counts as true; 2 or -1 give false just like 0.
				return item.no_eff_on_field == 1;
			}
		}
		return false;
	}

	public static bool IsItemVoice(string voice_name)
	{
		foreach (var item in s_ItemVoice.records)
		{
			// Matching is exact string equality against each of the three columns; the "_gyude"
			// forms are not matched here.
			if (item.voice1 == voice_name)
			{
				return true;
			}	
			if (item.voice2 == voice_name)
			{
				return true;
			}	
			if (item.voice3 == voice_name)
			{
				return true;
			}	
		}
		return false;
	}



	//=======================================================================
	//	敵データ
	//=======================================================================

	private static s_enemy_text mEnemyText = null;

	public static s_enemy_text s_EnemyText
	{
		get
		{
			return StaticTextLoader.mEnemyText;
		}
		private set
		{
			StaticTextLoader.mEnemyText = value;
		}
	}

	private static System.Collections.Generic.Dictionary<int, s_enemy_text.Record> mEnemyTextDic = new System.Collections.Generic.Dictionary<int, s_enemy_text.Record>();

	public static System.Collections.Generic.Dictionary<int, s_enemy_text.Record> s_EnemyTextDic
	{
		get
		{
			return StaticTextLoader.mEnemyTextDic;
		}
		private set
		{
			StaticTextLoader.mEnemyTextDic = value;
		}
	}


	private static IEnumerator Init_s_enemy_text()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_enemy_text> que = new ResourceManager.ResourceLoadQue<s_enemy_text>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_enemy_text",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}
	}

	private static void SetData(s_enemy_text _data)
	{
		StaticTextLoader.s_EnemyText = _data;

		StaticTextLoader.s_EnemyTextDic.Clear();

		foreach (s_enemy_text.Record record in StaticTextLoader.s_EnemyText.records)
		{
			// Add throws on a duplicate enemy id.
			StaticTextLoader.s_EnemyTextDic.Add(record.id, record);
		}
	}


	public static s_enemy_text.Record GetEnemyText(int _enemyId)
	{
		s_enemy_text.Record record = null;

		bool result = NullCheckUtil.GetDataFromDictionary<int, s_enemy_text.Record>(s_EnemyTextDic, _enemyId, out record);

		if ((result == false) || (record == null))
		{
			return new s_enemy_text.Record();
		}

		return record;
	}

	/// <summary>
	/// 指定した敵IDから anim_id を取得して返す
	/// </summary>
	/// <param name="_enemyIds"></param>
	/// <returns>レコードがない場合は null。 anim_id がない場合は 0、ある場合でも重複がある場合はある</returns>
	public static IEnumerable<int> GetEnemyAnimIds( IEnumerable<int> _enemyIds)
	{
		// The dictionary is created with the class and only cleared, so this null check is a
		// defensive guard.
		if (s_EnemyTextDic == null) return null;

		// Where and Select are deferred, so the query reads the dictionary when it is enumerated,
		// not when this method returns. Unknown ids are skipped, and enemies sharing an anim_id
		// each contribute it, giving repeated values.
		return s_EnemyTextDic
			.Where(_item => _enemyIds.Contains(_item.Key))
			.Select(_item => _item.Value.anim_id);

	}


	//=======================================================================
	//	スキルパラメーター
	//=======================================================================

	private static Dictionary<int, GameData.UnitSkill> mUnitSkill = new Dictionary<int, GameData.UnitSkill>();

	public static Dictionary<int, GameData.UnitSkill> s_mUnitSkill
	{
		get
		{
			return StaticTextLoader.mUnitSkill; 
		}
	}

	/// <summary>
	/// データを初期化する
	/// </summary>
	private static IEnumerator Init_s_skill_param()
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_skill_param> que = new ResourceManager.ResourceLoadQue<s_skill_param>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_skill_param",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load(que);

		while (!que.isDone)
		{
			yield return null;
		}

	}

	/// <summary>
	/// データを初期化する
	/// </summary>
	private static void SetData(s_skill_param _data)
	{
		// Rebuilt in place from scratch on each load; the dictionary object itself is kept.
		mUnitSkill.Clear();

		foreach (var record in _data.records)
		{
			// A duplicate skill id is logged and skipped, so the first record wins; the area and
			// stage loaders let the last one win instead.
			if (mUnitSkill.ContainsKey(record.id))
			{
				Debug.LogError("同一IDのスキルが複数存在しています。");
				continue;
			}

			GameData.UnitSkill info = new GameData.UnitSkill();

			info.id = record.id;
			// A null name becomes an empty string; description and voice paths are copied as they
			// are.
			info.name = record.name == null ? string.Empty : record.name;
			// Integer columns are cast straight to enums; C# does not check that the value is a
			// defined member.
			info.skillType = (GameClass.eSkillType)record.skill_type;
			info.skillEffectType = (GameClass.eSkillEffectType)record.effect_type;
			info.target = (GameClass.eTarget)record.target;
			info.buffType = (GameClass.eBuffType)record.buff_type;
			info.typeCategory = (GameClass.eTypeSkillCategory)record.type_category;
			info.damage = record.damage;
			info.buffValue = record.buff_value;
			info.buffSec = record.buff_sec;
			// Becomes a fixed-length array of cost values; see ParseSkillCost.
			info.skillCost = ParseSkillCost(record.skill_cost);
			// Becomes a list of start times; see ParseSKillAdaptions.
			info.adaptationStartMs = ParseSKillAdaptions(record.adaptation_start_ms);
			info.effectId = record.effect_id;
			info.description = record.description;
			info.startVoicePath = record.start_voice_path;
			info.startVoicePath2 = record.start_voice_path2;

			mUnitSkill.Add(record.id, info);
		}
	}

	/// <summary>
	/// 発動開始時間をスキルスロット最大数の配列へ
	/// </summary>
	/// <param name="_str"></param>
	private static int[] ParseSKillAdaptions(string _str)
	{
		//配列数がスキルの数
		if (StringUtil.IsNullOrEmptyOrWhiteSpace(_str)) return new int[] { 0 };

		// Positions are not kept: invalid or blank entries are dropped, and the remaining values
		// close up.
		List<int> list = new List<int>();
		string[] texts = _str.Split(',');
		foreach (var text in texts)
		{
			if (StringUtil.IsNullOrEmptyOrWhiteSpace(text)) continue;
			int num = 0;
			// int.TryParse allows surrounding whitespace, so "100, 250" parses both values; "100,
			// ,abc,250" also gives [100, 250].
			var result = int.TryParse(text, out num);
			if (result == false) continue;

			list.Add(num);
		}

		// If nothing parsed, a single 0 is returned, matching the blank-string case, so the result
		// always has at least one element.
		if (list.Count <= 0) list.Add(0);
		return list.ToArray();
	}

	/// <summary>
	/// スキルのコスト設定を配列として返します
	/// </summary>
	/// <param name="_str"></param>
	private static int[] ParseSkillCost(string _str)
	{
		// The array length equals the number of values defined in eSkillCostKey, so adding a key
		// lengthens every cost array.
		var tmp = System.Enum.GetValues(typeof(GameClass.eSkillCostKey));
		int MAX_COST = tmp.Length;

		// Slots with no valid entry stay 0; a blank string returns all zeros.
		int[] defaultArray = new int[MAX_COST];

		if (StringUtil.IsNullOrEmptyOrWhiteSpace(_str)) return defaultArray;

		string[] texts = _str.Split(',');
		int index = 0;
		foreach (var text in texts) 
		{
			index++;
			// Each entry keeps its position even when skipped. If eSkillCostKey had three values,
			// "5,,x,7" would give [5, 0, 0]: the blank and the non-number leave zeros and "7" at
			// index 3 stops the loop.
			int addIndex = index - 1;

			if (addIndex >= MAX_COST){ break;}
			if (StringUtil.IsNullOrEmptyOrWhiteSpace(text)){ continue;}

			int num = 0;
			var result = int.TryParse (text, out num);
			if (result == false) 
			{ 
				continue;
			}

			defaultArray [addIndex] = num;
		}

		return defaultArray;
	}

	/// <summary>
	/// 指定したスキルのIDの設定内容を返します
	/// </summary>
	/// <param name="_skillId"></param>
	public static GameData.UnitSkill GetUnitSkill(int _skillId)
	{
		GameData.UnitSkill record = null;

		bool result = NullCheckUtil.GetDataFromDictionary<int, GameData.UnitSkill>(s_mUnitSkill, _skillId, out record);

		// Unlike most lookups here, a missing skill returns null, so callers must check it.
		if (result == false)
		{
			return null;
		}

		return record;
	}

	/// <summary>
	/// 【ローカライズ】アイテム・武器・ユニット名・説明を取得
	/// </summary>
	/// <param name="_type"></param>
	/// <param name="_id"></param>
	/// <param name="_count"></param>
	/// <param name="_name"></param>
	/// <param name="_description"></param>
	public static void GetAssetNameAndDescription(	GameClass.eAssetType _type
												    , int _id
                                                    , int _count
												    , out string _name, out string _description)
	{
		// Both outputs start empty, so asset types without a case come back with empty strings.
		_name = string.Empty;
		_description = string.Empty;

		switch (_type)
		{
			case GameClass.eAssetType.Job:

				var job_text = GetJobText(_id);

				_name = job_text.name;
				_description = job_text.description;

				break;

			case GameClass.eAssetType.Unit:

				var unit_text = GetUnitText(_id);

				_name = unit_text.name;
				_description = unit_text.description;
     
				break;

			case GameClass.eAssetType.Money:
			case GameClass.eAssetType.GoldEgg:
			case GameClass.eAssetType.Item:
            case GameClass.eAssetType.SilverEgg:
                // The asset type and id are mapped to an item-table id first, so money and eggs
                // are read from the item text table.
                int itemId = Constants.GetSystemItemId(_type, _id);
				var text = GetItemText(itemId);

                _name = text.name == null ? string.Empty : text.name;
                // The item name is used as a format string with the count as its first argument: a
                // name "{0} coins" with count 50 becomes "50 coins".
                _name =  string.Format(_name, _count);
                _description = text.description;
                break;

			default:

                // Any other asset type leaves both outputs empty.
                break;
		}
	}



	//=======================================================================
	//	バトルエフェクトパラメーター
	//=======================================================================

	private static s_battle_eff_param mBattleEffParam = null;

	public static s_battle_eff_param s_BattleEffParam
	{
		get
		{
			return StaticTextLoader.mBattleEffParam;
		}
		private set
		{
			StaticTextLoader.mBattleEffParam = value;
		}
	}

	private static System.Collections.Generic.Dictionary<int, s_battle_eff_param.Record> mBattleEffParamDic = new System.Collections.Generic.Dictionary<int, s_battle_eff_param.Record>();

	public static System.Collections.Generic.Dictionary<int, s_battle_eff_param.Record> s_BattleEffParamDic
	{
		get
		{
			return StaticTextLoader.mBattleEffParamDic;
		}
		private set
		{
			StaticTextLoader.mBattleEffParamDic = value;
		}
	}


	private static IEnumerator Init_s_battle_eff_param( )
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_battle_eff_param> que = new ResourceManager.ResourceLoadQue<s_battle_eff_param>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_battle_eff_param",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load( que );

		while( !que.isDone )
		{
			yield return null;
		}
	}


	private static void SetData ( s_battle_eff_param _data )
	{
		StaticTextLoader.s_BattleEffParam = _data;

		// Cleared and refilled in place; a duplicate effect id makes Add throw.
		StaticTextLoader.s_BattleEffParamDic.Clear();

		foreach( s_battle_eff_param.Record record in StaticTextLoader.s_BattleEffParam.records )
		{
			StaticTextLoader.s_BattleEffParamDic.Add( record.id, record );
		}
	}


	public static s_battle_eff_param.Record GetBattleEffParam( int _effId )
	{
		s_battle_eff_param.Record record = null;

		bool result = NullCheckUtil.GetDataFromDictionary<int, s_battle_eff_param.Record> (s_BattleEffParamDic, _effId, out record);

		if( ( result == false ) || ( record == null ) )
		{
			// A miss returns a new default record rather than null.
			return new s_battle_eff_param.Record();
		}

		return record;
	}



	//=======================================================================
	//	マップエフェクトパラメーター
	//=======================================================================

	private static s_field_eff_param mFieldEffParam = null;

	public static s_field_eff_param s_FieldEffParam
	{
		get
		{
			return StaticTextLoader.mFieldEffParam;
		}
		private set
		{
			StaticTextLoader.mFieldEffParam = value;
		}
	}

	private static System.Collections.Generic.Dictionary<int, s_field_eff_param.Record> mFieldEffParamDic = new System.Collections.Generic.Dictionary<int, s_field_eff_param.Record>();

	public static System.Collections.Generic.Dictionary<int, s_field_eff_param.Record> s_FieldEffParamDic
	{
		get
		{
			return StaticTextLoader.mFieldEffParamDic;
		}
		private set
		{
			StaticTextLoader.mFieldEffParamDic = value;
		}
	}


	private static IEnumerator Init_s_field_eff_param( )
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_field_eff_param> que = new ResourceManager.ResourceLoadQue<s_field_eff_param>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
			"s_field_eff_param",
			StaticTextLoader.SetData);

		Singleton<ResourceManager>.Instance.Load( que );

		while( !que.isDone )
		{
			yield return null;
		}
	}


	private static void SetData ( s_field_eff_param _data )
	{
		StaticTextLoader.s_FieldEffParam = _data;

		// Same clear-and-fill as the battle effect dictionary, keyed by the field effect id.
		StaticTextLoader.s_FieldEffParamDic.Clear();

		foreach( s_field_eff_param.Record record in StaticTextLoader.s_FieldEffParam.records )
		{
			StaticTextLoader.s_FieldEffParamDic.Add( record.id, record );
		}
	}


	public static s_field_eff_param.Record GetFieldEffParam( int _effId )
	{
		s_field_eff_param.Record record = null;

		bool result = NullCheckUtil.GetDataFromDictionary<int, s_field_eff_param.Record> (s_FieldEffParamDic, _effId, out record);

		if( ( result == false ) || ( record == null ) )
		{
			// A miss returns a new default record each time.
			return new s_field_eff_param.Record();
		}

		return record;
	}



	//=======================================================================
	//	トーカー設定
	//=======================================================================

	private static s_talker_data mTalkerData = null;

	public static s_talker_data s_TalkerData
	{
		get
		{
			return StaticTextLoader.mTalkerData;
		}
		private set
		{
			StaticTextLoader.mTalkerData = value;
		}
	}

	private static System.Collections.Generic.Dictionary<int, s_talker_data.Record> mTalkerDataDic = new System.Collections.Generic.Dictionary<int, s_talker_data.Record>();

	public static System.Collections.Generic.Dictionary<int, s_talker_data.Record> s_TalkerDataDic
	{
		get
		{
			return StaticTextLoader.mTalkerDataDic;
		}
		private set
		{
			StaticTextLoader.mTalkerDataDic = value;
		}
	}


	private static IEnumerator Init_s_talker_data( )
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_talker_data> que = new ResourceManager.ResourceLoadQue<s_talker_data>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH
			, "s_talker_data"
			, StaticTextLoader.SetData
		);

		Singleton<ResourceManager>.Instance.Load( que );

		while( !que.isDone )
		{
			yield return null;
		}
	}


	private static void SetData ( s_talker_data _data )
	{
		StaticTextLoader.s_TalkerData = _data;

		StaticTextLoader.s_TalkerDataDic.Clear();

		foreach( s_talker_data.Record record in StaticTextLoader.s_TalkerData.records )
		{
			// Keyed by talker_id rather than an id column; a duplicate talker_id makes Add throw.
			StaticTextLoader.s_TalkerDataDic.Add( record.talker_id, record );
		}
	}


	public static s_talker_data.Record GetTalkerData( int _talkerId )
	{
		s_talker_data.Record record = null;

		bool result = NullCheckUtil.GetDataFromDictionary<int, s_talker_data.Record> (s_TalkerDataDic, _talkerId, out record);

		if( ( result == false ) || ( record == null ) )
		{
			return new s_talker_data.Record();
		}

		return record;
	}



	//=======================================================================
	//	アドベンチャーイベントトリガー設定
	//=======================================================================

	private static s_adv_event_trigger s_mAdvEventTrigger = null;

	public static s_adv_event_trigger AdvEventTrigger
	{
		get
		{
			return StaticTextLoader.s_mAdvEventTrigger;
		}
		private set
		{
			StaticTextLoader.s_mAdvEventTrigger = value;
		}
	}

	private static List<AdventureEventTrigger> mADVEventTriggerDataList = null;

	public static List<AdventureEventTrigger> AdvEventTriggerDataList
	{
		get
		{
			return StaticTextLoader.mADVEventTriggerDataList;
		}
		private set
		{
			StaticTextLoader.mADVEventTriggerDataList = value;
		}
	}


	private static IEnumerator Init_s_adv_event_trigger( )
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_adv_event_trigger> que = new ResourceManager.ResourceLoadQue<s_adv_event_trigger>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH
			, "s_adv_event_trigger"
			, StaticTextLoader.SetData
		);

		Singleton<ResourceManager>.Instance.Load( que );

		while( !que.isDone )
		{
			yield return null;
		}
	}


	private static void SetData ( s_adv_event_trigger _data )
	{
		AdvEventTrigger = _data;

		// The list is replaced before the null check, so with no records it ends up empty, not
		// null.
		AdvEventTriggerDataList = new List<AdventureEventTrigger> ();
		
		if( _data.records == null ) return;

		// AdventureEventTrigger はゲーム専用固有クラスなので、直接参照的にしておく
		foreach (s_adv_event_trigger.Record item in _data.records) 
		{
			// Each record becomes an AdventureEventTrigger; field_id is turned into its decimal
			// string and is_enable above 0 means enabled.
			AdvEventTriggerDataList.Add (
				new AdventureEventTrigger()
				{
					fieldName = item.field_id.ToString(),
					triggerID = item.trigger_id,
					eventID = item.event_id,
					boxID = item.box_id,
					isEnabled = ( item.is_enable > 0 ),
                    triggerType = (AdventureEventTrigger.eTriggerType)item.trigger_type,
					flagCheckTarget = item.is_trigger_flag_on,
					flag_view_CheckTarget = item.is_view_flag_on,
					posXOffsetView = item.pos_x_offset_view,
					posYOffsetView = item.pos_y_offset_view
				}
			);
		}
	}



	//=======================================================================
	//	アドベンチャーイベント設定
	//=======================================================================

	private static s_adv_event_data mADVEventData = null;

	public static s_adv_event_data s_ADVEventData
	{
		get
		{
			return mADVEventData;
		}
		private set
		{
			StaticTextLoader.mADVEventData = value;
		}
	}

	private static List<AdventureEventData> mADVEventDataList = null;

	public static List<AdventureEventData> s_ADVEventDataList
	{
		get
		{
			return StaticTextLoader.mADVEventDataList;
		}
		private set
		{
			StaticTextLoader.mADVEventDataList = value;
		}
	}


	private static IEnumerator Init_s_adv_event_data( )
	{
		//データのロードを行う
		ResourceManager.ResourceLoadQue<s_adv_event_data> que = new ResourceManager.ResourceLoadQue<s_adv_event_data>(
			StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH
			, "s_adv_event_data"
			, StaticTextLoader.SetData
		);

		Singleton<ResourceManager>.Instance.Load( que );

		while( !que.isDone )
		{
			yield return null;
		}
	}


	private static void SetData ( s_adv_event_data _data )
	{
		s_ADVEventData = _data;

		// As with triggers, the list exists even when the table has no records.
		s_ADVEventDataList = new List<AdventureEventData>();
		if (_data.records == null) return;
		// AdventureEventData はゲーム専用固有クラスなので、直接参照的にしておく
		foreach (s_adv_event_data.Record item in _data.records)
		{
			// Each option list always holds four entries; message ids are copied as they are and
			// blank texts become empty strings.
			s_ADVEventDataList.Add(
				new AdventureEventData()
				{
					eventID = item.event_id,
					messageID = item.message_id,
                    processType = (AdventureEventData.eProcessType)item.event_type,
					talkerId = item.talker_id,
					message = item.message,
					flagCheckTarget = item.flag_check,
					setFlagTarget = StringUtil.IsNullOrEmptyOrWhiteSpace(item.set_flag_target) ? string.Empty : item.set_flag_target,
					setFlagValue = ( item.set_flag > 0 ),
					waitSec = item.wait_sec,
					selectReturns = new List<int>() { item.select_msg_id_1, item.select_msg_id_2, item.select_msg_id_3, item.select_msg_id_4 },
					selectMessages = new List<string>()
					{
						StringUtil.IsNullOrEmptyOrWhiteSpace(item.select_msg_1) ? string.Empty : item.select_msg_1 ,
						StringUtil.IsNullOrEmptyOrWhiteSpace(item.select_msg_2) ? string.Empty : item.select_msg_2 ,
						StringUtil.IsNullOrEmptyOrWhiteSpace(item.select_msg_3) ? string.Empty : item.select_msg_3 ,
						StringUtil.IsNullOrEmptyOrWhiteSpace(item.select_msg_4) ? string.Empty : item.select_msg_4
					}
				}
			);
		}
	}

    //=======================================================================
    //	マンガ
    //=======================================================================

    private static s_manga mManga = null;

    public static s_manga s_Manga
    {
        get
        {
            return StaticTextLoader.mManga;
        }
        private set
        {
            StaticTextLoader.mManga = value;
        }
    }

    private static IEnumerator Init_s_manga()
    {
        //データのロードを行う
        ResourceManager.ResourceLoadQue<s_manga> que = new ResourceManager.ResourceLoadQue<s_manga>(
                StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH
                , "s_manga"
                , StaticTextLoader.SetData
            );

        Singleton<ResourceManager>.Instance.Load(que);

        while (!que.isDone)
        {
            yield return null;
        }
    }


    private static void SetData(s_manga _data)
    {
        StaticTextLoader.s_Manga = _data;
    }

    public static s_manga.Record GetMangaData(int _id)
    {
        // An unloaded table and an empty record list both return null.
        if (s_Manga == null)
        {
            return null;
        }
        if (NullCheckUtil.IsNullOrEmpty_Collection( s_Manga.records ))
        {
            return null;
        }

        // Returns the first record with this id, or null.
        return s_Manga.records.FirstOrDefault(_item => { return _item.id == _id; });
    }

    public static s_manga.Record GetMangaData(string _key)
    {
        if (s_Manga == null)
        {
            return null;
        }
        if (NullCheckUtil.IsNullOrEmpty_Collection(s_Manga.records))
        {
            return null;
        }

        // Key matching is exact and case-sensitive; the first match wins.
        return s_Manga.records.FirstOrDefault(_item => { return _item.key == _key; });
    }
    public static List<string> GetMangaPageNames(this s_manga.Record _record)
    {
        if (_record == null)
        {
            return new List<string>();
        }
        if (StringUtil.IsNullOrEmptyOrWhiteSpace(_record.page_names))
        {
            return new List<string>();
        }

        // Entries are not trimmed: "p1, p2" gives "p1" and " p2" with its leading space.
        string[] pageStrings = _record.page_names.Split(',');

        List<string> pageList = new List<string>();

        foreach ( var pageString in pageStrings)
        {
            // Blank entries such as the middle of "p1,,p2" are dropped, so the list holds only
            // real page names.
            if (StringUtil.IsNullOrEmptyOrWhiteSpace(pageString)) continue;

            pageList.Add(pageString);
        }

        return pageList;
    }

    //=======================================================================
    //	バトルドロップ
    //=======================================================================

    private static System.Collections.Generic.Dictionary<int, BattleDrop> mBattleDropDic = new Dictionary<int, BattleDrop>();

    public static System.Collections.Generic.Dictionary<int, BattleDrop> s_battleDropDic
    {
        get
        {
            return StaticTextLoader.mBattleDropDic;
        }
    }

    private static IEnumerator Init_s_battle_drop()
    {
        ResourceManager.ResourceLoadQue<s_battle_drop> que = new ResourceManager.ResourceLoadQue<s_battle_drop>(
            ASSET_BUNDLE_DEFAULT_DATA_PATH,
            "s_battle_drop",
            SetData
        );

        Singleton<ResourceManager>.Instance.Load(que);

        while (!que.isDone)
        {
            yield return null;
        }
    }

    private static void SetData(s_battle_drop _data)
    {
        // Cleared before the null check, so a null table leaves the dictionary empty rather than
        // stale.
        s_battleDropDic.Clear();

        if (_data == null || _data.records == null) return;

        foreach (var record in _data.records)
        {
            // Each record is wrapped in a new BattleDrop before being stored under its id.
            NullCheckUtil.AddOrUpdateDictionary(s_battleDropDic, record.id, new BattleDrop(record));
        }
    }

    public static BattleDrop DEFAULT_BATTLE_DROP = default(BattleDrop);

    public static BattleDrop GetBattleDropData(int _id)
    {
        // The helper's result is returned unchanged, so on a miss callers get whatever the helper
        // returns for an absent key.
        var drop = NullCheckUtil.GetDataFromDictionary(s_battleDropDic, _id);

        return drop;
    }


    //=======================================================================
    //	バトルドロップテーブル
    //=======================================================================

    private static List<BattleItemDropTableCell> mBattleDropTable = new List<BattleItemDropTableCell>();

    public static List<BattleItemDropTableCell> s_BattleDropTable
    {
        get
        {
            return StaticTextLoader.mBattleDropTable;
        }
    }

    private static IEnumerator Init_s_battle_drop_table()
    {
        ResourceManager.ResourceLoadQue<s_battle_drop_table> que = new ResourceManager.ResourceLoadQue<s_battle_drop_table>(
            ASSET_BUNDLE_DEFAULT_DATA_PATH,
            "s_battle_drop_table",
            SetData
        );

        Singleton<ResourceManager>.Instance.Load(que);

        while (!que.isDone)
        {
            yield return null;
        }
    }

    private static void SetData(s_battle_drop_table _data)
    {
        // Cleared first, so a null table or null record list leaves the drop table empty.
        s_BattleDropTable.Clear();

        if (_data == null || _data.records == null) return;

        foreach (var record in _data.records)
        {
            // Cells are added in table order; GetBattleDropTableData keeps that order.
            s_BattleDropTable.Add(new BattleItemDropTableCell(record));
        }
    }

    /// <summary>
    /// Seven cells, all with table id 0 and drop ids 0 to 6; their weights sum to 250 + 150 + 50 +
    /// 4 × 600 = 2850. The array is public and mutable.
    /// </summary>
    public static BattleItemDropTableCell[] DEFAULT_DROP_TABLE = new BattleItemDropTableCell[]
    {
        new BattleItemDropTableCell() { table_id = 0, battle_drop_id = 0, weight = 250},
        new BattleItemDropTableCell() { table_id = 0, battle_drop_id = 1, weight = 150},
        new BattleItemDropTableCell() { table_id = 0, battle_drop_id = 2, weight = 50},
        new BattleItemDropTableCell() { table_id = 0, battle_drop_id = 3, weight = 600},
        new BattleItemDropTableCell() { table_id = 0, battle_drop_id = 4, weight = 600},
        new BattleItemDropTableCell() { table_id = 0, battle_drop_id = 5, weight = 600},
        new BattleItemDropTableCell() { table_id = 0, battle_drop_id = 6, weight = 600},
    };

    public static IEnumerable<BattleItemDropTableCell> GetBattleDropTableData(int _table_id)
    {
        if (s_BattleDropTable == null) return null;
        // Where is deferred, so the filter reads the list when enumerated; an unknown table id
        // gives an empty sequence, not null.
        return s_BattleDropTable.Where(_table => _table.table_id == _table_id);
    }

    //=======================================================================
    //	禁止ワード
    //=======================================================================
    private static s_ng_word m_sNgWord = null;

    /// <summary>
    /// 禁止ワード
    /// </summary>
    public static s_ng_word s_NgWord
    {
        get
        {
            return StaticTextLoader.m_sNgWord;
        }
        private set
        {
            StaticTextLoader.m_sNgWord = value;
        }
    }

    private static IEnumerator Init_s_ng_word()
    {
        //データのロードを行う
        ResourceManager.ResourceLoadQue<s_ng_word> que = new ResourceManager.ResourceLoadQue<s_ng_word>(
            StaticTextLoader.ASSET_BUNDLE_DEFAULT_DATA_PATH,
            "s_ng_word",
            StaticTextLoader.SetData);

        Singleton<ResourceManager>.Instance.Load(que);

        while (!que.isDone)
        {
            yield return null;
        }
    }
    private static void SetData(s_ng_word _data)
    {
        StaticTextLoader.s_NgWord = _data;

    }

    /// <summary>
    /// 禁止ワードチェック
    /// </summary>
    /// <param name="_text"></param>
    public static bool IsNgWordCheck(string _text)
    {
        // Each entry is tested in table order, and the first entry found inside the text ends the
        // loop with true.
        for (var i = 0; i < s_NgWord.records.Count; i++)
        {
            // string.Contains is an ordinal, case-sensitive substring test, so an entry matches
            // anywhere within the text, not just whole words.
            if (_text.Contains(s_NgWord.records[i].text))
            {
                return true;
            }
        }
        return false;
    }



    #endregion Asset参照方法で取る必要の無いデータはここに

    //=======================================================================
    //	ここからは全て Asset 参照方法で取る必要のあるデータ
    //=======================================================================
    #region	Asset参照方法で取る必要のあるデータはここに

    public static IEnumerator Initialize()
	{
		// Under Unity's coroutine scheduler each yielded loader finishes before the next starts,
		// so the tables load one after another, not in parallel.
		yield return StaticTextLoader.Init_s_common_text();
		yield return StaticTextLoader.Init_s_window_text();
		yield return StaticTextLoader.Init_s_tips_text();

		// 広告設定
		yield return StaticTextLoader.Init_s_ad_nend_datas();
        // The three ad-video tables load in a row and are independent of each other.
        yield return StaticTextLoader.Init_s_ad_imobile_datas();
		yield return StaticTextLoader.Init_s_ad_five_datas();

		// ルーレット設定
		yield return StaticTextLoader.Init_s_roulette_setting();

		// jobParam 初期化処理
		yield return StaticTextLoader.Init_s_jobParam();

		// jobCorrection 初期化処理
		yield return StaticTextLoader.Init_s_jobCorrection();

		//ボイスドの初期化
		yield return StaticTextLoader.Init_s_temp_voice();
		// The voice dictionaries are built as each table loads; GetVoice and the like return
		// defaults for any lookup made before this point.
		yield return StaticTextLoader.Init_s_unit_voice();
		yield return StaticTextLoader.Init_s_unit_other_voice();
		yield return StaticTextLoader.Init_s_job_voice();
      
		//初期BGMの初期化
		yield return StaticTextLoader.Init_s_intro_bgm();
		//SEデータの初期化
		yield return StaticTextLoader.Init_s_se_info();

		//個別リアクションデータの初期化
		yield return StaticTextLoader.Init_s_common_anim_se_info();
		yield return StaticTextLoader.Init_s_personal_anim_se_info();

		//マンガSEデータの初期化
		yield return StaticTextLoader.Init_s_manga_sound_info();

		//BOSS音流
		yield return StaticTextLoader.Init_s_use_same_sound_boss_info();

		//ギュデータの初期化
		yield return StaticTextLoader.Init_s_gyude_voice_unit();
		
		//ボイスデータの初期化
		yield return StaticTextLoader.Init_s_item_voice();
		// Both the item voices and the job membership table are loaded before the job, unit and
		// item text loaders that follow.
		yield return StaticTextLoader.Init_s_gyude_voice_job();

		// 職業テキスト初期化処理
		yield return StaticTextLoader.Init_s_job_text();

		// 職種テキスト初期化処理
		yield return StaticTextLoader.Init_s_unit_text();

		// アイテムテキスト初期化処理
		yield return StaticTextLoader.Init_s_item_text();

		// 敵テキスト初期化処理
		yield return StaticTextLoader.Init_s_enemy_text();

		// エリアテキスト初期化処理
		yield return StaticTextLoader.Init_s_area_text();

		// チャプターテキスト初期化処理
		yield return StaticTextLoader.Init_s_chapter_text();

		// ステージテキスト初期化処理
		yield return StaticTextLoader.Init_s_stage_text();

		//ブランチテキストの初期化
		yield return StaticTextLoader.Init_branch_table_text();

		//本陣セリフの初期化
		yield return StaticTextLoader.Init_s_castle_serif();

		//おーぷにんぐセリフの初期化
		yield return StaticTextLoader.Init_s_opening_serif();

		//バトルエフェクトパラメーターの初期化
		yield return StaticTextLoader.Init_s_battle_eff_param();

		//マップエフェクトパラメーターの初期化
		yield return StaticTextLoader.Init_s_field_eff_param();

		//スキルパラメーターの初期化
		yield return StaticTextLoader.Init_s_skill_param();

		//トーカーデータの初期化
		yield return StaticTextLoader.Init_s_talker_data();

		//アドベンチャーイベントトリガーの初期化
		yield return StaticTextLoader.Init_s_adv_event_trigger();

		//アドベンチャーイベントの初期化
		yield return StaticTextLoader.Init_s_adv_event_data();

        //マンガの初期化
        yield return StaticTextLoader.Init_s_manga();

        // バトルドロップ初期化処理
        yield return StaticTextLoader.Init_s_battle_drop();

        // バトルドロップテーブル初期化処理
        yield return StaticTextLoader.Init_s_battle_drop_table();

        //禁止ワードの初期化
        yield return StaticTextLoader.Init_s_ng_word();


    }
    #endregion Asset参照方法で取る必要のあるデータはここに
}
