/*
 * Holds replacement words for adventure text in an object array with one slot per eFormatArg
 * value, read and written through an indexer keyed by that enum. FormatArgs hands out the array
 * itself, so later indexer writes are visible to anyone already holding it.
 */
using UnityEngine;

/// <summary>
/// テキスト用の引数の型
/// </summary>
public class AdventureTextArgData
{
    /// <summary>
    /// 置換語
    /// </summary>
    public enum eFormatArg
    {
        AreaName,
        ChapterName,
        StageName,
        AssetName,
        AssetCount,
        AssetNameWithCount,
    }
    private object[] m_formatArgs;
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public AdventureTextArgData()
    {
        // Six enum members give a six-slot array, and each slot sits at its member's integer
        // value.
        FormatArgs = new object[ System.Enum.GetValues( typeof( eFormatArg ) ).Length ];
    }
    /// <summary>
    /// 差し込まれる引数リスト(読み取り専用)
    /// </summary>
    public object[] FormatArgs
    {
        get
        {
            return m_formatArgs;
        }
        private set
        {
            m_formatArgs = value;
        }
    }
    /// <summary>
    /// インデクサで置換語に置換したいテキストの設定
    /// </summary>
    public string this[eFormatArg _argKey]
    {
        get
        {
            // A value that is not a string comes back as null because of the as cast.
            return NullCheckUtil.GetDataFromList( m_formatArgs , (int)_argKey ) as string;
        }
        set
        {
            var index = (int)_argKey;
            // Out-of-range keys, such as integers cast to the enum, are ignored without error.
            if( index < 0 )
            {
                return;
            }
            if( m_formatArgs.Length <= index )
            {
                return;
            }
            m_formatArgs[ index ] = value;
        }
    }
}
