/*
 * Keeps named boolean flags for adventure events in one dictionary. CheckFlag reads them, SetFlag
 * writes one and then raises cb_onChangeFlag with the name and new value, and ClearFlag empties
 * the set without raising the callback.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// フラグ管理
/// </summary>
public class AdventureFlagManager
{
    private Dictionary<string , bool > mFlagData = new Dictionary<string , bool>();
    public Action<string , bool> cb_onChangeFlag { get; set; }

    private Dictionary<string , bool> flagData { get { return mFlagData; } set { mFlagData = value; } }
    ~AdventureFlagManager()
    {
        flagData = null;
        cb_onChangeFlag = null;
    }

    /// <summary>
    /// フラグチェック
    /// </summary>
    public bool CheckFlag( string flagName )
    {
        if( flagData == null )
        {
            return false;
        }
        // An empty or null name counts as a passed check, so an entry with no flag condition
        // always passes.
        if( string.IsNullOrEmpty( flagName ) )
        {
            return true;
        }
        return NullCheckUtil.GetDataFromDictionary( flagData , flagName );
    }
    /// <summary>
    /// フラグ設定
    /// </summary>
    public void SetFlag( string flagName , bool value )
    {
        if( flagData == null )
        {
            return;
        }
        if( !flagData.ContainsKey( flagName ) )
        {
            flagData.Add( flagName , false );
        }

        // The key is added first so the assignment always has an entry to write to. The callback
        // runs on every set, even when the value does not change.
        flagData[ flagName ] = value;
        NullCheckUtil.Execute_Action( cb_onChangeFlag , flagName , value );
    }

    /// <summary>
    /// フラグクリア
    /// </summary>
    public void ClearFlag()
    {
        if( flagData == null )
        {
            return;
        }
        flagData.Clear();
    }
}
