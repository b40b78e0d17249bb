/*
 * Scales a shadow transform down as its Z distance from the viewer grows, reaching zero at the
 * configured maximum distance.
 */
using UnityEngine;

/// <summary>
/// ターゲットのViwerからの距離に合わせたスケーリングを実行する
/// </summary>
public class BattleDistanceScaler
{
    /// <summary>
    /// 視認者からの最大Z軸での距離
    /// </summary>
    private float m_max_z_length = 87;



    /// <summary>
    /// 視認者からの最大Z軸の距離設定
    /// </summary>
    /// <param name="_z_length"></param>
    public void SetMaxLength(float _z_length)
    {
        m_max_z_length = _z_length;
    }

    /// <summary>
    /// 表示のスケーリング更新
    /// </summary>
    /// <param name="_shadow_transform">更新したいオブジェクトのトランスフォーム</param>
    /// <param name="_world_viewer_pos">視認者の現在のワールド座標</param>
    /// <param name="_owner_transform">キャラクターの足元</param>
    public void UpdateScale
        (
            Transform _shadow_transform,
            Vector3 _world_viewer_pos,
            Transform _owner_transform
        )
    {
        float _distance = _shadow_transform.position.z - _world_viewer_pos.z;
        // A max of zero gives scale 0. Otherwise, with the default max of 87, a distance of 43.5
        // gives 1 - 0.5 = 0.5; distances of 0 or less give 1, and 87 or more give 0.
        float _normal = (m_max_z_length == 0) ? 0 : 1.0f - Mathf.Clamp01(_distance / m_max_z_length);
        float _scale = _normal;
        _shadow_transform.localScale = new Vector3(_scale, _scale, 1f);
    }
    
}
