/*
 * Forwards Unity's 2D trigger enter and exit callbacks to the assignable delegates, passing the
 * other collider.
 */
using System;
using UnityEngine;

public class WorldShieldEventReceiver : MonoBehaviour
{
    public Action<Collider2D> onTriggerEnter2D;
    public Action<Collider2D> onTriggerExit2D;

    private void OnTriggerEnter2D(Collider2D other)
    {
        NullCheckUtil.Execute_Action(onTriggerEnter2D, other);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        NullCheckUtil.Execute_Action(onTriggerExit2D, other);
    }
}
