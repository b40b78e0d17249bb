/*
 * Turns drop events into item views. Cause takes a free pooled BattleDropItemView, aims it at a
 * random ground spot near this object, and records it under the caller's key. When the drop flight
 * ends, the manager asks call_world_pickend where the item is picked up and sends it there with
 * MoveTo. When that second flight ends, or no target exists, the manager removes the key and
 * reports through onEndMove, and the view is hidden once its effect ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class BattleDropItemViewManager : MonoBehaviour {

    /// <summary>
    /// Half-widths, in world units, of the random area the item lands in.
    /// </summary>
    [HideInInspector]
    public float x_random_length = 1.5f;
    [HideInInspector]
    public float y_random_length = 1f;
    [HideInInspector]
    public float drop_half_offset_y = 3f;
    [HideInInspector]
    public float drop_half_offset_y_sub = 3f;
    [HideInInspector]
    public float move_half_offset_y = 3f;

    [SerializeField]
    BattleDropItemView m_original_drop_view;
    [SerializeField]
    Transform m_create_parent;

    /// <summary>
    /// Maps the caller's key to the view flying for it; the end callbacks search it in reverse, by
    /// view.
    /// </summary>
    Dictionary<int, BattleDropItemView> m_view_dictionary = new Dictionary<int, BattleDropItemView>();

    /// <summary>
    /// Every view ever created; a view is reused when its IsEnabled is false.
    /// </summary>
    List<BattleDropItemView> m_view_pool = new List<BattleDropItemView>();
    
    // ドロップアイテムが取得された情報を送る)
    public System.Action<int, bool> onEndMove;
    public System.Func<int, Vector3?> call_world_pickend;

    /// <summary>
    /// Coroutine that yields each frame until the shared pools finish loading.
    /// </summary>
    public IEnumerator Load(BattleDrop[] _battleDrops)
    {
        BattleDropItemView.Load(_battleDrops);
        while (!BattleDropItemView.IsLoaded())
        {
            yield return null;
        }

        // The template is left inactive, so clones made from it start hidden until Cause activates
        // them.
        m_original_drop_view.gameObject.SetActive(true);
        m_original_drop_view.gameObject.SetActive(false);
    }

    public void Cause(int _key, BattleDrop _data, Vector3 _world_start_pos, Vector3 _world_view_pos, Camera _camera)
    {
        BattleDropItemView item = null;

        // A key already in flight reuses its view, which restarts from the new start point.
        if (!m_view_dictionary.TryGetValue(_key, out item))
        {
            item = GetView();
            m_view_dictionary.Add(_key, item);
        }

        Vector3 start_local_pos = this.transform.InverseTransformPoint(_world_start_pos);

        // Picks a random x and y with a fixed z of 75, then casts a ray up to 100 units straight
        // down and lands on the first collider it hits; with no hit, the random point is used as
        // is.
        Vector3 end_world_pos = new Vector3(
            UnityEngine.Random.Range(-x_random_length, x_random_length),
            UnityEngine.Random.Range(-y_random_length, y_random_length),
            75f);

        Ray ray = new Ray(end_world_pos, Vector3.down);
        RaycastHit hit;

        if (UnityEngine.Physics.Raycast(ray, out hit, 100f))
        {
            end_world_pos = hit.point;
        }

        // ドロップの持ち方と関係のある見た目の動きの半径をローカルに変換して設定
        // 空中での放物線の高さ
        var world_offset_pos = this.transform.position;
        // Each height is a world offset above this object converted into local units: with no
        // rotation and a uniform scale of 0.5, 3 world units become a local y of 6.
        var world_drop_half_offset_y = world_offset_pos.y;
        world_offset_pos.y = world_drop_half_offset_y + drop_half_offset_y;
        Vector3 local_offset_pos = this.transform.InverseTransformPoint(world_offset_pos);
        item.drop_half_offset_y = local_offset_pos.y;
        // 拾われる演出に入る距離で待機
        world_offset_pos.y = world_drop_half_offset_y + drop_half_offset_y_sub;
        local_offset_pos = this.transform.InverseTransformPoint(world_offset_pos);
        item.drop_half_offset_y_sub = local_offset_pos.y;
        // 拾われた際の動き、座標移動中の動き
        world_offset_pos.y = world_drop_half_offset_y + move_half_offset_y;
        local_offset_pos = this.transform.InverseTransformPoint(world_offset_pos);
        item.move_half_offset_y = local_offset_pos.y;

        item.viewer_scale_max_length = 50f;

        item.onEndMove = OnEndMoveView;
        item.onEndEff = OnEndEffView;
        item.StartEff(_data, start_local_pos, this.transform.InverseTransformPoint(end_world_pos));
        item.gameObject.SetActive(true);
    }

    BattleDropItemView GetView()
    {
        var itemView = m_view_pool.FirstOrDefault((_item) => { return !_item.IsEnabled; });
        if (itemView == null)
        {
            itemView = Instantiate(m_original_drop_view, m_create_parent);
            m_view_pool.Add(itemView);
        }
        return itemView;
    }

    /// <summary>
    /// Finds the view's key by a linear scan; a view that is not in the dictionary yields a pair
    /// with a null value.
    /// </summary>
    void OnEndMoveView(BattleDropItemView _view)
    {
        KeyValuePair<int, BattleDropItemView> dic_pair = m_view_dictionary.FirstOrDefault((_item) =>
        {
            return _item.Value == _view;
        });

        // Only the end of a drop flight leads on to a pick-up flight; the end of a MoveTo flight,
        // or an unknown view, finishes with true.
        if(dic_pair.Value != null && _view.getState == BattleDropItemView.eState.Drop)
        {
            Vector3? worldTarget;
            if (!NullCheckUtil.Execute_Func(call_world_pickend, dic_pair.Key, out worldTarget))
            {
                // A missing callback, a failed call or a null target all finish with false,
                // meaning the item never reached a pick-up point.
                _OnEndMoveView(dic_pair, _view, false);
                return;
            }
            if (!worldTarget.HasValue)
            {
                _OnEndMoveView(dic_pair, _view, false);
                return;
            }
            // 20 timer units is 0.2 s at the view's timer rate.
            _view.MoveTo(this.transform.InverseTransformPoint(worldTarget.Value), 20);
        }
        else
        {
            _OnEndMoveView(dic_pair, _view, true);
        }
    }

    /// <summary>
    /// Removes the key before reporting it, so listeners see it as gone; an unknown view is
    /// reported with key -1.
    /// </summary>
    void _OnEndMoveView(KeyValuePair<int, BattleDropItemView> _dic_pair, BattleDropItemView _view, bool _have_end_point)
    {
        if (_dic_pair.Value != null)
        {
            m_view_dictionary.Remove(_dic_pair.Key);
            // ドロップアイテムが取得された情報を送る)
            NullCheckUtil.Execute_Action(onEndMove, _dic_pair.Key, _have_end_point);
        }
        else
        {
            // ドロップアイテムが取得された情報を送る)
            NullCheckUtil.Execute_Action(onEndMove, -1, _have_end_point);
        }
    }

    /// <summary>
    /// Hides the view only once its key has been removed; a view still in the dictionary, such as
    /// one reused by Cause, is left running.
    /// </summary>
    void OnEndEffView(BattleDropItemView _view) {

        BattleDropItemView dic_pair = m_view_dictionary.FirstOrDefault((_item) => {
            return _item.Value == _view;
        }).Value;

        if (dic_pair == null)
        {
            _view.CloseEff();
            _view.gameObject.SetActive(false);
        }
    }
}
