/*
 * Drives the party HP bar. SetHP writes the numbers, moves the main slider at once, colours the
 * bar by HP ratio and retargets a trailing damage slider. UpdateHP is called each frame by Update
 * when auto_update is set, or otherwise by the owner. It eases the damage slider toward the new
 * ratio and pulses the low-HP warning's alpha. Init must run first so the pulse has its range and
 * the warning starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BattlePartyHP : MonoBehaviour
{
    [SerializeField]
    Slider m_partyHPSlider;
    [SerializeField]
    Slider m_partyHPDamageSlider;

    [SerializeField]
    Image m_partyHPImage;

    [SerializeField]
    TextMeshProUGUI m_party_hp_text;
    [SerializeField]
    TextMeshProUGUI m_party_max_hp_text;

    [SerializeField]
    Image m_partyHpWarning;
    [SerializeField]
    TextMeshProUGUI m_player_level_text;

    [HideInInspector]
    public bool auto_update = false;

    SmoothNormalize m_partyDamageSmooth = new SmoothNormalize();

    SmoothNormalize m_warningSmooth = new SmoothNormalize();

    /// <summary>
    /// The warning's alpha swings between MIN and MAX, and the warning shows when the HP ratio is
    /// at or below LINE.
    /// </summary>
    static readonly float PARTY_WARNING_MAX = 0.55f;
    static readonly float PARTY_WARNING_MIN = 0.2f;
    static readonly float PARTY_WARNING_LINE = 0.1f;

    public void Init()
    {
        InitializeWarningSmooth();
        if (m_partyHpWarning) {
            m_partyHpWarning.gameObject.SetActive(false);
        }
        UpdatePlayerLevel();
    }

    public void UpdatePlayerLevel()
    {
        if(m_player_level_text) {
            m_player_level_text.text = DB.GetPlayerLevel().ToString();
        }
    }

    //	HPを更新する
    public void SetHP(int _before_hp, int _after_hp,int _max_hp)
    {
        if( m_party_hp_text != null ) {
            m_party_hp_text.text = _after_hp.ToString();
        }
        if( m_party_max_hp_text != null ) {
            m_party_max_hp_text.text = _max_hp.ToString();
        }
        // A zero current or max HP yields 0, which avoids dividing by zero, and the clamp keeps
        // the ratio in 0..1. Example: 300 of 1200 gives 0.25; 100 of 1200 gives about 0.083, which
        // is at or below 0.1 and turns the warning on.
        UpdatePartyHP(_after_hp == 0 || _max_hp == 0 ? 0 : Mathf.Clamp01((float)_after_hp / (float)_max_hp ));
    }

    //	画像を更新する
    void UpdatePartyHP(float _normalizeHP)
    {
        m_partyHPSlider.value = _normalizeHP;

        if( m_partyHPImage != null ) {
            if( _normalizeHP > GameDataWarehouse.PARTY_BIG_HP_LINE ) {
                m_partyHPImage.color = GameDataWarehouse.PARTY_HP_BIG;
            } else if( _normalizeHP < GameDataWarehouse.PARTY_WARNING_HP_LINE ) {
                m_partyHPImage.color = GameDataWarehouse.PARTY_HP_MIN;
            } else {
                m_partyHPImage.color = GameDataWarehouse.PARTY_HP_HALF;
            }
        }

        // The damage slider is not set here; UpdateHP eases it toward this ratio, so it trails the
        // main slider.
        m_partyDamageSmooth.SetTargetNormal( _normalizeHP );
        UpdateHpWarningActive(_normalizeHP);
    }

    /// <summary>
    /// 警戒警告演出用の初期設定
    /// </summary>
    void InitializeWarningSmooth()
    {
        m_warningSmooth.SetStartNormal(PARTY_WARNING_MIN);
        m_warningSmooth.SetTargetNormal(PARTY_WARNING_MAX);
        m_warningSmooth.m_wait_sec = 0.0f;
        m_warningSmooth.m_move_sec = 0.5f;
    }

    /// <summary>
    /// 警戒警告演出のアップデート
    /// </summary>
    void UpdateWarningSmooth()
    {
        if (!m_partyHpWarning)
        {
            return;
        }

        if (m_warningSmooth == null)
        {
            return;
        }

        // The direction comes from whether the target is below the start. Once the eased value
        // reaches the target the endpoints swap, so alpha runs 0.2 to 0.55 and back, 0.5 seconds
        // each way.
        if (m_warningSmooth.target_normal <= m_warningSmooth.start_normal)
        {
            if (m_warningSmooth.smoothNormalize <= m_warningSmooth.target_normal)
            {
                m_warningSmooth.SetTargetNormal(PARTY_WARNING_MAX);
                m_warningSmooth.SetStartNormal(PARTY_WARNING_MIN);
            }
        }
        else
        {
            if (m_warningSmooth.smoothNormalize >= m_warningSmooth.target_normal)
            {
                m_warningSmooth.SetTargetNormal(PARTY_WARNING_MIN);
                m_warningSmooth.SetStartNormal(PARTY_WARNING_MAX);
            }
        }
        m_warningSmooth.Update();

        m_partyHpWarning.color = new Color(m_partyHpWarning.color.r, m_partyHpWarning.color.g, m_partyHpWarning.color.b, m_warningSmooth.smoothNormalize);

    }

    /// <summary>
    /// HP警戒バーのアクティブ状態を更新する
    /// </summary>
    void UpdateHpWarningActive(float _normalizeHp)
    {
        if (!m_partyHpWarning)
        {
            return;
        }
        bool is_active = _normalizeHp <= PARTY_WARNING_LINE;
        // Toggles the object only when the state actually changes.
        if (m_partyHpWarning.gameObject.activeSelf != is_active)
        {
            m_partyHpWarning.gameObject.SetActive(is_active);
        }
    }

	//	HPの更新中の描画色を更新する
	public void UpdateHP()
	{
        m_partyDamageSmooth.Update();
        UpdateWarningSmooth();

        if ( m_partyHPDamageSlider == null ) {
			return;
		}

		m_partyHPDamageSlider.value = m_partyDamageSmooth.smoothNormalize;
	}

    void Update()
    {
        if( !auto_update ) {
            return;
        }
        UpdateHP();
    }

}
