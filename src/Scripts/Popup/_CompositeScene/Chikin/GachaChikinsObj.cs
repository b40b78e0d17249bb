/*
 * Lays out one gacha figure for each entry of DB.mGachaData around a ring and turns the ring one
 * step at a time. InitCreateChikins spawns a rotation pivot and a figure for each entry and places
 * each figure at its pivot's locator. The UpdatePos methods move select_index and call
 * SetRotateStart, which records the start angles and scales and works out the targets. Update then
 * interpolates pivot angles and figure scales over m_RotationTime, keeps the figures on their
 * locators, and fires the finish callback once. Both UpdatePos methods ignore input while a turn
 * is running.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GachaChikinsObj : MonoBehaviour {

    const float m_notSelectScale = 0.7f;
    const float m_notSelectPosX = 40.0f;
    const float m_RotationTime = 1.0f;

    [SerializeField] private GameObject m_originChikinObj;
    [SerializeField] private GameObject m_originGpChikinObj;

    [SerializeField] private Transform m_RotationParent;
    [SerializeField] private GachaRotateObj m_RotationObj;

    private List<Vector3> start_data;
    private List<Vector3> end_data;
    private List<Vector3> start_scale_data;

    private float startTime;
    private Action m_OnFinishAction;

    private List<GameObject> m_chikin_objs;
    private List<GachaRotateObj> m_RotationObjs;
    private float mMoveParam;

    private int select_index = 0;
    private bool is_update;
    //=========================================================================
    /**
     * ガチャオブジェクトの生成
     */
    public void InitCreateChikins()
    {
        // Angle between neighbouring pivots. With 4 entries each step is 90 degrees, and entry i
        // starts at a yaw of -(i * 90).
        mMoveParam = 360.0f / DB.mGachaData.Length;

        m_RotationObjs = new List<GachaRotateObj>();
        m_chikin_objs = new List<GameObject>();
        for (int i = 0; i < DB.mGachaData.Length; i++)
        {
            GachaRotateObj rotate_obj = Instantiate(m_RotationObj, m_RotationParent);
            rotate_obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            rotate_obj.transform.localScale = Vector3.one;
            // Only the first entry starts selected, with no x tilt. The others are tilted by
            // m_notSelectPosX degrees about x and, further down, drawn at 0.7 scale.
            rotate_obj.transform.eulerAngles = i == 0 ? new Vector3(0, -(i * mMoveParam), 0) : new Vector3(m_notSelectPosX, -(i * mMoveParam), 0);
            m_RotationObjs.Add(rotate_obj);

            GameObject chikin_obj = null;
            switch (DB.mGachaData[i].gachaType)
            {
                case GameClass.eGatchaType.GOLD_EGG_ONLY:
                    chikin_obj = Instantiate(m_originChikinObj, this.transform);
                    break;
                case GameClass.eGatchaType.GP_ONLY:
                    chikin_obj = Instantiate(m_originGpChikinObj, this.transform);
                    break;
            }

            // The world position comes from the pivot's locator, so turning the pivot later
            // carries the figure around the ring.
            chikin_obj.transform.position = rotate_obj.GetLocaterPos;
            chikin_obj.transform.localScale = i == 0 ? Vector3.one : new Vector3(m_notSelectScale, m_notSelectScale, 1.0f);
            m_chikin_objs.Add(chikin_obj);

            chikin_obj.gameObject.SetActive(true);
        }
    }

    //=========================================================================
    /**
     * 選択ポジションを一つ右に移動させます
     */
    public void UpdatePosLeft(Action _finish_action)
    {
        if (is_update)
        {
            return;
        }

        m_OnFinishAction = _finish_action;
        // The index wraps: with 4 entries, 3 + 1 becomes 0. The ring then turns by +mMoveParam.
        select_index += 1;

        if (select_index >= m_RotationObjs.Count)
        {
            select_index = 0;
        }

        SetRotateStart(mMoveParam);
        is_update = true;
    }

    //=========================================================================
    /**
     * 選択ポジションを一つ左に移動させます
     */
    public void UpdatePosRight(Action _finish_action)
    {
        if (is_update)
        {
            return;
        }

        m_OnFinishAction = _finish_action;
        select_index -= 1;

        if (select_index < 0)
        {
            // Wraps 0 - 1 to the last index, and the ring turns by -mMoveParam.
            select_index = m_RotationObjs.Count - 1;
        }

        float move_param = -mMoveParam;
        SetRotateStart(move_param);
    }

    //=========================================================================
    /**
     * ガチャオブジェクトの移動開始の設定
     */
    public void SetRotateStart(float param)
    {
        startTime = Time.timeSinceLevelLoad;
        start_data = new List<Vector3>();
        end_data = new List<Vector3>();
        start_scale_data = new List<Vector3>();

        for (int i = 0; i < m_RotationObjs.Count; i++)
        {
            m_RotationObjs[i].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            start_data.Add(m_RotationObjs[i].transform.eulerAngles);
            float select_pos_x = i == select_index ? 0 : m_notSelectPosX;
            // Targets are built on each pivot's current yaw. With 90-degree steps, a pivot at 270
            // aims for 360. The selected pivot's x tilt goes to 0 and every other pivot's goes to
            // m_notSelectPosX.
            end_data.Add(new Vector3(select_pos_x, m_RotationObjs[i].transform.eulerAngles.y + param, 0));
            start_scale_data.Add(m_chikin_objs[i].transform.localScale);
        }

        is_update = true;
    }

    void Update()
    {

        if (!is_update)
        {
            return;
        }

        float _nowTime = Time.timeSinceLevelLoad - startTime;
        // When time runs out, the end angles are applied and the callback is run and cleared. The
        // loop below still runs this frame, and because Vector3.Lerp clamps the ratio to 1, it
        // lands exactly on the target angles and final scales.
        if (_nowTime > m_RotationTime)
        {
            is_update = false;
            for (int i = 0; i < m_RotationObjs.Count; i++)
            {
                m_RotationObjs[i].transform.eulerAngles = end_data[i];
            }
            if (m_OnFinishAction != null)
            {
                NullCheckUtil.Execute_Action(m_OnFinishAction);
                m_OnFinishAction = null;
            }
        }

        // The ratio goes from 0 to 1 over m_RotationTime. For example, 0.25 s into a 1-second
        // turn, the angles and scales are a quarter of the way to their targets.
        float _lerpRatio = _nowTime / m_RotationTime;
        for (int i = 0; i < m_RotationObjs.Count; i++)
        {
            m_RotationObjs[i].transform.eulerAngles = Vector3.Lerp(start_data[i], end_data[i], _lerpRatio);
            m_chikin_objs[i].transform.position = m_RotationObjs[i].GetLocaterPos;

            // The selected index scales to full size; all others scale to 0.7 by 0.7, with z kept
            // at 1.
            Vector3 _endScale = i == select_index ? Vector3.one : new Vector3(m_notSelectScale, m_notSelectScale, 1.0f);
            m_chikin_objs[i].transform.localScale = Vector3.Lerp(start_scale_data[i], _endScale, _lerpRatio);
        }
    }
}
