/*
 * Holds one step of an adventure event: its process type, message text, flag names to check and to
 * set, a wait time, a talker id, and the matching lists of choice texts and return values for a
 * selection step. StrToProcessType turns a text label into eProcessType by the label's position in
 * sProcessTypeStr.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Eventデータを保持.
/// </summary>
public class AdventureEventData
{
    public enum eProcessType
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,

        Message,

        IF,

        Select,

        Wait,

        End,
    }

	private List<string> mSelectMessages = new List<string>();

	private List<int> mSelectReturns = new List<int>();

	private static readonly string[] sProcessTypeStr = new string[]
	{
        // None
        string.Empty,

        // Message
        "Message",

        // if文
        "IF",

        // 選択
        "Select",

        // 待ち
        "Wait",

        // 終了
        "End"
    };

    public static eProcessType StrToProcessType(string _str)
    {
        // The found index is cast straight to eProcessType, so sProcessTypeStr must keep the
        // enum's order; "Select" sits at index 3 and yields Select. A label that is not in the
        // array gives -1 and returns None.
        int index = System.Array.IndexOf(sProcessTypeStr, _str);
        if (index < 0)
        {
            return eProcessType.None;
        }

        return (eProcessType)index;
    }

    public int eventID { get; set; }

    public int messageID { get; set; }

    public eProcessType processType { get; set; }

    public string message { get; set; }

    public string flagCheckTarget { get; set; }

    public string setFlagTarget { get; set; }

    public bool setFlagValue { get; set; }

    public float waitSec { get; set; }

    public int talkerId { get; set; }

    public List<string> selectMessages
    {
        get { return this.mSelectMessages; }
        set
        {
            this.mSelectMessages.Clear();
            this.mSelectMessages.AddRange(value);
        }
    }

    public List<int> selectReturns
    {
        get { return this.mSelectReturns; }
        set
        {
            this.mSelectReturns.Clear();
            this.mSelectReturns.AddRange(value);
        }
    }
}
