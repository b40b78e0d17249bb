/*
 * Maps each kind of save data to a file name and a directory, then reads and writes that file
 * through LocalSaveData. The enum value is used as an index into DATA_NAME and DATA_PATH, so the
 * enum and both tables must stay in the same order. Each public call runs LocalSaveData.SetUp
 * first and then resolves the name and path. The GUID kind is stored as a one-key JSON object,
 * while the other kinds are parsed with MiniJsonWrapper or JsonUtility.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SaveDataHander
{
    /// <summary>
    /// Each value is cast to int and used as an array index, so a new value needs an entry at the
    /// same position in both DATA_NAME and DATA_PATH.
    /// </summary>
    public enum eDataType
    {
        GUID = 0,       // guid

        GAME_DATA,      // ゲームデータ
        SETTING_DATA,   // 設定データ
        NOTICE_DATA,    // お知らせデータ

        ASSETBUNDLE_HASH_DATA,
    }

    /// <summary>
    /// Indexed by eDataType; for example, SETTING_DATA is 2, which selects setting_data.dat.
    /// </summary>
    private static readonly string[] DATA_NAME =
    {
        "account.dat",
        "save_data.dat",
        "setting_data.dat",

		"notice.dat",

        "assetbundle_hash_list.dat",
    };

    /// <summary>
    /// Indexed by eDataType: only the GUID file sits under DataPath, and the other kinds go under
    /// CacheDataPath.
    /// </summary>
    private static readonly string[] DATA_PATH =
    {
        LocalSaveData.DataPath,         // account.datのパス

        LocalSaveData.CacheDataPath,    // save_data.datのパス
        LocalSaveData.CacheDataPath,    // setting_data.datのパス

		LocalSaveData.CacheDataPath,    // notice.datのパス
		
		LocalSaveData.CacheDataPath,    // assetbundle_hash_list.datのパス

	};

    /// <summary>
    /// This is the only key of the JSON object that holds the GUID.
    /// </summary>
    private static readonly string DATA_NAME_GUID = "guid";

    public SaveDataHander() { }

    /// <summary>
    /// Any value outside the enum or beyond the table returns the fallback name instead of indexing
    /// the array, so a bad type never throws here.
    /// </summary>
    private string GetFileName(SaveDataHander.eDataType _dataType)
    {
        string result = "error_temp.txt";

        int type = (int)_dataType;
        if (type < 0)
        {
            return result;
        }
        else if (type >= EnumUtil.GetLength<SaveDataHander.eDataType>())
        {
            return result;
        }
        else if (type >= SaveDataHander.DATA_NAME.Length)
        {
            return result;
        }

        result = SaveDataHander.DATA_NAME[type];

        return result;
    }

    /// <summary>
    /// Runs the same bounds checks as GetFileName, but against DATA_PATH.
    /// </summary>
    private string GetFilePath(SaveDataHander.eDataType _dataType)
    {
        string result = "error_temp.txt";

        int type = (int)_dataType;
        if (type < 0)
        {
            return result;
        }
        else if (type >= EnumUtil.GetLength<SaveDataHander.eDataType>())
        {
            return result;
        }
        else if (type >= SaveDataHander.DATA_PATH.Length)
        {
            return result;
        }

        result = SaveDataHander.DATA_PATH[type];

        return result;
    }

    /// <summary>
    /// Wraps the value as a one-entry object keyed by DATA_NAME_GUID, which is the shape ReadGUID
    /// looks for.
    /// </summary>
    private bool WriteGUID(string _fileName, string _path, object _data)
    {
        System.Collections.Generic.Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add(DATA_NAME_GUID, _data);

        string jsonString = MiniJSON.Json.Serialize(dic);

        return LocalSaveData.WriteFile(_fileName, jsonString, _path);
    }

    /// <summary>
    /// Returns null when the file text is null or empty or lacks the key; otherwise it returns the
    /// stored value converted with ToString.
    /// </summary>
    private string ReadGUID(string _fileName, string _path)
    {
        string jsonStr = LocalSaveData.ReadFile(_fileName, _path);

        if (!string.IsNullOrEmpty(jsonStr))
        {
            IDictionary dictionary = MiniJSON.Json.Deserialize(jsonStr) as IDictionary;
            if (dictionary.Contains(DATA_NAME_GUID))
            {
                return dictionary[DATA_NAME_GUID].ToString();
            }
        }
        return null;
    }

    /// <summary>
    /// 書き込み処理
    /// </summary>
    public bool Write(SaveDataHander.eDataType _dataType, object _data)
    {
        LocalSaveData.SetUp();

        string fileName = GetFileName(_dataType);
        string path = GetFilePath(_dataType);

        // GUIDのみ、例外的な処理
        if (eDataType.GUID == _dataType)
        {
            // GUIDは特殊な形でのみ保存
            return WriteGUID(fileName, path, _data);
        }

        // 文字列として渡される場合は、そのまま保存
        if (_data is string)
        {
            // A string is taken as already-serialized content and written as is, without the
            // unchanged-content check below.
            return LocalSaveData.WriteFile(fileName, _data as string, path);
        }


        string dataJson = MiniJsonWrapper.ToJson(_data);
        string localData = LocalSaveData.ReadFile(fileName, path);

        // Skips the disk write when the file already holds identical JSON text.
        if (dataJson == localData) { return true; }

        return LocalSaveData.WriteFile(fileName, dataJson, path);
    }

    public T Read<T>(SaveDataHander.eDataType _dataType, bool _is_json_utility = false)
    {
        LocalSaveData.SetUp();

        string fileName = GetFileName(_dataType);
        string path = GetFilePath(_dataType);

        // GUIDのみ、例外的な処理
        if (eDataType.GUID == _dataType)
        {
            // The double cast passes the string through the generic T, so callers must ask for
            // string with this kind.
            return (T)(object)ReadGUID(fileName, path);
        }

        string dataJson = LocalSaveData.ReadFile(fileName, path);

        // The flag selects Unity's JsonUtility to fill a typed object; otherwise MiniJsonWrapper
        // converts the text.
        if (_is_json_utility)
        {
            return JsonUtility.FromJson<T>(dataJson);
        }
        else
        {
            return MiniJsonWrapper.ToObject<T>(dataJson);
        }
    }

    /// <summary>
    /// There is no GUID branch here; the file text is handed straight to MiniJsonWrapper as an
    /// array.
    /// </summary>
    public T[] ReadArray<T>(SaveDataHander.eDataType _dataType)
    {
        LocalSaveData.SetUp();

        string fileName = GetFileName(_dataType);
        string path = GetFilePath(_dataType);

        string dataJson = LocalSaveData.ReadFile(fileName, path);
        return MiniJsonWrapper.ToObjectArray<T>(dataJson);
    }

}
