/*
 * Plays one pooled shield up/down effect. Opening activates only the child objects listed for the
 * state, and the effect closes itself after that state's fixed duration. ShieldIcon checks
 * isEnable to decide when an instance can be reused.
 */
using System.Linq;
using UnityEngine;

public class ShieldIconEffView : MonoBehaviour
{
    public enum eShieldIconState
    {
        Idle,
        Up,
        Down,
    }
    private eShieldIconState m_current_key;

    /// <summary>
    /// パーティクルの待機時間
    /// </summary>
    private float[] PARTICLE_LENGTH = new float[] { 0, 0.5f, 0.5f };
    /// <summary>
    /// Indexed by eShieldIconState, matching PARTICLE_LENGTH. Idle lists no children, so it shows
    /// nothing.
    /// </summary>
    private string[][] OBJECT_TARGETS = new string[][]{
        new string[]{},
        new string[]{ "Charge" },
        new string[]{ "Damage" },
    };

    public bool isEnable{
        get{
            return m_is_enable;
        }
    }
    private bool m_is_enable;
    private float m_target_sec;
    private float m_sum_sec;
    private Transform m_this_transform;
    private Transform get_this_transform
    {
        get
        {
            if(m_this_transform == null)
            {
                m_this_transform = transform;
            }
            return m_this_transform;
        }
    }


    public void OpenUp()
    {
        StartAnimation(eShieldIconState.Up);
    }
    public void OpenDown()
    {
        StartAnimation(eShieldIconState.Down);
    }
    private void StartAnimation(eShieldIconState _key)
    {
        gameObject.SetActive(true);
        m_is_enable = true;
        m_current_key = _key;

        SwitchObject();


        m_target_sec = PARTICLE_LENGTH.GetDataFromList((int)_key);
        m_sum_sec = 0;
    }

    private void SwitchObject()
    {
        int count = get_this_transform.childCount;
        for (int i = 0; i < count; ++i)
        {
            Transform child = get_this_transform.GetChild(i);
            // Children whose name is listed are shown and all others hidden. For example, Up shows
            // "Charge" and hides "Damage".
            child.gameObject.SetActive(OBJECT_TARGETS[(int)m_current_key].Contains(child.name));
        }
    }


    public void Close()
    {
        m_is_enable = false;
        gameObject.SetActive(false);
    }
    private void Update()
    {
        if (!isEnable)
        {
            return;
        }

        // The clamp stops the timer at the target. Up and Down close after 0.5 s, and a zero
        // target closes on the first Update.
        m_sum_sec = Mathf.Clamp(m_sum_sec + Time.deltaTime, 0, m_target_sec);
        if (m_sum_sec >= m_target_sec)
        {
            Close();
        }
    }
}
