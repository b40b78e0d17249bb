/*
 * Maps a shield value to a speed factor by a step lookup in a fixed table, with no interpolation
 * between entries.
 */
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// シールドと遅密度補正値.
/// </summary>
public class PartyAttackSpeedShieldModel {
  /// <summary>
  /// シールドごとの速度テーブル
  /// </summary>
  private List<KeyValuePair<float, float>> SPEED_TABLE = new List<KeyValuePair<float, float>>
  {
    new KeyValuePair<float, float> ( 0.0f, 0.8f ),
    new KeyValuePair<float, float> ( 1.0f, 0.85f ),
    new KeyValuePair<float, float> ( 2.0f, 0.9f ),
    new KeyValuePair<float, float> ( 3.0f, 0.9f ),
    new KeyValuePair<float, float> ( 4.0f, 0.95f ),
    new KeyValuePair<float, float> ( 5.0f, 1.0f ),
    new KeyValuePair<float, float> ( 6.0f, 1.0f ),
    new KeyValuePair<float, float> ( 7.0f, 1.0f ),
    new KeyValuePair<float, float> ( 8.0f, 1.0f ),
    new KeyValuePair<float, float> ( 9.0f, 1.0f ),
    new KeyValuePair<float, float> ( 10.0f, 1.0f),
    new KeyValuePair<float, float> ( 11.0f, 1.1f ),
    new KeyValuePair<float, float> ( 12.0f, 1.1f ),
    new KeyValuePair<float, float> ( 13.0f, 1.1f ),
    new KeyValuePair<float, float> ( 14.0f, 1.1f ),
    new KeyValuePair<float, float> ( 15.0f, 1.2f ),
    new KeyValuePair<float, float> ( 16.0f, 1.2f ),
    new KeyValuePair<float, float> ( 17.0f, 1.2f ),
		new KeyValuePair<float, float> ( 18.0f, 1.2f ),
		new KeyValuePair<float, float> ( 19.0f, 1.2f ),
    new KeyValuePair<float, float> ( 20.0f, 2.3f )
  };

  public float GetSpeed( float _shield ) {
    // An empty table leaves the speed at 1.
    if ( SPEED_TABLE.Count <= 0 ) {
      return 1.0f;
    }
    float min_shield = SPEED_TABLE.Min(_item => _item.Key);
    float max_shield = SPEED_TABLE.Max(_item => _item.Key);
    float _dis_shield = _shield;
    float _speed = 1.0f;
    // Values at or below the smallest key take its factor, so -3 gives 0.8; values at or above the
    // largest take its factor, so 25 gives 2.3.
    if ( _dis_shield <= min_shield ) {
      _speed = SPEED_TABLE.FirstOrDefault(_item => _item.Key == min_shield).Value;
    }
    else if ( _dis_shield >= max_shield ) {
    _speed = SPEED_TABLE.FirstOrDefault(_item => _item.Key == max_shield).Value;
    }
    else {
      // Otherwise the largest key not above the shield wins: 12.7 uses key 12 and gives 1.1, and
      // 19.9 still gives 1.2 until the shield reaches 20.
      _speed = SPEED_TABLE
        .Where(_item => _item.Key <= _dis_shield)
        .OrderByDescending(_item => _item.Key).FirstOrDefault().Value;
    }
    return _speed;
  }
}
