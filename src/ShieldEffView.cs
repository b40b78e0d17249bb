/*
 * Plays a one-shot shield break or guard animation and hides the object when it finishes. Opening
 * activates the object, rebinds the Animator and starts the named state from time zero. Update
 * closes the view once that state's normalized time reaches 1.
 */
using UnityEngine;

public class ShieldEffView : MonoBehaviour
{
    private enum eStateKey
    {
        Idle,

        Break,

        Block,
    }
    /// <summary>
    /// Indexed by eStateKey, so the order must match the enum. Block plays the Guard state.
    /// </summary>
    private string[] STATE_NAMES = new string[]{
        "Btl_Shield_Idle",
        "Btl_Shield_Break",
        "Btl_Shield_Guard",
    };

    [SerializeField]
    private Animator m_animator;

    private eStateKey m_current_key;
    public bool isEnable{
        get{
            return m_is_enable;
        }
    }
    private bool m_is_enable;

    public void OpenBreak()
    {
        StartAnimation(eStateKey.Break);
    }
    public void OpenBlock()
    {
        StartAnimation(eStateKey.Block);
    }
    private void StartAnimation(eStateKey _key)
    {
        gameObject.SetActive(true);
        m_is_enable = true;
        m_current_key = _key;

        m_animator.Rebind();
        m_animator.Play(STATE_NAMES.GetDataFromList((int)m_current_key), 0, 0);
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

        AnimatorStateInfo _anim_info = m_animator.GetCurrentAnimatorStateInfo(0);
        // Frames where a different state is current are skipped, so the finish test applies only
        // to the state started last.
        if (!_anim_info.IsName(STATE_NAMES.GetDataFromList((int)m_current_key)))
        {
            return;
        }

        if (_anim_info.normalizedTime >= 1.0f)
        {
            Close();
        }
    }
   
}
