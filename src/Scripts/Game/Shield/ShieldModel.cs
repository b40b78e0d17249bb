/*
 * Tracks a shield's durability and open state as a plain class, so its owner must call Update
 * every frame and forward trigger enters and exits. All power changes go through SetPower, which
 * caps at the normal maximum or at the doubled over-maximum and raises onShieldValueChanged.
 * Opening starts a 0.4 second window, and blocks inside it report as just guards. IsShieldBlock
 * combines the recorded colliders with remaining power.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UIIcon;

public class ShieldModel
{
    // シールド最大値の補正項目の時に突然増える不具合の修正案の為の準備
    private List<KeyValuePair<GameClass.eJobType, float>> MAX_POWERS = new List<KeyValuePair<GameClass.eJobType, float>>() {
        new KeyValuePair<GameClass.eJobType, float>(GameClass.eJobType.None, 0.0f),
        new KeyValuePair<GameClass.eJobType, float>(GameClass.eJobType.Normal, 5.0f),
        new KeyValuePair<GameClass.eJobType, float>(GameClass.eJobType.Attack, 5.0f),
        new KeyValuePair<GameClass.eJobType, float>(GameClass.eJobType.Defence, 10.0f),
        new KeyValuePair<GameClass.eJobType, float>(GameClass.eJobType.Magic, 5.0f),
        new KeyValuePair<GameClass.eJobType, float>(GameClass.eJobType.Speed, 5.0f),
    };

    public readonly float DAMAGE_PER_SEC;
    public const float MAX_POWER            = 5f;           // 耐久力に変換できる
    public const float SHIELD_DELAY_OPEN_SEC = 0.4f;        // シールドを開いて閉じるまで
    
    public Action onShieldBreak;            // シールドが壊れた
    public Action onShieldClose;            // シールドが閉じた
    public Action onShieldOpen;             // シールドが開いた
    public Action onDelayedShieldOpen;     // ジャストガードした
    public Action<float> onShieldValueChanged;

    private float m_max_power               = MAX_POWER;
    private float m_max_with_over_power     = MAX_POWER * 2f;
    private float m_shield_power            = MAX_POWER;

    private bool m_shield_opened; //true :開く
    private float m_delay_sec = 0f;
    /// <summary>
    /// Colliders that entered while the shield was open; a collider entering twice is stored twice
    /// and needs two exits to be removed.
    /// </summary>
    private List<Collider2D> m_collider_list = new List<Collider2D>();


    public void SetMaxPower(GameClass.eJobType _job_type)
    {
        float pre_max = m_max_power;

        // Job types missing from MAX_POWERS give a maximum of 0, because FirstOrDefault returns a
        // default pair.
        m_max_power = MAX_POWERS.FirstOrDefault(_item => _item.Key == _job_type).Value;
        m_max_with_over_power = m_max_power * 2f;

        // Current power is rescaled to keep its share of the maximum and rounded to a whole
        // number. For example, going from 5 to Defence's 10 with 3 power gives 6. A previous
        // maximum of 0 keeps the ratio at 1.
        ChangePowerByMagnification(pre_max <= 0f ? 1f : m_max_power / pre_max);
    }

    public void SetMaxPower(float _max_power)
    {
        float pre_max = m_max_power;

        m_max_power = _max_power;
        m_max_with_over_power = _max_power * 2f;

        ChangePowerByMagnification(pre_max <= 0f ? 1f : m_max_power / pre_max);
    }

    private void ChangePowerByMagnification(float _magnification)
    {
        SetPower(Mathf.RoundToInt(GetShieldPower() * _magnification), false);
    }
    
    public float GetShieldPower()
    {
        return m_shield_power;
    }

    public float GetMaxShieldPower()
    {
        return m_max_power;
    }

    public float GetOverMaxShieldPower()
    {
        return m_max_with_over_power;
    }
    
    public void OnDamageHit()
    {
        SubPower(1);
    }

    public void ResetPower()
    {
        SetPower(m_max_power, false);
    }

    public void AddPowerWithOver(float _power)
    {
        SetPower(m_shield_power + _power, true);
    }

    public void AddPower(float _power)
    {
        SetPower(m_shield_power + _power, false);
    }

    public void SubPower(float _power)
    {
        SetPower(m_shield_power - _power, true);
    }

    public void SetPower(float _power, bool _enable_over)
    {
        float max_power = _enable_over ? m_max_with_over_power : m_max_power;

        // Once power is at or above the chosen cap, it can only go down, floored at 0; a rise is
        // ignored, though the event still fires. For example, with max 5, over-max 10 and power 8,
        // AddPower(1) leaves 8, while SubPower(1) uses the over cap and yields 7.
        if (m_shield_power >= max_power)
        {
            if (m_shield_power >= _power)
            {
                m_shield_power = Mathf.Max(0f, _power);
            }
        }
        else
        {
            m_shield_power = Mathf.Clamp(_power, 0f, max_power);
        }
        NullCheckUtil.Execute_Action(onShieldValueChanged, m_shield_power);
    }

    /// <summary>
    /// Opening is refused when power is 0 or less, and it restarts the timing window even if the
    /// shield is already open.
    /// </summary>
    public bool ShieldOpen()
    {
        // シールド展開
        if(m_shield_power <= 0f)
		{
			return false;
		}

        m_shield_opened = true;
        m_delay_sec = 0f;
        NullCheckUtil.Execute_Action(onShieldOpen);

        return true;
    }

    public void ShieldClose()
    {
        m_shield_opened = false;
        m_delay_sec = 0f;

        NullCheckUtil.Execute_Action(onShieldClose);
    }

    private bool is_delay => DelayCheck(m_delay_sec);
    
    public void Update()
    {
        // Destroyed colliders compare equal to null in Unity, so they are purged every frame, even
        // while the shield is closed.
        m_collider_list.RemoveAll(_item => _item == null);

        if (!m_shield_opened)
        {
            return;
        }

        // 開いた 閉じるまで
        float pre = m_delay_sec;
        m_delay_sec = Mathf.Clamp(m_delay_sec + Time.deltaTime, 0f, SHIELD_DELAY_OPEN_SEC);

        // 猶予時間を使ったかどうか
        bool just_guard = !is_delay && DelayCheck(pre) && m_shield_power > 0f;

        // This is true only on the frame the clamped timer reaches 0.4. With 0.1 second frames it
        // reads 0.1, 0.2, 0.3, then 0.4, and that fourth frame has pre 0.3. On that frame the
        // drain and break checks are skipped.
        if (just_guard)
        {
            NullCheckUtil.Execute_Action(onDelayedShieldOpen);
        }
        else
        {
            // シールド値減少
            if (DAMAGE_PER_SEC != 0f)
            {
                SubPower(Time.deltaTime * DAMAGE_PER_SEC);
            }

            // Reaching 0 closes the shield directly, without raising onShieldClose.
            if (m_shield_power <= 0f)
            {
                m_shield_opened = false;
                m_delay_sec = 0f;

                NullCheckUtil.Execute_Action(onShieldBreak);
            }
        }
    }


    public void OnEnterShield(Collider2D _other)
    {
        if (!m_shield_opened)
        {
            return;
        }

        if(_other == null)
        {
            return;
        }

        m_collider_list.Add(_other);
    }

    public void OnExitShield(Collider2D _other)
    {
        if (!m_shield_opened)
        {
            // While closed, the exit is still removed so the list does not keep colliders that
            // leave after closing.
            m_collider_list.Remove(_other);
            return;
        }

        if (_other == null)
        {
            return;
        }

        m_collider_list.Remove(_other);
    }

    public bool isHittingAttack(Collider2D _other)
    {
        if (!m_shield_opened)
        {
            return false;
        }

        if (_other == null)
        {
            return false;
        }

        return m_collider_list.Contains(_other);
    }

    public bool IsShieldBlock(Collider2D _other)
    {
        if (_other == null)
        {
            return false;
        }

        if (m_shield_power <= 0f)
        {
            return false;
        }

        return isHittingAttack(_other);
    }

    public bool IsShieldBlock(Collider2D _other, out bool _is_just_guard)
    {
        _is_just_guard = false;

        var res = IsShieldBlock(_other);

        if (res)
        {
            // A block counts as a just guard while the timer is still under 0.4 seconds since
            // opening.
            _is_just_guard = is_delay;
        }

        return res;
    }

    private bool DelayCheck(float _sec)
    {
        return _sec < SHIELD_DELAY_OPEN_SEC;
    }
}
