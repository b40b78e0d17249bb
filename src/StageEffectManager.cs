/*
 * Keeps one PlayObjectPool per effect category; each pool loads prefab variants from its
 * category's resource folder and reports back through three callbacks. When a Skill or Item
 * original is first created, the effect names listed on its BattleSkillAnimationEff are queued for
 * loading into the Enemy, Unit and Window pools. Every created instance gets callbacks that start
 * those effects, so one skill effect can trigger others. A shared z offset moves down for each
 * started effect and back up as effects end, so overlapping effects stack in depth. OnEndEffect
 * receives the task key of each finished effect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class StageEffectManager
{
	/// <summary>
	/// 複数回なりそうなエフェクトが用いる、段差
	/// </summary>
    private const float OnceEffZAdd = 0.05f;

    public enum eEffType
    {
        Skill,
        Unit,
        Enemy,
        Item,

        Attach,
        Window,
    }

	/// <summary>
	/// キー：種別　値：パス
	/// </summary>
    private Dictionary<eEffType, string> m_paths;

    /// <summary>
    /// The constructor fills this with an entry for every eEffType value, so the type checks below
    /// fail only for values outside the enum.
    /// </summary>
    private Dictionary<eEffType, PlayObjectPool> m_pools;

    /// <summary>
    /// Running z offset given to the next started effect.
    /// </summary>
    private float m_effZAddPos;

    /// <summary>
    /// 終了時に呼ばれる関数
    /// </summary>
    public System.Action<int> OnEndEffect {get;set;}

    public StageEffectManager()
    {
        m_paths = new Dictionary<eEffType, string>()
        {
            {eEffType.Skill, "Prefabs/Eff_Skill"},
            {eEffType.Unit, "Prefabs/Eff_MainUnit"},
            {eEffType.Enemy, "Prefabs/Eff_Enemy"},
            {eEffType.Item, "Prefabs/eff_item"},

            {eEffType.Attach, "Prefabs/Eff_Attach"},
            {eEffType.Window, "Prefabs/Eff_Window"},
        };

        // Each pool's callbacks capture its own type, so the shared handlers know which pool
        // fired.
        m_pools = new Dictionary<eEffType, PlayObjectPool>()
        {
            {eEffType.Skill, new PlayObjectPool() {
                onOnceCreated = (_key) => OnCreatedOriginalOnce(eEffType.Skill, _key),
                createPlayObjectAfterProcess = (_key, _created) => OnCreatedOnce(eEffType.Skill, _key, _created),
                onEnd = (_key) => OnEnd(eEffType.Skill, _key),
            }},
            {eEffType.Unit, new PlayObjectPool() {
                onOnceCreated = (_key) => OnCreatedOriginalOnce(eEffType.Unit, _key),
                createPlayObjectAfterProcess = (_key, _created) => OnCreatedOnce(eEffType.Unit, _key, _created),
                onEnd = (_key) => OnEnd(eEffType.Unit, _key),
            }},
            {eEffType.Enemy, new PlayObjectPool() {
                onOnceCreated = (_key) => OnCreatedOriginalOnce(eEffType.Enemy, _key),
                createPlayObjectAfterProcess = (_key, _created) => OnCreatedOnce(eEffType.Enemy, _key, _created),
                onEnd = (_key) => OnEnd(eEffType.Enemy, _key),
            }},
            {eEffType.Item, new PlayObjectPool() {
                onOnceCreated = (_key) => OnCreatedOriginalOnce(eEffType.Item, _key),
                createPlayObjectAfterProcess = (_key, _created) => OnCreatedOnce(eEffType.Item, _key, _created),
                onEnd = (_key) => OnEnd(eEffType.Item, _key),
            }},

            {eEffType.Attach, new PlayObjectPool() {
                onOnceCreated = (_key) => OnCreatedOriginalOnce(eEffType.Attach, _key),
                createPlayObjectAfterProcess = (_key, _created) => OnCreatedOnce(eEffType.Attach, _key, _created),
                onEnd = (_key) => OnEnd(eEffType.Attach, _key),
            }},
            {eEffType.Window, new PlayObjectPool() {
                onOnceCreated = (_key) => OnCreatedOriginalOnce(eEffType.Window, _key),
                createPlayObjectAfterProcess = (_key, _created) => OnCreatedOnce(eEffType.Window, _key, _created),
                onEnd = (_key) => OnEnd(eEffType.Window, _key),
            }},
        };
    }

	/// <summary>
	/// プールたちを所属させる親Transformを取得する
	/// </summary>
    Transform GetParentTransform(eEffType _type)
    {
        if(!IsValidPoolType(_type))
        {
            return null;
        }
        return m_pools[_type].GetParent();
    }
    
    /// <summary>
    /// 引数のインデックスのエフェクトが終了したかどうか
    /// </summary>
    public bool IsEndSkillEffect(int _index)
    {
        // Skill always has a pool, so this lookup needs no type check.
        return m_pools[eEffType.Skill].IsEnded(_index);
    }

    /// <summary>
    /// 指定したエフェクトを再生できるようにプールにロードする
    /// 
    /// </summary>
    public void AddEffect(eEffType _type, string _name)
    {
        // Loads asynchronously from the type's folder; the effect name serves both as the pool key
        // and as the resource name.
        m_pools[_type].AddLoadAsync(_name, m_paths[_type], _name);
    }

    /// <summary>
    /// プールたちを所属させる親Transformを設定する
    /// </summary>
    public void SetParent(eEffType _type, Transform _parent)
    {
        if (!IsValidPoolType(_type))
        {
            return;
        }
        m_pools[_type].SetParent(_parent);
    }

	/// <summary>
	/// 引数の文字列が指すエフェクトを再生する
	/// </summary>
	/// <returns>処理用キー。エフェクトプールや終了時関数を用いてタスクキューを正しく終了するのに用いる</returns>
    public int StartEffect(eEffType _type, string _name, int _taskKey = -1)
    {
        if (!IsValidPoolType(_type))
        {
            return -1;
        }

        // 全てのエフェクトが終了した状態でここに来た場合、加算値をリセット
        if (m_pools.All(_item => _item.Value.IsAllEnded()))
        {
            m_effZAddPos = 0;
        }

        // Example: three effects started while nothing is playing get offsets -0.05, -0.10 and
        // -0.15. Once all pools report ended, the offset returns to 0, so the next start gets
        // -0.05 again.
        m_effZAddPos -= OnceEffZAdd;
        
        // Returns the pool's key for this play, or -1 for an unknown type; pass it to EndEffect to
        // stop this instance.
        return m_pools[_type].PlayObject(_name, _taskKey, m_effZAddPos);
    }

	/// <summary>
	/// 特定のエフェクトを、タスクキー指定で終了させる
	/// </summary>
    public void EndEffect(eEffType _type, int _taskKey)
    {
        if (!IsValidPoolType(_type))
        {
            return;
        }
        m_pools[_type].StopObject(_taskKey);
    }


	/// <summary>
	/// 全プールに終了を伝える
	/// </summary>
    public void EndEffectAll()
    {
        foreach (eEffType _key in Enum.GetValues(typeof(eEffType)))
        {
            m_pools[_key].StopAll();
        }
        // Everything is stopped, so the depth offset starts over.
        m_effZAddPos = 0;
    }

	/// <summary>
	/// 引数の種類の全プールに終了を伝える
	/// </summary>
    public void EndEffectAll(eEffType _type)
    {
        if(!m_pools.ContainsKey(_type))
        {
            return;
        }
        // Unlike EndEffectAll(), this leaves the depth offset unchanged.
        m_pools[_type].StopAll();
    }

	/// <summary>
	/// 引数の種類のプールを削除する
	/// </summary>
    public void UnLoad(eEffType _type)
    {
        if (!IsValidPoolType(_type))
        {
            return;
        }
        m_pools[_type].Unload();
    }

	/// <summary>
	/// 全プールを削除する
	/// </summary>
    public void UnLoadAll()
    {
        foreach(KeyValuePair<eEffType, PlayObjectPool> _item in m_pools)
        {
            _item.Value.Unload();
        }
    }

	/// <summary>
	/// 再生準備する前処理
	/// </summary>
    void OnCreatedOriginalOnce(eEffType _type, string _key)
    {
        switch (_type)
        {
            case eEffType.Skill:
            case eEffType.Item:
				// Only Skill and Item prefabs name follow-up effects; their names are preloaded
				// here so those effects are ready when the skill calls for them.
				IPlayObject original = m_pools[_type].GetOriginal(_key);
                BattleSkillAnimationEff script = original.GetGameObject().GetComponent<BattleSkillAnimationEff>();
                if (!StringUtil.IsNullOrEmptyOrWhiteSpace(script.enemyEffectName))
                {
                    AddEffect(eEffType.Enemy, script.enemyEffectName);
                }
                if (!StringUtil.IsNullOrEmptyOrWhiteSpace(script.unitEffectName))
                {
                    AddEffect(eEffType.Unit, script.unitEffectName);
                }
                if (!StringUtil.IsNullOrEmptyOrWhiteSpace(script.windowEffectName))
                {
                    AddEffect(eEffType.Window, script.windowEffectName);
                }
                break;
        }
    }

	/// <summary>
	/// 再生準備する時の後処理。次エフェクトを用いる時のビハイビア設定
	/// </summary>
    void OnCreatedOnce(eEffType _type, string _key, IPlayObject _playObject)
    {
        BattleSkillAnimationEff script = _playObject.GetGameObject().GetComponent<BattleSkillAnimationEff>();
        // These run StartEffect on the named effect when the instance asks for it, so nested
        // effects also take the next depth step.
        script.onCallEnemyEffect = (_str) => StartEffect(eEffType.Enemy, _str);
        script.onCallUnitEffect = (_str) => StartEffect(eEffType.Unit, _str);
        script.onCallWindowEffect = (_str) => StartEffect(eEffType.Window, _str);
    }

    void OnEnd(eEffType _type, int _taskKey)
    {
        if (!IsValidPoolType(_type))
        {
            return;
        }
        // Moves every instance in the pool 0.05 forward to close the gap left by the ending
        // effect, then stops it and raises the shared offset by the same step.
        foreach (int _index in m_pools[_type].GetIndexes())
        {
            m_pools[_type].AddZ(_index, OnceEffZAdd);
        }
        m_pools[_type].StopObject(_taskKey);
        m_effZAddPos += OnceEffZAdd;
        
        // Passes the finished task key to OnEndEffect when a handler is set.
        NullCheckUtil.Execute_Action(OnEndEffect, _taskKey);
    }

    bool IsValidPoolType(eEffType _type)
    {
        if(m_pools.ContainsKey(_type))
        {
            return true;
        }
        return false;
    }
}
