/*
 * Relays Unity's 2D collision and trigger messages to assignable callbacks, so other code can
 * react to contacts on this object without its own physics message methods. RequireComponent makes
 * Unity add a Collider2D if one is missing, since nothing is received without one.
 */
using UnityEngine;

/// <summary>
/// Collider2Dからイベントを受け取るにゅ♥
/// </summary>
[RequireComponent(typeof(Collider2D))]
public class Collider2DReciever : MonoBehaviour
{
    /// <summary>
    /// 衝突開始時のコールバック
    /// </summary>
    public System.Action<Collision2D> onCollisionEnter2D;

    /// <summary>
    /// 衝突終了時のコールバック
    /// </summary>
    public System.Action<Collision2D> onCollisionExit2D;

    /// <summary>
    /// 衝突中のコールバック
    /// </summary>
    public System.Action<Collision2D> onCollisionStay2D;

    /// <summary>
    /// 接触開始時のコールバック
    /// </summary>
    public System.Action<Collider2D> onTriggerEnter2D;

    /// <summary>
    /// 接触終了時のコールバック
    /// </summary>
    public System.Action<Collider2D> onTriggerExit2D;

    /// <summary>
    /// 接触中のコールバック
    /// </summary>
    public System.Action<Collider2D> onTriggerStay2D;

    //================================================================================
    private void OnCollisionEnter2D(Collision2D _other)
    {
        // Collision callbacks receive the Collision2D contact data, and trigger callbacks receive
        // only the other Collider2D.
        NullCheckUtil.Execute_Action(onCollisionEnter2D, _other);
    }
    //================================================================================
    private void OnCollisionExit2D(Collision2D _other)
    {
        NullCheckUtil.Execute_Action(onCollisionExit2D, _other);
    }
    //================================================================================
    private void OnCollisionStay2D(Collision2D _other)
    {
        // Unity sends Stay messages on each physics update while the contact lasts, so this
        // callback can run many times per collision.
        NullCheckUtil.Execute_Action(onCollisionStay2D, _other);
    }
    //================================================================================
    private void OnTriggerEnter2D(Collider2D _other)
    {
        // Trigger messages arrive instead of collision messages when one of the colliders is
        // marked as a trigger.
        NullCheckUtil.Execute_Action(onTriggerEnter2D, _other);
    }
    //================================================================================
    private void OnTriggerExit2D(Collider2D _other)
    {
        NullCheckUtil.Execute_Action(onTriggerExit2D, _other);
    }
    //================================================================================
    private void OnTriggerStay2D(Collider2D _other)
    {
        // Runs on each physics update while the other collider stays inside the trigger.
        NullCheckUtil.Execute_Action(onTriggerStay2D, _other);
    }
}
