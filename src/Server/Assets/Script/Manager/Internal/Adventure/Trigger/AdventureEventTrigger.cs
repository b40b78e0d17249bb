/*
 * Describes one trigger that starts an adventure event: the field it sits in, what sets it off,
 * the ids of the trigger, event and box, the flag names checked for running and for showing it,
 * and a view offset. StrToTriggerType maps a text label to eTriggerType by the label's index in
 * sTriggerStr.
 */
using UnityEngine;

/// <summary>
/// Trigger
/// </summary>
public class AdventureEventTrigger
{
	private static readonly string[] sTriggerStr = new string[]
	{
        // None
        string.Empty,

        // プレイヤーが乗ったら
        "MoveOnPlayer",

        // NPCをタッチしたら
        "TapNpc",

        // ボス敵を倒したら
        "BossDead"
    };

    /// <summary>
    /// トリガータイプ.
    /// </summary>
    /// <param name="_str"></param>
    /// <returns></returns>
    public static eTriggerType StrToTriggerType(string _str)
    {
        // The index is cast directly to eTriggerType, so sTriggerStr must list its labels in enum
        // order; "TapNpc" is at index 2 and gives TapNpc, while any label not in the array returns
        // None.
        int index = System.Array.IndexOf(sTriggerStr, _str);
        if (index < 0)
        {
            return eTriggerType.None;
        }

        return (eTriggerType)index;
    }

    /// <summary>
    /// トリガータイプのリスト.
    /// </summary>
    public enum eTriggerType
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,

        /// <summary>
        /// もぷちが乗ったら起動
        /// </summary>
        MoveOnPlayer,

        /// <summary>
        /// NPCをタップしたら起動
        /// </summary>
        TapNpc,

        /// <summary>
        /// ボスを倒した時起動
        /// </summary>
        BossDead,
    }

    public string fieldName { get; set; }

    public eTriggerType triggerType { get; set; }

    public int triggerID { get; set; }

    public int eventID { get; set; }

    public int boxID { get; set; }

    public string flagCheckTarget { get; set; }

	public bool isEnabled { get; set; }

	public string flag_view_CheckTarget { get; set; }

    public float posXOffsetView { get; set; }

    public float posYOffsetView { get; set; }
}
