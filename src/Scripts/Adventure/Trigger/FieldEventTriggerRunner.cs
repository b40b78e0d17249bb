/*
 * Decides whether map events fire, and tracks the one event that is currently running. There are
 * three entry points: boss death, NPC tap and stepping onto a tile. Each looks in triggerData for
 * a trigger that is enabled, matches the requested type and id, and whose flagCheckTarget flag is
 * set in flagManager. Each also has a Check_ twin that does the same lookup without firing. Firing
 * asks cb_eventCause to start the trigger's event, and only if it accepts does the trigger become
 * activeTrigger and cb_onStartTrigger run. While activeTrigger is set every entry point returns
 * false, so OnEndEvent must be called when the event finishes before another can start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FieldEventTriggerRunner
{
    public static readonly string BRAVE_WALKER_FLAG_NAME = "IsBraveWalker";
    public static readonly string BOSS_ALIVE_FLAG_NAME = "BossAlive";
    public static readonly string BOSS_DEAD_FLAG_NAME = "BossDead";
    /// <summary>
    /// Each member name becomes part of a flag key in SetBoxOpenStateFlag, so renaming a member
    /// also renames the flag it writes.
    /// </summary>
    public enum eBoxState
    {
        None = 0,
        Opened = 1,
        Opening = 2,
        Cancel = 3,
    }
    private AdventureEventTrigger[] mTriggerData;
    private AdventureFlagManager mFlagManager;
    /// <summary>
    /// Receives the trigger id and the event id and answers whether the event was started; a false
    /// answer leaves no trigger active.
    /// </summary>
    private Func<int, int, bool> cb_mEventCause;
    private Func<int, int, int> cb_mGetTileTriggerKey;// Current Tile 에서 트리거 아이디를 가져옴

    public AdventureEventTrigger[] triggerData { get { return mTriggerData; } set { mTriggerData = value; } }
    public AdventureFlagManager flagManager { get { return mFlagManager; } set { mFlagManager = value; } }
    public Func<int, int, bool> cb_eventCause { get { return cb_mEventCause; } set { cb_mEventCause = value; } }
    public Func<int, int, int> cb_getTileTriggerKey { get { return cb_mGetTileTriggerKey; } set { cb_mGetTileTriggerKey = value; } }
    public Action<int> cb_onStartTrigger { get; set; }
    public Action<int> cb_onEndTrigger { get; set; }

    /// <summary>
    /// Set only by CauseTriggerAndErrorCheck and cleared only by OnEndEvent; while it is non-null
    /// every firing method returns false.
    /// </summary>
    public AdventureEventTrigger activeTrigger { get; private set; }
    /// <summary>
    /// 보스 죽었을때
    /// </summary>
    public bool Check_OnDeadBoss()
    {
        // Same guard and lookup as OnDeadBoss, but nothing is fired or changed, so callers can ask
        // before acting.
        if (activeTrigger != null) { return false; }

        var findItems = FindActTriggersByType(AdventureEventTrigger.eTriggerType.BossDead);
        // When several enabled BossDead triggers pass their flag check, the first one in
        // triggerData order is used.
        var findItem = findItems.FirstOrDefault();
        if (findItem == null) { return false; }

        return true;
    }

    public bool OnDeadBoss()
    {
        if (activeTrigger != null) { return false; }

        var findItems = FindActTriggersByType(AdventureEventTrigger.eTriggerType.BossDead);
        var findItem = findItems.FirstOrDefault();
        if (findItem == null) { return false; }


        var is_enable_trigger = CauseTriggerAndErrorCheck(findItem);
        if (is_enable_trigger)
        {
            // The start callback runs after activeTrigger is already set, so code inside it sees
            // this trigger as running.
            NullCheckUtil.Execute_Action(cb_onStartTrigger, findItem.triggerID);
        }

        return is_enable_trigger;
    }


    /// <summary>
    /// NPC 터치함
    /// </summary>
    /// <param name="_trigger_id">맵에서 설정된 트리거아이디 호출 위치 값</param>
    /// <returns></returns>
	public bool OnTapNPC(int _trigger_id)
    {
        if (activeTrigger != null) { return false; }

        // A trigger with the same id but a different type does not match, so one id can serve
        // several trigger types.
        var findItem = GetActTrigger(_trigger_id, AdventureEventTrigger.eTriggerType.TapNpc);
        if (findItem == null) { return false; }

        var is_enable_trigger = CauseTriggerAndErrorCheck(findItem);
        if (is_enable_trigger)
        {
            NullCheckUtil.Execute_Action(cb_onStartTrigger, _trigger_id);
        }

        return is_enable_trigger;
    }
    /// <summary>
    /// 플레이어 셀에 이동함
    /// </summary>
    public bool Check_OnPlayerMovedCell(int row, int col)
    {
        if (activeTrigger != null) { return false; }

        int triggerID = -1;
        // If the tile lookup does not report success, the id falls back to -1, and any negative id
        // means the tile has no trigger.
        if (!NullCheckUtil.Execute_Func(cb_getTileTriggerKey, row, col, out triggerID))
            triggerID = -1;

        if (triggerID < 0) { return false; }

        var findItem = GetActTrigger(triggerID, AdventureEventTrigger.eTriggerType.MoveOnPlayer);
        if (findItem == null) { return false; }

        // This is a check only, so activeTrigger stays unchanged.
        return true;
    }

    public bool OnPlayerMovedCell(int row, int col)
    {
        if (activeTrigger != null) { return false; }

        int triggerID = -1;
        if (!NullCheckUtil.Execute_Func(cb_getTileTriggerKey, row, col, out triggerID))
            triggerID = -1;

        if (triggerID < 0) { return false; }

        var findItem = GetActTrigger(triggerID, AdventureEventTrigger.eTriggerType.MoveOnPlayer);
        if (findItem == null) { return false; }

        var is_enable_trigger = CauseTriggerAndErrorCheck(findItem);
        if (is_enable_trigger)
        {
            NullCheckUtil.Execute_Action(cb_onStartTrigger, findItem.triggerID);
        }

        return is_enable_trigger;
    }

    /// <summary>
    /// 트리거 ID 값으로 View_OffsetX, Y 값을 Vector2 값으로 리턴
    /// </summary>
    public Vector2 GetTriggerViewOffset(int _trigger_id)
    {
        // Unlike the lookups that fire triggers, this skips the flag check, so an offset is
        // returned even while the trigger's flag is off; unknown or disabled ids give
        // Vector2.zero.
        var findItems = triggerData.Where(eventTrigger =>
            eventTrigger.isEnabled &&
            eventTrigger.triggerID == _trigger_id);

        var findItem = findItems.FirstOrDefault();
        if (findItem == null) { return Vector2.zero; }

        return new Vector2(findItem.posXOffsetView, findItem.posYOffsetView);
    }

    /// <summary>
    /// 이벤트 트리거의 동작이 끝났을때 호출
    ///  - 현재 실행중인 이벤트 트리거를 클리어
    /// </summary>
    public void OnEndEvent()
    {
        // Passes -1 to the end callback when nothing was active, for example on a second call. The
        // trigger is cleared before the callback, so the callback can fire the next trigger.
        int cur_key = activeTrigger == null ? -1 : activeTrigger.triggerID;
        activeTrigger = null;
        NullCheckUtil.Execute_Action(cb_onEndTrigger, cur_key);
    }

    private bool IsEnableFlag(string targetFlagKey)
    {
        // Without a flag manager every flag reads as off, so no trigger passes the flag test.
        if (flagManager == null) { return false; }
        return flagManager.CheckFlag(targetFlagKey);
    }

    /// <summary>
    /// 이벤트 트리거를 트리거아이디를 기반으로 GET
    /// </summary>
    public AdventureEventTrigger GetActTrigger(int _triggerId)
    {
        // Public variant with no type filter. It returns the first enabled, flag-passing trigger
        // with this id, or null.
        var findItems = triggerData.Where(eventTrigger =>
            eventTrigger.isEnabled &&
            eventTrigger.triggerID == _triggerId &&
            IsEnableFlag(eventTrigger.flagCheckTarget));

        var findItem = findItems.FirstOrDefault();
        return findItem;
    }
    /// <summary>
    /// 이벤트 트리거를 트리거아이디, 이벤트 트리거 타입을 기반으로 GET
    /// </summary>
    private AdventureEventTrigger GetActTrigger(int _triggerId, AdventureEventTrigger.eTriggerType _type)
    {
        var findItems = triggerData.Where(eventTrigger =>
                eventTrigger.isEnabled &&
                eventTrigger.triggerType == _type &&
                eventTrigger.triggerID == _triggerId &&
                IsEnableFlag(eventTrigger.flagCheckTarget));

        var findItem = findItems.FirstOrDefault();
        return findItem;
    }
    /// <summary>
    /// 활성화된 트리거중, 이벤트 트리거 타입으로 동작할수있는 트리거 Get
    /// </summary>
    private IEnumerable<AdventureEventTrigger> FindActTriggersByType(AdventureEventTrigger.eTriggerType _type)
    {
        // The query is lazy: the isEnabled and flag tests run when the caller enumerates it, so
        // flags are read at that moment.
        var findItems = triggerData.Where(eventTrigger =>
            eventTrigger.isEnabled &&
            eventTrigger.triggerType == _type &&
            IsEnableFlag(eventTrigger.flagCheckTarget));
		
        return findItems;
    }
    /// <summary>
    /// 트리거아이디를 기반으로 트리거정보 획득
    /// </summary>
    public AdventureEventTrigger GetTrigger(int _triggerId)
    {
        // Skips the flag check but still excludes triggers whose isEnabled is false.
        var findItems = triggerData.Where(eventTrigger =>
            eventTrigger.isEnabled && eventTrigger.triggerID == _triggerId);

        var findItem = findItems.FirstOrDefault();
        return findItem;
    }
    /// <summary>
    /// 트리거를 동작 시킴
    /// </summary>
    private bool CauseTriggerAndErrorCheck(AdventureEventTrigger _trigger)
    {
        bool is_able_trigger = IsAbleToCallTrigger(_trigger);
        if (!is_able_trigger) { return false; }

        activeTrigger = _trigger;
        return true;
    }
    /// <summary>
    /// 트리거를 동작시킬수있는지
    /// </summary>
    private bool IsAbleToCallTrigger(AdventureEventTrigger _trigger)
    {
        if (activeTrigger != null) { return false; }

        bool is_my_function = false;
        // The event counts as accepted only when Execute_Func reports the callback ran and the
        // callback itself returned true.
        bool result_is_function = NullCheckUtil.Execute_Func(cb_eventCause, _trigger.triggerID, _trigger.eventID, out is_my_function);

        bool is_able_trigger = is_my_function && result_is_function;
        return is_able_trigger;
    }


    public IEnumerable<int> GetTriggerIdsByViewFlag(string _flagName)
    {
        // Matches flag_view_CheckTarget exactly and does not filter on isEnabled, so disabled
        // triggers are included.
        var ids = triggerData.Where(_item => _item.flag_view_CheckTarget == _flagName)
            .Select(_item => _item.triggerID);
        return ids;
    }

    /// <summary>
    /// 박스 오픈 상태에 따른 플래그 설정
    /// </summary>
    public void SetBoxOpenStateFlag(eBoxState _state)
    {
        var eBoxStatesList = Enum.GetValues(typeof(eBoxState));
        foreach (var eBoxStateItem in eBoxStatesList)
        {
            // Exactly one box_state_ flag ends up true. For Opened, box_state_Opened is true,
            // while box_state_None, box_state_Opening and box_state_Cancel are false.
            flagManager.SetFlag("box_state_" + eBoxStateItem.ToString(), eBoxStateItem.Equals(_state));
        }
    }

    public void SetBossAlive(bool _isAlive)
    {
        // Writes both flags so BossAlive and BossDead always hold opposite values for flag checks.
        flagManager.SetFlag(BOSS_ALIVE_FLAG_NAME, _isAlive);
        flagManager.SetFlag(BOSS_DEAD_FLAG_NAME, !_isAlive);
    }
    /// <summary>
    /// 구데타마의 mode에 따른 플래그 설정
    /// </summary>
    public void SetBraveWalker(bool _isBrave)
    {
        flagManager.SetFlag(BRAVE_WALKER_FLAG_NAME, _isBrave);
    }
}
