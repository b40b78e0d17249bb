/*
 * Small static file store under Application.persistentDataPath. It caches the root, Cache and Data
 * folder paths, creates the two subfolders in SetUp, and checks, reads, writes and deletes named
 * files. Each method that takes an optional folder falls back to the persistent root when that
 * folder is null or empty, and joins paths with OKUtility.PathCombine. WriteFile passes text
 * through CEncrypt.EncryptString and ReadFile through CEncrypt.DecryptString; both turn exceptions
 * into a log line and a false or null result. CleanCacheFolder empties the Cache tree file by
 * file.
 */
using System;
using UnityEngine;
using System.IO;

public class LocalSaveData
{
    public const string ACCOUNT_FILE_NAME = "account.dat";
    public const string PURCHASE_INFO_FILE_NAME = "receipt.dat";
    public const string LOCAL_DATA_FILE_NAME = "save_data.dat";
    public const string SETTING_DATA_FILE_NAME = "setting_data.dat";
    public const string NOTICE_DATA_FILE_NAME = "notice.dat";
    public const string ASSETBUNDLE_HASH_LIST_FILE_NAME = "assetbundle_hash_list.dat";

    /// <summary>
    /// Filled on first access and reused afterwards; CacheDataPath and DataPath are built from it
    /// in the same way, as the root plus "/Cache" or "/Data".
    /// </summary>
    private static string mPersistentDataPath = null;

    private static string mCacheDataPath;
    private static string mDataPath;

    public static string PersistentDataPath
    {
        get
        {
            if (mPersistentDataPath == null)
            {
                mPersistentDataPath = Application.persistentDataPath;
            }
            return mPersistentDataPath;
        }
    }

    public static string CacheDataPath
    {
        get
        {
            if ( mCacheDataPath == null)
            {
                mCacheDataPath = PersistentDataPath + "/Cache";
            }
            return mCacheDataPath;
        }
    }

    public static string DataPath
    {
        get
        {
            if ( mDataPath == null)
            {
                mDataPath = PersistentDataPath + "/Data";
            }
            return mDataPath;
        }
    }


    /// <summary>
    /// Setups this instance.
    /// </summary>
    public static void SetUp()
    {
        // Creates only the folders that are missing, so repeated calls change nothing;
        // CreateDirectory also creates any missing parent folders.
        if (!Directory.Exists(CacheDataPath)) {
            Directory.CreateDirectory(CacheDataPath);
        }
        if (!Directory.Exists(DataPath)) {
            Directory.CreateDirectory(DataPath);
        }
    }
		
    /// <summary>
    /// セーブデータがあるかどうかを調べます。
    /// </summary>
	/// <param name="file_name">Save file name.</param>
	/// <param name="file_path">Optional file path, if you conflict, use default path.</param>

    public static bool IsFileExists(string file_name, string file_path = null)
    {
        // A null or empty file_path means the persistent root itself, not the Data or Cache
        // subfolder.
        if (string.IsNullOrEmpty(file_path)) {
            file_path = PersistentDataPath;
        }
        if(File.Exists(OKUtility.PathCombine(file_path, file_name)))
        {
            return true;
        }
        return false;
    }

    public static bool IsFolderExists(string folder_path = null)
    {
        if (string.IsNullOrEmpty(folder_path)) {
            folder_path = PersistentDataPath;
        }
        if (Directory.Exists(folder_path))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ファイルへデータを書き込む
    /// </summary>
    /// <returns>The file.</returns>
    /// <param name="file_name">File name.</param>
    /// <param name="write_data">Write data.</param>
    public static bool WriteFile(string file_name,string write_data,string file_path = null)
    {
        if (string.IsNullOrEmpty(file_path)) {
            file_path = PersistentDataPath;
        }
        try
        {
            // Any exception from encrypting or writing is logged and reported as false; an
            // existing file is overwritten.
            File.WriteAllText(OKUtility.PathCombine(file_path, file_name),CEncrypt.EncryptString(write_data, "ENCRYPTION_KEY_PLACEHOLDER"));
            return true;
        }
        catch( System.Exception e)
        {
            Debug.Log("SaveLoad/WriteReceiptSaveFile/Exception=[" + e.ToString() + "]");
        }
        return false;
    }

    /// <summary>
    /// ファイルをロードする
    /// </summary>
    /// <returns>The file.</returns>
    /// <param name="file_name">File name.</param>
    public static string ReadFile(string file_name, string file_path = null)
    {
        if (string.IsNullOrEmpty(file_path)) {
            file_path = PersistentDataPath;
        }
        // The negation binds before == true, so this tests only whether the file is missing, and
        // in that case null is returned without logging.
        if(!IsFileExists(file_name, file_path)==true)
        {
            return null;
        }
        try
        {
            string load_file = File.ReadAllText(OKUtility.PathCombine(file_path, file_name));
            // The decrypted text is returned as it is; an exception thrown while reading or
            // decrypting also ends in null.
            string load_data =  CEncrypt.DecryptString(load_file, "");
            return load_data;
        }
        catch( System.Exception e)
        {
            Debug.Log("SaveLoad/ReadReceiptFile/Exception=[" + e.ToString() + "]");
        }
        return null;
    }

    public static bool DeleteFile(string file_name, string file_path = null)
    {
        if (string.IsNullOrEmpty(file_path)) {
            file_path = PersistentDataPath;
        }
        // Returns false only when the file is missing; an exception from File.Delete is not caught
        // and reaches the caller.
        if (!IsFileExists(file_name, file_path)) return false;
        File.Delete(OKUtility.PathCombine(file_path,file_name));
        return true;
    }

    /// <summary>
    /// Clean the cache folder.
    /// （キャッシュフォルダのファイル削除）
    /// </summary>
    public static void CleanCacheFolder()
    {
        // キャッシュフォルダのファイル一覧取得
        string strDir = CacheDataPath;
        if (IsFolderExists(strDir) == false)
        {
            return;
        }
        // キャッシュフォルダ配下の全ファイルを削除
        string[] filePaths = Directory.GetFiles(strDir, "*", SearchOption.AllDirectories);
        // Files in subfolders are deleted too, but the folders themselves are left in place.
        foreach (string path in filePaths)
        {
            File.Delete(path);
        }
    }
}
