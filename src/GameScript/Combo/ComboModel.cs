/*
 * Counts consecutive hits and turns the count into a power multiplier. A hit adds one, a miss or
 * ResetCombo sets the count to zero, and SetCombo passes every new value to onChangeCombo.
 * GetMagicComboPowerRate maps a count onto the stepped MAGIC_COMBO_TABLE, clamping to the first
 * and last entries.
 */
using System.Collections.Generic;
using System.Linq;

public class ComboModel
{
    public System.Action<int> onChangeCombo; //コンボカウントが変わったら

    int m_combo_count;
    /// <summary>
    /// Pairs of (minimum combo, rate). A lookup takes the entry with the largest key not above the
    /// combo, so every count from 10 to 19 gets the key-10 rate.
    /// </summary>
    List<KeyValuePair<int, float>> MAGIC_COMBO_TABLE = new List<KeyValuePair<int, float>> {
        new KeyValuePair<int, float> (1, 0.8f) ,
        new KeyValuePair<int, float> (2, 0.9f) ,
        new KeyValuePair<int, float> (3, 1.0f) ,
        new KeyValuePair<int, float> (4, 1.05f) ,
        new KeyValuePair<int, float> (5, 1.1f) ,
        new KeyValuePair<int, float> (6, 1.15f) ,
        new KeyValuePair<int, float> (7, 1.2f) ,
        new KeyValuePair<int, float> (8, 1.25f) ,
        new KeyValuePair<int, float> (9, 1.3f) ,
        new KeyValuePair<int, float> (10, 1.35f) ,
        new KeyValuePair<int, float> (20, 1.4f) ,
        new KeyValuePair<int, float> (30, 1.45f) ,
        new KeyValuePair<int, float> (40, 1.5f) ,
    };
    public void UpdateCombo(bool _is_hit)
    {
        //連続してヒットしたら。
        if (_is_hit)
        {
            SetCombo(m_combo_count + 1);
        }
        else
        {
            SetCombo(0);
        }
    }
    //コンボをリセットするにゅ
    public void ResetCombo()
    {
        SetCombo(0);
    }
    public void SetCombo(int _combo)
    {
        m_combo_count = _combo;
        // Fires on every call, even when the value is unchanged, so a reset from 0 to 0 still
        // notifies.
        NullCheckUtil.Execute_Action(onChangeCombo, _combo);
    }
    public int GetComboCount()
    {
        return m_combo_count;
    }
    public float GetMagicComboPowerRate(int _combo)
    {
        if (MAGIC_COMBO_TABLE.Count <= 0)
        {
            //テーブル0の場合は1.0で返す
            return 1.0f;
        }
        var min_combo = MAGIC_COMBO_TABLE.Min(_item => _item.Key);
        var max_combo = MAGIC_COMBO_TABLE.Max(_item => _item.Key);
        // A combo of 0 or a negative one clamps to key 1 and gives 0.8.
        if (_combo <= min_combo)
        {
            //最小コンボ数以下のコンボ時にはその範囲の値を返す
            return MAGIC_COMBO_TABLE.FirstOrDefault(_item => _item.Key == min_combo).Value;
        }
        else if (_combo >= max_combo)
        {
            //最大コンボ数以上のコンボ時にはその範囲の値を返す
            return MAGIC_COMBO_TABLE.FirstOrDefault(_item => _item.Key == max_combo).Value;
        }
        else
        {
            // For example, combo 15 keeps keys 1 to 10, and the first in descending order is 10,
            // so the rate is 1.35.
            return MAGIC_COMBO_TABLE.Where(_item => _item.Key <= _combo).OrderByDescending(_item => _item.Key).FirstOrDefault().Value;
        }
    }
    public float GetMagicComboPowerRate()
    {
        return GetMagicComboPowerRate(GetComboCount());
    }
}
