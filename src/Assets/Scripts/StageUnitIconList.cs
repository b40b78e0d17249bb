/*
 * Shows one icon per visible enemy of a stage on the stage-clear screen and reports whether enough
 * of them have unit data. StartSetupIcons grows three parallel per-slot lists to the enemy count,
 * hides surplus slots and builds each slot's data. It then requests the icon prefab
 * asynchronously, and each callback instantiates the slot's icon once and runs its init coroutine
 * on the owner. Init coroutines that cannot start while the owner is inactive stay stored until
 * OnOwnerEnable starts them, and each one clears its own slot when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ステージクリア画面のエンカウントしたUnit表示リスト
/// </summary>
public class StageUnitIconList : MonoBehaviour
{
    //=====
    //param/定数
    //=====
    static readonly float HAVING_OVER_LINE = 0.75f;

    //=====
    //インスペクタ入力
    //=====
    [SerializeField]
    private Transform m_iconParent = null;

    //=====
    //メンバ変数
    //=====
    private List<IconUnit_StageClear> m_icons = new List<IconUnit_StageClear>();
    /// <summary>
    /// Remembers the wanted visibility per slot, so an icon instantiated later by the async
    /// callback gets the right active state.
    /// </summary>
    private List<bool> m_iconActives = new List<bool>();
    /// <summary>
    /// Holds the pending or running init coroutine of each slot, or null once it has finished or
    /// was never created.
    /// </summary>
    private List<IEnumerator> m_initIconCoroutines = new List<IEnumerator>();
    /// <summary>
    /// Runs all coroutines; until StartSetupIcons assigns it, IsValidThisObject fails and the
    /// public entry points do nothing.
    /// </summary>
    private MonoBehaviour m_owner = null;
    private bool m_havingOver = false;

    //=====
    //プロパティ
    //=====
    public bool HavingOver { get { return m_havingOver; } }

    //=====
    //public
    //=====
    public void OnOwnerEnable()
    {
        if (IsValidThisObject() == false) return;
        // Slots are cleared only when their coroutine ends, so every init that has not yet
        // finished is started here.
        foreach (var coroutine in m_initIconCoroutines)
        {
            if (coroutine == null) continue;

            m_owner.StartCoroutine(coroutine);
        }
    }
    public Transform iconParent
    {
        get
        {
            return m_iconParent;
        }

    }
    public void OnOwnerDisable()
    {
    }

    /// <summary>
    /// Has no yield return, so all its work runs on the first step of the enumerator.
    /// </summary>
    public IEnumerator StartSetupIcons(int _stageId, MonoBehaviour _coroutineOwner, bool _isTown, bool _isPreLoad = false)
    {
        m_owner = _coroutineOwner;
        m_havingOver = false;

        if (IsValidThisObject() == false) yield break;

        //-----
        //敵IDリストの取得
        GameData.StageData stageData = _isTown ?        // 町の場合は前回のステージのデータを参照する
         DB.GetPrevStageData(_stageId) : DB.GetStageData(_stageId);

        // Enemies without data or marked isHide are dropped, so enemyCount counts only the icons
        // to show.
        int[] enemyIds = stageData.enemyIds == null ?       // 敵idが指定されていない場合
            new int[0] :											// 空のint配列を格納
            stageData.enemyIds.Where(_item =>		            // それ以外は敵idを
            {														//  - 要素ごとに
                GameData.EnemyData enemyData = DB.GetEnemyData(_item);	//  - 敵idで検索
                return enemyData != null && !enemyData.isHide;			//  - 非表示でない敵だけ写す
            }).ToArray();

        int enemyCount = 0;
        enemyCount = enemyIds.Length;                  // 敵数

        //-----
        //配列領域の確保＆表示非表示
        int havingCount = 0;
        // Runs up to the larger of the enemy count and the existing slot count, so slots left over
        // from an earlier setup are visited and hidden.
        for (int i = 0, iMax = m_icons.Count; i < Mathf.Max(enemyCount, iMax); ++i)
        {
            // New slots start with no icon and no coroutine.
            if (m_icons.Count <= i)
            {
                m_icons.Add(null);
                m_initIconCoroutines.Add(null);
                m_iconActives.Add(true);
            }

            // Slots at or beyond enemyCount are marked inactive.
            m_iconActives[i] = (i < enemyCount);
            if (m_icons[i] != null) GameObjectUtil.SetActiveWhenNeeded(m_icons[i].gameObject, m_iconActives[i]);


            //-----
            //アイコンの生成
            int index = i;     // キャプチャ用に複製
            int enemyId = enemyIds.GetDataFromList(index);
           
            var iconData = CreateIconData(enemyId, _isPreLoad);
            if (0 < iconData.unitId) ++havingCount;

            // The callback may run later, and it receives its own copy of index, so each callback
            // fills its own slot.
            StaticResourcePool.GetAsync_UiIconObject(
				StaticResourcePool.eIconResourceType.IconUnit_StageClear,
                (_original) => 
                    {
                        CreateAndInitIcon(_original, index, iconData);
                    });
        }

        // With 4 shown enemies and 3 counted, 3/4 = 0.75 reaches the line. An enemyCount of zero
        // uses 1 as the divisor so the division stays defined.
        m_havingOver = (float)havingCount / ((enemyCount <= 0) ? 1f : enemyCount) >= HAVING_OVER_LINE;
    }
    //---
    //アイコン生成
    private void CreateAndInitIcon(GameObject _original, int _index, IconUnit_StageClear.IconUnitStageClearData _iconData)
    {
        if (IsValidThisObject() == false) return;
        // Uses Unity's object check, so a missing or destroyed prefab ends the callback.
        if (!_original) return;


        // アイコンの生成   更新時は生成しない
        if (m_icons[_index] == null)
        {
            // Only an empty slot is instantiated, and later setups reuse the existing icon. The
            // active state is read now because it may have changed since the request.
            var iconObj = GameObject.Instantiate(_original, m_iconParent) as GameObject;
            GameObjectUtil.SetActiveWhenNeeded(iconObj, m_iconActives[_index]);
            var icon = iconObj.GetComponent<IconUnit_StageClear>();

            m_icons[_index] = icon;
        }

        // アイコン情報の直接更新開始
        if (m_initIconCoroutines[_index] != null)
        {
            // Stops an unfinished init for this slot so two inits never run on the same icon.
            m_owner.StopCoroutine(m_initIconCoroutines[_index]);
            m_initIconCoroutines[_index] = null;
        }
        var coroutine = IconInit(_index, _iconData);
        m_initIconCoroutines[_index] = coroutine;
        // When the owner is inactive, the coroutine stays stored and OnOwnerEnable starts it
        // later.
        if (m_owner.gameObject.activeInHierarchy) m_owner.StartCoroutine( m_initIconCoroutines[_index] );  // WindowではなくActiveScenePrefab状態でスタートする可能性がある 
    }
    //----
    //アイコンデータの作成
    private IconUnit_StageClear.IconUnitStageClearData CreateIconData( int _enemyId, bool _isPreLoad)
    {
        // If the enemy data is missing, every field keeps its default, including unitId 0, so the
        // slot is not counted toward HavingOver.
        var ret = new IconUnit_StageClear.IconUnitStageClearData();

        // 敵データ取得
        GameData.EnemyData enemyData = DB.GetEnemyData(_enemyId);
        s_enemy_text.Record enemyText = StaticTextLoader.GetEnemyText(_enemyId);
        if (enemyData != null)
        {
            ret.enemyImgId = enemyText.image_id;
            UserData.UserUnit userUnit = DB.GetUserUnit(enemyData.unitId);
            GameData.UnitData unitData = DB.GetUnitData(enemyData.unitId);

            // Marks the enemy as scouted when the user already owns its unit.
            ret.isScouted = (userUnit != null);

            if (unitData != null)
            {
                // unitId stays 0 without unit data, which keeps the slot out of havingCount.
                ret.unitId = unitData.unitId;
            }

            ret.isEncountered = DB.IsEncounteredUnit(enemyData.unitId);

            ret.isLoadSprite = _isPreLoad;
        }

        return ret;
    }
    //---
    //アイコン情報更新
    private IEnumerator IconInit( int _index, IconUnit_StageClear.IconUnitStageClearData _data )
    {
        if(IsValidThisObject() == false)
        {
            // Clearing the slot keeps OnOwnerEnable from starting this coroutine again.
            m_initIconCoroutines[_index] = null;
            yield break;
        }

        var icon = m_icons.GetDataFromList(_index);
        if (icon == null)
        {
            m_initIconCoroutines[_index] = null;
            yield break;
        }

        yield return icon.InitIcon(_data);
        // Clears the slot only after the icon's own init has completed.
        m_initIconCoroutines[_index] = null;
    }

    //---
    //ヘルパー関数
    private bool IsValidThisObject()
    {
        // Unity's boolean check treats a destroyed component or object as false, so late callbacks
        // after teardown do nothing.
        if (!this) return false;
        if (!base.gameObject) return false;
        if (!m_owner) return false;
        if (!m_iconParent) return false;

        return true;
    }
}
