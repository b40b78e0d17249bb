/*
 * Shows skill points as a row of egg icons, coloured by type. SetPoint first calls
 * AlignEggImageCount, which clones a template egg until there are enough for the summed maximum.
 * SetPoint then turns per-type filled and maximum counts into one ordered sequence of egg states.
 * It applies one state to each egg's sprite, glow effect, switch object and tint. The egg lists
 * are parallel and indexed by egg position. The glow effects load asynchronously and fill their
 * slots later.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CompanionBattleIconSkillIcons
{
    const string EGG_IMAGE_PATH = "egg_image";
    const string EGG_CHARGES_EFF_PATH = "Switch";
    const string EGG_CHARGES_EFF_COLOR_PATH = "Image_Colored_Egg";
    readonly Color EFF_RED = new Color(1.00f, 0.00f, 0.00f, 1.0f);
    readonly Color EFF_BLUE = new Color(0.11f, 0.50f, 1.00f, 1.0f);
    readonly Color EFF_GREEN = new Color(0.31f, 0.84f, 0.00f, 1.0f);
    readonly Color EFF_YELLOW = new Color(1.00f, 0.73f, 0.00f, 1.0f);

    /// <summary>
    /// ステートからスプライトのファイル名を取得する
    /// </summary>
    public enum eSkillPointState
    {
        /// <summary>
        /// The numeric values matter: type index i in SetPoint's arrays maps to state i + 1, so
        /// index 0 is Red and index 3 is Yerrow.
        /// </summary>
        Empty = 0,
        Red, // 赤タイプ
        Blue, // 青タイプ
        Green, // 緑タイプ
        Yerrow, // 黄色タイプ
    }
    // スキルゲージオブジェクト
    List<GameObject> m_skill_points = new List<GameObject>();
    /// <summary>
    /// Each list holds one entry per cloned egg, appended together in AlignEggImageCount, so the
    /// same index refers to the same egg in every list.
    /// </summary>
    List<Image> m_skill_point_images = new List<Image>();
    List<GameObject> m_skill_switches = new List<GameObject>();
    List<Image> m_skill_switch_color_image = new List<Image>();


    //アイコンに付いてるエフェクト
    List<GameObject> m_skill_point_effs = new List<GameObject>();
    /// <summary>
    /// Holds the CanvasGroup of each egg's switch child, not of the glow effect, so
    /// SetSkillIconAlpha fades the switches.
    /// </summary>
    List<CanvasGroup> m_skill_point_eff_canvas_groups = new List<CanvasGroup>();
    //================================================================================
    public void SetSkillIconAlpha(float _alpha)
    {
        // This is empty until the first SetPoint call with a template has cloned eggs.
        foreach (var canvas_group in m_skill_point_eff_canvas_groups)
        {
            canvas_group.alpha = _alpha;
        }
    }
    //================================================================================
    public bool GetPointWorldPosition(int _point, out Vector3 _world_position)
    {
        _world_position = Vector3.zero;
        // _point is 1-based: with 8 effects, points 1 to 8 pass this check and point 3 reads index
        // 2.
        if (m_skill_point_effs.Count() < _point)
        {
            return false;
        }
        _world_position = m_skill_point_effs[_point - 1].transform.position;
        return true;
    }
    //================================================================================
    public void SetPoint(int[] _point, int[] _max_point, GameObject original_skill_egg, Transform skill_egg_parent, GameObject _called_from)
    {
        // A null max array counts as zero eggs, so no eggs get cloned and every existing egg is
        // hidden below.
        int l_sum_max_point = _max_point == null ? 0 : _max_point.Sum();
        AlignEggImageCount(original_skill_egg, skill_egg_parent, l_sum_max_point, _called_from);
        int l_point_length = _point == null ? 0 : _point.Length;

        /*
        珠の形式が
        0000,0000,0000
        だとして、プレイヤーの状態が
        1100,1000,0110
        を受け取った場合、珠の並びは
        11 001 100
        となる。
        */
        List<eSkillPointState> l_skill_shows = new List<eSkillPointState>();
        // The outer loop runs over the filled-count array. For each type it emits its maximum
        // number of slots, filled ones first. For example, max {4,4,4} and point {2,1,2} give Red
        // Red Empty Empty Blue Empty Empty Empty Green Green Empty Empty.
        for (int i = 0; i < l_point_length; i++)
        {
            int l_max_point = NullCheckUtil.GetDataFromList(_max_point, i);
            int l_point = NullCheckUtil.GetDataFromList(_point, i);
            for (int j = 0; j < l_max_point; j++)
            {
                if (j < l_point)
                {
                    l_skill_shows.Add(((eSkillPointState)(i + 1)));
                }
                else
                {
                    l_skill_shows.Add(eSkillPointState.Empty);
                }
            }
        }
        int l_max_skill_point = m_skill_points.Count;
        int l_show_skill_point_length = l_skill_shows.Count;
        for (int k = 0; k < l_max_skill_point; k++)
        {
            // The for variable k is shared across iterations. The async sprite callback needs its
            // own copy, or it could write to the wrong egg.
            int l_k = k;
            // Eggs left over from an earlier, larger maximum are hidden rather than destroyed.
            if (k >= l_sum_max_point)
            {
                m_skill_points[k].SetActive(false);
                continue;
            }
            m_skill_points[k].SetActive(true);
            // Eggs past the end of the computed sequence show as Empty.
            eSkillPointState l_data = (k >= l_show_skill_point_length) ? eSkillPointState.Empty : l_skill_shows[k];
            StaticResourcePool.GetAsync_BattleSkillPointIcon(l_data,
                (Sprite _sprite) =>
                {
                    m_skill_point_images[l_k].sprite = _sprite;
                }
            );
            //スプライト番号が1以上なら発光エフェクトはアクティブ
            bool l_is_push_point = l_data != eSkillPointState.Empty;
            // The glow slot holds null until its async load finishes, so it is checked before use.
            GameObject l_eff = NullCheckUtil.GetDataFromList(m_skill_point_effs, k);
            if (l_eff)
            {
                l_eff.SetActive(l_is_push_point);
            }
            GameObject l_switch_eff = NullCheckUtil.GetDataFromList(m_skill_switches, k);
            if (l_switch_eff)
            {
                l_switch_eff.SetActive(l_is_push_point);
            }
            Image l_switch_color_image = NullCheckUtil.GetDataFromList(m_skill_switch_color_image, k);
            // Empty states reset the tint to white through the default branch.
            ChangeEFfColor(l_switch_color_image, l_data);
        }
    }
    //================================================================================
    void AlignEggImageCount(GameObject original_skill_egg, Transform skill_egg_parent, int _max_count, GameObject _called_from)
    {
        if (!original_skill_egg)
        {
            return;
        }
        // The template is deactivated before cloning, so every clone starts inactive until
        // SetPoint activates it.
        original_skill_egg.gameObject.SetActive(false);

        // The egg count only grows: if there are already as many eggs as _max_count or more, this
        // is zero or negative and nothing is cloned.
        int l_align_max_length = _max_count - m_skill_points.Count;
        for (int i = 0; i < l_align_max_length; i++)
        {
            var l_egg = GameObject.Instantiate(original_skill_egg, skill_egg_parent);

            m_skill_points.Add(l_egg);

            var l_transform0 = l_egg.transform.Find(EGG_IMAGE_PATH);
            m_skill_point_images.Add(l_transform0.GetComponent<Image>());

            var l_chary_eff_transform = l_egg.transform.Find(EGG_CHARGES_EFF_PATH);
            m_skill_switches.Add(l_chary_eff_transform.gameObject);
            m_skill_point_eff_canvas_groups.Add(l_chary_eff_transform.GetComponent<CanvasGroup>());

            Image l_switch_color_image = l_chary_eff_transform.Find(EGG_CHARGES_EFF_COLOR_PATH).GetComponent<Image>();
            m_skill_switch_color_image.Add(l_switch_color_image);
            l_switch_color_image.color = Color.white;
            //マックスパワー中に出現するエフェクト
            m_skill_point_effs.Add(null);
            var l_point = m_skill_point_effs.Count - 1;

            StaticResourcePool.GetAsync_BattleSkillPointEff(
                (_eff) =>
                {
                    // This skips the instantiation if the calling object has been destroyed before
                    // the load completes.
                    if (!_called_from)
                    {
                        return;
                    }
                    if (m_skill_point_effs.Count <= l_point)
                    {
                        return;
                    }
                    var eff = GameObject.Instantiate(_eff, l_egg.transform);
                    m_skill_point_effs[l_point] = eff;
                    // The new effect starts hidden. SetPoint shows it only for filled eggs.
                    m_skill_point_effs[l_point].gameObject.SetActive(false);
                }
            );
        }

    }
    //================================================================================
    void ChangeEFfColor(Image switch_color_image, eSkillPointState key)
    {
        // A missing tint image is ignored, so eggs without that child still update.
        if (!switch_color_image)
        {
            return;
        }
        switch (key)
        {
            case eSkillPointState.Red:
                switch_color_image.color = EFF_RED;
                break;
            case eSkillPointState.Blue:
                switch_color_image.color = EFF_BLUE;
                break;
            case eSkillPointState.Green:
                switch_color_image.color = EFF_GREEN;
                break;
            case eSkillPointState.Yerrow:
                switch_color_image.color = EFF_YELLOW;
                break;
            default:
                switch_color_image.color = Color.white;
                break;
        }
    }
}
