/*
 * Builds a scrolling field map from a TileMapData in two asynchronous phases, then keeps its
 * layers scrolling together with a walker. Async_CreateStatic either queues sprite loads for five
 * tile layers or, when the map has a bonded id, loads a single bond image; Async_CreateNpc queues
 * NPC prefab loads. Update must run every frame: while a creating flag is set it polls the
 * resource pools, builds the views once loading ends and fires the stored callback, and only when
 * neither phase is pending does it scroll. cell_size, taken from the static tile scroll's width,
 * sizes tile rows, scroll heights and NPC placement alike.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FieldMap
{
    FieldScroller fieldScroller = new FieldScroller();
    TileMapData m_tile_map_data;
    /// <summary>
    /// Tile sprites keyed by tile id; every normal-mode layer registers its loads here, so one
    /// IsLoaded check covers all five layers.
    /// </summary>
    ResourcePool<int, Sprite> map_sprite_pool = new ResourcePool<int, Sprite>();
    ResourcePool<int, Sprite> map_bond_sprite_pool = new ResourcePool<int, Sprite>();
    ResourcePool<int, FieldNPC> map_npc_pool = new ResourcePool<int, FieldNPC>();
    /// <summary>
    /// Spawned NPCs indexed by row and column, so SetNPCState can find them by cell or by trigger
    /// key.
    /// </summary>
    DataBranch<int, FieldNPC> m_fieldNPCs = new DataBranch<int, FieldNPC>();
    public System.Action<int> cb_onPressNPC { get; set; }
    System.Action m_on_created_static;
    System.Action m_on_created_npc;
    public System.Func<int, Vector2> cb_getEventNPCOffset { get; set; }
    /// <summary>
    /// Loading flags drop when a pool reports loaded; creating flags drop once the view is built
    /// and the callback is about to fire.
    /// </summary>
    public bool IsCreating { get { return m_creating_static || m_creating_npc; } }
    public bool IsLoading { get { return m_loading_static || m_loading_npc; } }
    /// <summary>
    /// Integer pixel width of one square cell: the static tile scroll width divided by the column
    /// count, truncated.
    /// </summary>
    public float cell_size { get; private set; }
    /// <summary>
    /// Chosen per static creation: a positive bonded_id shows one bond image instead of the five
    /// tile layers, and picks which layers Update scrolls.
    /// </summary>
    bool m_bond_mode;
    bool m_creating_static;
    bool m_creating_npc;
    bool m_loading_static;
    bool m_loading_npc;
    List<CellData> static_tile_cell_data;
    List<CellData> static_tile_2_cell_data;
    List<CellData> road_tile_cell_data;
    List<CellData> ground_tile_cell_data;
    List<CellData> liquid_tile_cell_data;
    NotInputVerticalDataScroll m_static_tile_scroll;
    NotInputVerticalDataScroll m_static_tile_2_scroll;
    NotInputVerticalDataScroll m_road_tile_scroll;
    NotInputVerticalDataScroll m_ground_tile_scroll;
    NotInputVerticalDataScroll m_liquid_tile_scroll;
    NotInputVerticalScroll m_npc_scroll;
    NotInputVerticalScroll m_bonds_scroll;
    NotInputVerticalScroll m_walker_scroll;
    /// <summary>
    /// Only stores references; the static tile scroll's width later fixes cell_size for both
    /// creation phases, and background_scroll becomes the bond layer.
    /// </summary>
    public void SetTileView(NotInputVerticalDataScroll static_tile_scroll, NotInputVerticalDataScroll static_tile_2_scroll, NotInputVerticalDataScroll road_tile_scroll, NotInputVerticalDataScroll ground_tile_scroll, NotInputVerticalDataScroll liquid_tile_scroll, NotInputVerticalScroll npc_scroll, NotInputVerticalScroll static_background_scroll, NotInputVerticalScroll walker_scroll)
    {
        m_static_tile_scroll = static_tile_scroll;
        m_static_tile_2_scroll = static_tile_2_scroll;
        m_road_tile_scroll = road_tile_scroll;
        m_ground_tile_scroll = ground_tile_scroll;
        m_liquid_tile_scroll = liquid_tile_scroll;
        m_npc_scroll = npc_scroll;
        m_bonds_scroll = static_background_scroll;
        m_walker_scroll = walker_scroll;
    }
    /// <summary>
    /// Starts the static phase; the view is built later by Update once the chosen pool has loaded,
    /// and the callback fires then.
    /// </summary>
    public void Async_CreateStatic(TileMapData _map, System.Action _on_created)
    {
        // A request made while a static build is pending is dropped, callback included.
        if (m_creating_static) return;
        m_on_created_static = _on_created;
        m_tile_map_data = _map;
        // On a null map no creating flag is set, so Update never enters the load wait for this
        // call.
        if (_map == null)
        {
            Debug.LogError("マップ情報がNULLです。");
            return;
        }
        int row_max = m_tile_map_data.static_tiles.GetLength(0);
        int col_max = m_tile_map_data.static_tiles.GetLength(1);
        int width = GetScrollWidth(m_static_tile_scroll);
        // Example: width 720 with 9 columns gives 80; width 725 with 10 columns gives 72, since
        // int division truncates.
        cell_size = col_max == 0 ? 0 : (width / col_max);
        // In both branches the walker scroll is sized to cell_size times the row count; the other
        // mode's sprite pool is unloaded first.
        m_bond_mode = m_tile_map_data.bonded_id > 0;
        if (m_bond_mode == true)
        {
            map_sprite_pool.UnLoad();
            SetWalkerScrollSize(m_walker_scroll, row_max);
            SetBondObject(m_bonds_scroll, row_max, m_tile_map_data.bonded_id);
        }
        else
        {
            map_bond_sprite_pool.UnLoad();
            SetWalkerScrollSize(m_walker_scroll, row_max);
            Async_CreateNormalStatic(row_max, col_max, width);
        }
        // Set after the loads are queued so the next Update starts polling for them.
        m_creating_static = true;
        m_loading_static = true;
    }
    /// <summary>
    /// Fills the five per-layer row lists that CreateStaticView later hands to each layer scroll;
    /// all layers use the static_tiles dimensions.
    /// </summary>
    void Async_CreateNormalStatic(int row_max, int col_max, int width)
    {
        static_tile_cell_data = CreateCellDataAndLoadSprite(m_tile_map_data.static_tiles, row_max, col_max, width);
        static_tile_2_cell_data = CreateCellDataAndLoadSprite(m_tile_map_data.static_tiles_2, row_max, col_max, width);
        road_tile_cell_data = CreateCellDataAndLoadSprite(m_tile_map_data.road_tiles, row_max, col_max, width);
        ground_tile_cell_data = CreateCellDataAndLoadSprite(m_tile_map_data.ground_tiles, row_max, col_max, width);
        liquid_tile_cell_data = CreateCellDataAndLoadSprite(m_tile_map_data.liquid_base_tiles, row_max, col_max, width);
    }
    /// <summary>
    /// Starts the NPC phase; npc_tiles and event_trigger_tiles are indexed with the static_tiles
    /// row and column counts, so they must be at least that large.
    /// </summary>
    public void Async_CreateNpc(TileMapData _map, System.Action _on_created)
    {
        if (m_creating_npc) return;
        m_on_created_npc = _on_created;
        m_tile_map_data = _map;
        if (_map == null)
        {
            Debug.LogError("マップ情報がNULLです。");
            return;
        }
        int row_max = m_tile_map_data.static_tiles.GetLength(0);
        int col_max = m_tile_map_data.static_tiles.GetLength(1);
        int width = GetScrollWidth(m_static_tile_scroll);
        // Recomputed here because the NPC load callbacks read the field cell_size when each asset
        // arrives, not when the load is queued.
        cell_size = width / col_max;
        CreateNPCAndLoadObject(m_npc_scroll, m_tile_map_data.event_trigger_tiles, m_tile_map_data.npc_tiles, row_max, col_max, (int)width);
        m_creating_npc = true;
        m_loading_npc = true;

    }
    /// <summary>
    /// Returns 0 for a missing scroll or target; the width is the target rect's x size, truncated
    /// to int.
    /// </summary>
    int GetScrollWidth(INotInputVerticalScroll _scroll)
    {
        return (int)(_scroll == null || _scroll.scrolltarget == null ? 0 : _scroll.scrolltarget.rect.size.x);
    }
    /// <summary>
    /// Builds one row entry per map row, each with col_max sprite slots; slots fill in later as the
    /// pool delivers sprites, so the lists are complete only once the pool reports loaded.
    /// </summary>
    List<CellData> CreateCellDataAndLoadSprite(int[,] tiles, int row_max, int col_max, int _width)
    {
        List<CellData> tile_data = new List<CellData>();
        // Shadows the field but yields the same truncated value.
        int cell_size = _width / col_max;
        for (int row_index = 0; row_index < row_max; ++row_index)
        {
            MapCellContoller.MapRowData row = new MapCellContoller.MapRowData();
            row.cell_sprites = new Sprite[col_max];
            row.height = cell_size;
            row.width = cell_size;
            tile_data.Add(row);
            for (int col_index = 0; col_index < col_max; ++col_index)
            {
                // A for loop shares one variable across iterations, so the lambda needs its own
                // copy of the column; row is already declared per iteration.
                int col_index_local = col_index;
                // Negative tile ids mean an empty cell and leave a null sprite slot.
                if (tiles[row_index, col_index] >= 0)
                {
                    map_sprite_pool.Load_Add(tiles[row_index, col_index],
                        GameDataWarehouse.MAP_TIP_IMAGE_PATH,
						GameDataWarehouse.GetMapTipSpriteName(tiles[row_index, col_index]));
                    map_sprite_pool.GetAsync(tiles[row_index, col_index], (Sprite _sprite) =>
                    {
                        row.cell_sprites[col_index_local] = _sprite;
                    });
                }
                else
                {
                    row.cell_sprites[col_index_local] = null;
                }
            }
        }
        return tile_data;
    }
    /// <summary>
    /// Gives the walker scroll the full map height, e.g. 80 px cells and 20 rows give 1600.
    /// </summary>
    void SetWalkerScrollSize(NotInputVerticalScroll _walker_scroll, int _row_max)
    {
        if(_walker_scroll == null)
        {
            return;
        }
        _walker_scroll.Init(Mathf.FloorToInt(cell_size * _row_max), 0);
    }
    /// <summary>
    /// Shows the whole bond map as one image on the first Image found in the bond scroll target; it
    /// starts transparent so no previous map shows while loading.
    /// </summary>
    void SetBondObject(NotInputVerticalScroll _bonds_scroll, int _row_max, int _bonded_id)
    {
        if (_bonds_scroll == null)
        {
            return;
        }
        _bonds_scroll.Init(Mathf.FloorToInt(cell_size * _row_max), 0);
        RectTransform bond_parent = _bonds_scroll.scrolltarget;
        Image bonded_img = bond_parent
            .FindComponentChildrenWithSelf<Image>(true);
        if (bonded_img == null)
        {
            return;
        }
        bonded_img.sprite = null;
        bonded_img.color = Color.clear;
        Sprite bond_img = null;
        // A sprite still cached for this id is shown at once without reloading.
        map_bond_sprite_pool.Get(_bonded_id, out bond_img);
        if (bond_img != null)
        {
            bonded_img.sprite = bond_img;
            bonded_img.color = Color.white;
            return;
        }
        // Otherwise the pool is emptied, so it holds only the current bond sprite, then the load
        // is queued.
        map_bond_sprite_pool.UnLoad();
        map_bond_sprite_pool.Load_Add(_bonded_id, GameDataWarehouse.GetTileBondPath(_bonded_id.ToString()), GameDataWarehouse.GetTileBondName(_bonded_id.ToString()));
        map_bond_sprite_pool.GetAsync(_bonded_id, (Sprite _sp) =>
        {
            if (_bonds_scroll == null)
            {
                return;
            }
            // Unity's null check also catches an Image destroyed before the sprite arrives.
            if (bonded_img == null)
            {
                return;
            }
            bonded_img.sprite = _sp;
            bonded_img.color = Color.white;
        });
    }
    /// <summary>
    /// Clears old NPC objects, then for each cell with a non-negative NPC id queues a prefab load;
    /// each arriving asset is instantiated, placed and registered.
    /// </summary>
    void CreateNPCAndLoadObject(NotInputVerticalScroll _npc_scroll, int[,] event_tiles, int[,] npc_tiles, int row_max, int col_max, int _width)
    {
        if (_npc_scroll == null)
        {
            return;
        }
        // The NPC layer gets the same height as the walker, so one normalized value scrolls both
        // in step.
        _npc_scroll.Init(Mathf.FloorToInt(cell_size * row_max), 0);
        RectTransform npcParent = _npc_scroll.scrolltarget;
        // Unity destroys these at frame end, before any newly arrived NPC is parented.
        foreach (Transform child in npcParent.transform)
        {
            GameObject.DestroyObject(child.gameObject);
        }
        for (int row_index = 0; row_index < row_max; ++row_index)
        {
            // Copies keep each callback bound to its own cell and trigger key.
            int row_index_local = row_index;
            for (int col_index = 0; col_index < col_max; ++col_index)
            {
                if (npc_tiles[row_index, col_index] < 0)
                {
                    continue;
                }
                int col_index_local = col_index;
                int eventTileKey = event_tiles[row_index, col_index];
                if (npc_tiles[row_index, col_index] >= 0)
                {
                    map_npc_pool.Load_Add(npc_tiles[row_index, col_index],
                        GameDataWarehouse.MAP_NPC_OBJECT_PATH,
                        GameDataWarehouse.GetMapNpcObjectName(npc_tiles[row_index, col_index]));
                    map_npc_pool.GetAsync(npc_tiles[row_index, col_index], (FieldNPC _asset) =>
                    {
                        var createdNpc = GameObject.Instantiate(_asset, npcParent);
                        createdNpc.triggerKey = eventTileKey;
                        // Centres the NPC in its cell, y growing downward: with 80 px cells, row 2
                        // col 3 lands at (280, -200).
                        float offsetX_Y = -cell_size * row_index_local - cell_size / 2.0f;
                        float offsetX_X = cell_size * col_index_local + cell_size / 2.0f;
                        // Only NPCs with a trigger key get the press handler and an offset in cell
                        // units; an offset of (0.5, 1) moves that example to (320, -120).
                        if (createdNpc.triggerKey >= 0)
                        {
                            createdNpc.cb_onPress = OnPressNPC;
                            Vector2 v = GetEventNPCOffset(createdNpc.triggerKey);
                            offsetX_Y += v.y * cell_size;
                            offsetX_X += v.x * cell_size;
                        }
                        createdNpc.rectTransform.anchoredPosition = new Vector2(offsetX_X, offsetX_Y);
                        createdNpc.rectTransform.sizeDelta = new Vector2(cell_size, cell_size);
                        createdNpc.Init();
                        createdNpc.SetActive(true);
                        // Registered by cell so SetNPCState can find this NPC later.
                        DataBranchUtil.Add(m_fieldNPCs, createdNpc, row_index_local, col_index_local);
                    });
                }
            }
        }
    }
    /// <summary>
    /// Shows every normal tile layer with its row data and hides the bond layer, then completes the
    /// static phase.
    /// </summary>
    void CreateStaticView()
    {
        if (m_static_tile_scroll)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_static_tile_scroll.gameObject, true);
            m_static_tile_scroll.Init(static_tile_cell_data);
        }

        if (m_static_tile_2_scroll)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_static_tile_2_scroll.gameObject, true);
            m_static_tile_2_scroll.Init(static_tile_2_cell_data);
        }
        if (m_road_tile_scroll)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_road_tile_scroll.gameObject, true);
            m_road_tile_scroll.Init(road_tile_cell_data);
        }
        if (m_ground_tile_scroll)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_ground_tile_scroll.gameObject, true);
            m_ground_tile_scroll.Init(ground_tile_cell_data);
        }
        if (m_liquid_tile_scroll)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_liquid_tile_scroll.gameObject, true);
            m_liquid_tile_scroll.Init(liquid_tile_cell_data);
        }
        if(m_bonds_scroll)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_bonds_scroll.gameObject, false);
        }
        // The flag is cleared and the callback field emptied before invoking, so a callback that
        // starts a new static build stores its own callback without losing it.
        m_creating_static = false;
        var cb = m_on_created_static;
        m_on_created_static = null;
        //マップ情報を作り終わったら通知する。
        cb.Execute_Action();
    }
    /// <summary>
    /// Mirror of CreateStaticView: hides the tile layers, shows only the bond layer, and completes
    /// the phase the same way.
    /// </summary>
    void CreateBondStaticView()
    {
        if (m_static_tile_scroll)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_static_tile_scroll.gameObject, false);
        }
        if (m_static_tile_2_scroll)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_static_tile_2_scroll.gameObject, false);
        }
        if (m_road_tile_scroll)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_road_tile_scroll.gameObject, false);
        }
        if (m_ground_tile_scroll)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_ground_tile_scroll.gameObject, false);
        }
        if (m_liquid_tile_scroll)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_liquid_tile_scroll.gameObject, false);
        }
        if (m_bonds_scroll)
        {
            GameObjectUtil.SetActiveWhenNeeded(m_bonds_scroll.gameObject, true);
        }

        m_creating_static = false;
        var cb = m_on_created_static;
        m_on_created_static = null;
        //マップ情報を作り終わったら通知する。
        cb.Execute_Action();
    }
    /// <summary>
    /// Meant to be called every frame; scrolling is skipped entirely while either phase is pending.
    /// </summary>
    public void Update(Transform _walker)
    {
        if(m_creating_static || m_creating_npc)
        {
            Update_LoadWait_And_CreateView();
            return;
        }
        Update_Scroll(_walker);
    }
    /// <summary>
    /// Checks are chained, so a pending static load is finished before the NPC pool is even
    /// checked; NPC completion waits at least until the static phase is done.
    /// </summary>
    void Update_LoadWait_And_CreateView()
    {
        if(m_bond_mode && m_loading_static)
        {
            if(map_bond_sprite_pool.IsLoaded())
            {
                m_loading_static = false;
                CreateBondStaticView();
            }
        }
        else if (m_loading_static)
        {
            if (map_sprite_pool.IsLoaded())
            {
                m_loading_static = false;
                CreateStaticView();
            }
        }
        else if(m_loading_npc)
        {
            // NPC objects are spawned by the pool callbacks, so completion only needs the pool to
            // finish loading.
            if(map_npc_pool.IsLoaded())
            {
                m_loading_npc = false;
                m_creating_npc = false;
                var cb = m_on_created_npc;
                m_on_created_npc = null;
                cb.Execute_Action();
            }
        }
    }
    /// <summary>
    /// Unity's bool conversion treats destroyed objects as missing, so no scroll happens without a
    /// live walker and walker scroll.
    /// </summary>
    void Update_Scroll(Transform _walker)
    {
        if(_walker == false)
        {
            return;
        }
        if(m_walker_scroll == false)
        {
            return;
        }
        // One normalized position comes from the walker's place in its parent and the walker
        // scroll's rect, and is copied to every visible layer so they all stay aligned.
        float scroll_normalize = fieldScroller.UpdateScroll(
            m_walker_scroll.transform as RectTransform,
            (RectTransform)_walker.parent,
            _walker == null ? null : (RectTransform)_walker);
        if(m_bond_mode)
        {
            BondScrollUpdate(scroll_normalize);
        }
        else
        {
            NormalScrollUpdate(scroll_normalize);
        }
    }
    /// <summary>
    /// In bond mode only the walker, bond and NPC layers are visible, so the tile layers are not
    /// moved.
    /// </summary>
    void BondScrollUpdate(float _scroll_normalize)
    {
        if(m_walker_scroll)
        {
            m_walker_scroll.Normalize = _scroll_normalize;
        }
        if(m_bonds_scroll)
        {
            m_bonds_scroll.Normalize = _scroll_normalize;
        }
        if (m_npc_scroll)
        {
            m_npc_scroll.Normalize = _scroll_normalize;
        }
    }
    /// <summary>
    /// Same value for the walker, all five tile layers and the NPC layer; the hidden bond layer is
    /// not moved.
    /// </summary>
    void NormalScrollUpdate(float _scroll_normalize)
    {
        if (m_walker_scroll)
        {
            m_walker_scroll.Normalize = _scroll_normalize;
        }
        if (m_static_tile_scroll)
        {
            m_static_tile_scroll.Normalize = _scroll_normalize;
        }
        if (m_static_tile_2_scroll)
        {
            m_static_tile_2_scroll.Normalize = _scroll_normalize;
        }
        if(m_road_tile_scroll)
        {
            m_road_tile_scroll.Normalize = _scroll_normalize;
        }
        if (m_ground_tile_scroll)
        {
            m_ground_tile_scroll.Normalize = _scroll_normalize; 
        }
        if (m_liquid_tile_scroll)
        {
            m_liquid_tile_scroll.Normalize = _scroll_normalize;
        }

        if (m_npc_scroll)
        {
            m_npc_scroll.Normalize = _scroll_normalize;
        }
    }
    /// <summary>
    /// Applies one top and bottom padding to the five tile layers only; the walker, NPC and bond
    /// scrolls are unchanged.
    /// </summary>
    void SetScrollPadding(float paddingTop, float paddingBottom)
    {
        if (m_static_tile_scroll)
        {
            m_static_tile_scroll.SetPadding(paddingTop, paddingBottom);
        }

        if (m_static_tile_2_scroll)
        {
            m_static_tile_2_scroll.SetPadding(paddingTop, paddingBottom);
        }

        if (m_road_tile_scroll)
        {
            m_road_tile_scroll.SetPadding(paddingTop, paddingBottom);
        }
        if (m_ground_tile_scroll)
        {
            m_ground_tile_scroll.SetPadding(paddingTop, paddingBottom);
        }

        if (m_liquid_tile_scroll)
        {
            m_liquid_tile_scroll.SetPadding(paddingTop, paddingBottom);
        }
    }
    /// <summary>
    /// Wired to each NPC with a trigger key; forwards that key to the owner's handler.
    /// </summary>
    void OnPressNPC(int _trigger_id)
    {
        cb_onPressNPC.Execute_Action(_trigger_id);
    }
    /// <summary>
    /// A cell without a registered NPC is ignored.
    /// </summary>
    public void SetNPCState(bool _state, int _row, int _col)
    {
        FieldNPC fieldNpc = m_fieldNPCs.Get(_row,_col);
        if(fieldNpc == null)
        {
            return;
        }
        fieldNpc.SetViewState(_state);
    }
    /// <summary>
    /// Changes the view state of every spawned NPC whose trigger key is in the list; duplicates in
    /// the list make no difference.
    /// </summary>
    public void SetNPCState(bool _state, int[] _trigger_id)
    {
        // A null list is treated as empty, so it matches no NPC and changes nothing.
        if (_trigger_id == null)
        {
            _trigger_id = new int[0];
        }
        var enable_npcs = m_fieldNPCs.ToList()
            .Where(_item => _item.Value != null)
            .Where(_item => _trigger_id.Contains(_item.Value.triggerKey))
            .Select(_item=> _item.Value);
        foreach(var fieldNpc in enable_npcs)
        {
            fieldNpc.SetViewState(_state);
        }
    }

    /// <summary>
    /// Supplies the offset in cell units used when placing a triggered NPC; the value comes from
    /// whatever the owner's callback writes.
    /// </summary>
    public Vector2 GetEventNPCOffset(int triggerKey)
    {
        Vector2 v;
        cb_getEventNPCOffset.Execute_Func(triggerKey, out v);
        return v;
    }
}
