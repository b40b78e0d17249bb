/*
 * Places a shadow at the owner's x and z, with height from depth as z / 20 − 5.57 (z 20 gives
 * −4.57), then adds the offset.
 */
using UnityEngine;

public static class ShadowPointUtil
{

    /// <summary>
    /// 依頼頂点と指定の位置
    /// </summary>
    public static Vector3 GetShadowPosition(Vector3 _shadow_owner_position, Vector3 _offset)
    {
        Vector3 base_pos = _shadow_owner_position;
        base_pos.y = _shadow_owner_position.z / 20.0f - 5.57f;
        return base_pos + _offset;
    }

}
