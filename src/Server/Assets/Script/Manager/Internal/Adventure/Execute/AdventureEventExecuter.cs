/*
 * Runs one scripted adventure event, advanced once per frame by Update, over a table of records
 * keyed by event id and message id. Start only records where to begin. The next Update finds that
 * record, and later Updates advance the active record by its process type. A record can reveal a
 * message and its choices over time through the callback, branch on a flag, wait for a time, or
 * end. When a record finishes, its selectReturns give the message id of the next record in the
 * same event. A missing record or an End record stops execution and reports OnEnd.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class AdventureEventExecuter : IAdventureEventExecuter
{
	public AdventureEventData[] adventureEventData { get; set; }

    public AdventureTextArgData adventureTextArgData { get; set; }

    public IAdventureEventCallBack callBack { get; set; }

	/// <summary>
	/// Record now being processed. It is null when idle or after the run ends, and every Start_ and
	/// Update_ step reads from it.
	/// </summary>
	private AdventureEventData mActiveEventData;

	private List<string> messageTask = new List<string>();

	private bool mWaitInput = false;

	private bool mInputed = false;

	private bool mWaitSelectInput = false;

	private bool mSelected = false;

    private int selectNum;

	/// <summary>
	/// Elapsed reveal time of the main message, clamped to 0..mMessageSec each frame.
	/// </summary>
	private float mActiveMessageSec = 0.0f;

	private float mMessageSec = 0.25f;

	private string[] selectMessages = null;

	private float mActiveSelectMessageSec = 0.0f;

	private float mSelectMessageSec = 0.0f;

	private int mEventId = 0;

	private float mWaitSec = 0.0f;

    /// <summary>
    /// Completion (0..1) of the whole reveal as of the previous frame. It starts at -1 so the first
    /// frame that reaches 1 can be told apart from later ones.
    /// </summary>
    private float mAllMessageNormalize = -1.0f;

	private int mActiveTalkerId = 0;

	private bool mStartedFirstFrame = false;

	private int mStartMessageId = 0;

	private string mActiveMessage = string.Empty;

	private float mAllMessageSec { get { return this.mMessageSec + this.mSelectMessageSec; } }

	private bool mIsExecuting = false;
    public bool IsExecuting
    {
        get { return this.mIsExecuting; }
    }

	/// <summary>
	/// Selectable Event.
	/// </summary>
	public void OnEvent_Select(int num)
	{
		if(!this.mWaitSelectInput)
		{
			return;
		}

		this.mSelected = true;
		this.selectNum = num;
	}

    /// <summary>
    /// Start_Message sets mWaitInput at once, so a tap during the reveal is kept. Update_Message
    /// then uses it to jump straight to the full text.
    /// </summary>
    public void OnEvent_Tap()
    {
		if(!this.mWaitInput)
		{
			return;
		}

		this.mInputed = true;
    }

	/// <summary>
	/// Create organize the order.
	/// </summary>
	private void CreateMessageTask()
	{
		this.messageTask.Clear();
	}

	/// <summary>
	/// With no callBack the ids are stored but execution never starts. The lookup is deferred to
	/// the first Update.
	/// </summary>
	public void Start(int eventId = 0, int messageID = 0)
	{
		this.mEventId = eventId;
		this.mStartMessageId = messageID;

		if(this.callBack == null)
		{
			return;
		}

		this.mIsExecuting = true;
		this.mStartedFirstFrame = true;
	}

    public void Stop()
    {
        this.Start_End();
    }

	private void Start_Switch()
	{
		if(this.mActiveEventData == null)
		{
			return;
		}

		// The flag is set on entry to every record type, before its own handling.
		if(!StringUtil.IsNullOrEmptyOrWhiteSpace(this.mActiveEventData.setFlagTarget))
		{
			this.callBack.FlagSet(this.mActiveEventData.setFlagTarget, this.mActiveEventData.setFlagValue);
		}

		switch(this.mActiveEventData.processType)
		{
		case AdventureEventData.eProcessType.Message:
			this.Start_Message();

			// mStartedFirstFrame is still true while the opening record runs, so the sound plays
			// only for message records reached later.
			if (!mStartedFirstFrame)
			{
				SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);
			}
			break;
		case AdventureEventData.eProcessType.Select:
			this.Start_Message();
			this.Start_Select();
			break;
		case AdventureEventData.eProcessType.IF:
			this.Start_IF();
			break;
		case AdventureEventData.eProcessType.Wait:
			this.Start_Wait();
			break;
		case AdventureEventData.eProcessType.End:
			this.Start_End();
			break;
		}

		if(this.mActiveEventData == null)
		{
			return;
		}
	}

	public void Update()
	{
		if(!this.mIsExecuting)
		{
			return;
		}

		if(this.mStartedFirstFrame)
		{
			// Takes the first record whose event id and message id both match.
			this.mActiveEventData = this.adventureEventData.FirstOrDefault((AdventureEventData _item) =>
			{
				return (_item.eventID == this.mEventId && _item.messageID == this.mStartMessageId);
			});

			if(this.mActiveEventData == null)
			{
				this.Start_End();
				return;
			}

			this.Start_Switch();
			this.mStartedFirstFrame = false;
		}
		else
		{
			this.Update_Switch();
		}
	}

	private void Update_Switch()
	{
		if(this.mActiveEventData == null)
		{
			return;
		}

		switch(this.mActiveEventData.processType)
		{
		case AdventureEventData.eProcessType.Message:
			this.Update_Message();
			this.Update_InputWait();
			break;
		case AdventureEventData.eProcessType.Select:
			this.Update_Message();
			this.Update_Select();
			break;
		case AdventureEventData.eProcessType.Wait:
			this.Update_Wait();
			break;
		}
	}

    private void Start_Select()
    {
		this.selectMessages = null;
		this.mWaitSelectInput = false;
		this.mSelected = false;
		List<string> temp = new List<string>();
        // Empty choice strings are dropped, so later choice indices count only the non-empty ones.
        for (int i = 0, imax = this.mActiveEventData.selectMessages.Count; i < imax; ++i)
        {
			if(string.IsNullOrEmpty(this.mActiveEventData.selectMessages[i]))
			{
				continue;
			}

			temp.Add(this.mActiveEventData.selectMessages[i]);
        }
		this.selectMessages = temp.ToArray();
    }

    private void Start_Message()
    {
		this.selectMessages = null;
		this.mWaitInput = true;
		this.mInputed = false;
		this.mActiveTalkerId = this.mActiveEventData.talkerId;
		this.mActiveMessage = this.FormatMessage(this.mActiveEventData.message);
        // Reveal speed is 0.1 s per character, so a 20-character message takes 2.0 s. Choice time
        // sums the choice lengths the same way.
        this.mMessageSec = this.mActiveMessage.Length * 0.1f;
		this.mSelectMessageSec = 0;
        foreach (var it in this.mActiveEventData.selectMessages)
        {
			this.mSelectMessageSec += it.Length * 0.1f;
		}
		// Clamped up to 0 on the first Update_Message, so the text starts empty.
		this.mActiveMessageSec = -1;
		this.mAllMessageNormalize = -1;
	}

	private void Start_IF()
	{
		bool flagCheck = callBack.FlagCheck(this.mActiveEventData.flagCheckTarget);
		// A set flag follows selectReturns[0], an unset one selectReturns[1]. A chain of IF
		// records resolves within one frame through OnEndEvent.
		this.OnEndEvent(this.mActiveEventData.selectReturns[flagCheck ? 0 : 1]);
	}

    private void Start_End()
    {
		this.mIsExecuting = false;
		this.mActiveEventData = null;
        // Stop also ends here, so OnEnd fires on a manual stop too.
        this.callBack.OnEnd(this.mEventId);
    }

	private void Start_Wait()
	{
		this.mWaitSec = this.mActiveEventData.waitSec;
	}

    private void Update_Message()
    {
        if (this.mActiveEventData == null)
        {
            return;
        }

        // A tap jumps both timers to their ends, so this frame shows the full text and choices.
        if (this.mInputed)
        {
            this.mActiveMessageSec = this.mMessageSec;
			this.mActiveSelectMessageSec = this.mSelectMessageSec;
		}

		this.mActiveMessageSec = Mathf.Clamp(this.mActiveMessageSec + Time.deltaTime, 0, this.mMessageSec);
		float normalize = this.mMessageSec > 0f ? Mathf.Clamp01(this.mActiveMessageSec / this.mMessageSec) : 1.0f;

		int messageCount = Mathf.RoundToInt(this.mActiveMessage.Length * normalize);
		string nowMessage = this.mActiveMessage.Substring(0, messageCount);
	
		string[] nowSelectMessage = null;
		// Choices start revealing only after the main message is complete.
		if(normalize >= 1.0f && !NullCheckUtil.IsNullOrEmpty_Collection(this.selectMessages))
		{
			this.mActiveSelectMessageSec = Mathf.Clamp(this.mActiveSelectMessageSec + Time.deltaTime, 0, this.mSelectMessageSec);
			float temp_normalize = Mathf.Clamp01(this.mActiveSelectMessageSec / this.mSelectMessageSec);

			nowSelectMessage = new string[this.selectMessages.Length];
			float onceNormalizeSec = 1f / this.selectMessages.Length;
			for(int i = 0; i < this.selectMessages.Length; ++i)
			{
				// Each choice owns an equal slice of the choice time. With 2 choices at 0.75,
				// choice 0 gets (0.75-0)/0.5 clamped to 1 and shows in full. Choice 1 gets
				// (0.75-0.5)/0.5 = 0.5 and shows half its characters.
				float temp_sub_normalize = Mathf.Clamp01((temp_normalize - onceNormalizeSec * i) / onceNormalizeSec);
				int temp_selectMessageCount = Mathf.RoundToInt(temp_sub_normalize * this.selectMessages[i].Length);
				nowSelectMessage[i] = this.selectMessages[i].Substring(0, temp_selectMessageCount);
			}
		}

		this.callBack.ShowMessage(nowMessage, nowSelectMessage, this.mActiveTalkerId);

		float allNormalize = Mathf.Clamp01((this.mActiveMessageSec + this.mActiveSelectMessageSec) / this.mAllMessageSec);
		// True only if the previous frame was not yet complete. This makes WaitSelect or WaitInput
		// fire once, on the frame the reveal first completes.
		bool isDone = this.mAllMessageNormalize < 1.0f;
		this.mAllMessageNormalize = allNormalize;
		if(allNormalize < 1.0f)
		{
			return;
		}

		if(!isDone)
		{
			return;
		}

        if (!NullCheckUtil.IsNullOrEmpty_Collection(this.selectMessages))
        {
            this.mWaitSelectInput = true;
            this.selectNum = 0;

            this.callBack.WaitSelect();
        }
        else
        {
            // This clears any tap that skipped the reveal, so a second tap is needed to advance.
            this.mWaitInput = true;
            this.mInputed = false;

            this.callBack.WaitInput();
        }
	}

	private void Update_InputWait()
	{
        if (!this.mWaitInput)
            return;

        if (!this.mInputed)
            return;

        this.mWaitInput = false;
        this.mInputed = false;

        // A finished message always continues through selectReturns[0].
        this.OnEndEvent(this.mActiveEventData.selectReturns[0]);
	}

    private void Update_Select()
    {
        if (!this.mWaitSelectInput)
            return;
        if (!this.mSelected)
            return;

        this.mWaitSelectInput = false;
        this.mSelected = false;

        // The chosen index is used directly as the position in selectReturns.
        this.OnEndEvent(this.mActiveEventData.selectReturns[this.selectNum]);
	}

	private void Update_Wait()
	{
		// A waitSec of zero or less advances on the first Update after entry.
		this.mWaitSec = Mathf.Max(this.mWaitSec - Time.deltaTime, 0f);

		if(this.mWaitSec <= 0f)
		{
			this.OnEndEvent(this.mActiveEventData.selectReturns[0]);
		}
	}

    private void OnEndEvent(int _id)
    {
		// The lambda reads the finishing record's eventID while the search runs, before the
		// assignment replaces it. So the next record is looked up within the same event.
		this.mActiveEventData = this.adventureEventData.FirstOrDefault((AdventureEventData _item) =>
		{
			return (_item.messageID == _id && _item.eventID == this.mActiveEventData.eventID);
		});

		if(this.mActiveEventData == null)
		{
			this.Start_End();
			return;
		}

		this.Start_Switch();
    }

	private string FormatMessage(string _rawMessage)
	{
		if(_rawMessage == null)
		{
			return string.Empty;
		}

		// Placeholders such as {0} in the message are filled from FormatArgs. A null message
		// becomes empty.
		return string.Format(_rawMessage, this.adventureTextArgData.FormatArgs);
	}
}
