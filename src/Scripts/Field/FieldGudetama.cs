/*
 * Moves a character one grid cell at a time along the road directions stored in a tile map, and
 * drives its walk animation. Init picks the start cell from a step count along the road, and
 * SetPosition snaps to a cell. Setting ActiveIndex records the previous cell and recomputes
 * NextTarget from the current tile's road_direction. The owner must call UpdateRequest every
 * frame, since Update is empty. While moving it advances moveTime and interpolates
 * anchoredPosition from startPos toward NextTarget; on arrival it commits the new cell and raises
 * OnMovedCell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 맵에 있는 구데타마 액터
///  - 움직임,애니메이션 담당
/// </summary>
public class FieldGudetama : MonoBehaviour
{
	#region 보여질 모습 체크
	/// <summary>
	/// Wraps the animator's controller as it is at the first Init, and ChangeView(false) restores
	/// it.
	/// </summary>
	private AnimatorOverrideController baseController;
    private AnimatorOverrideController changetoController;
    private bool isBaseView = false;

    #endregion
	
    public Action OnMovedCell { get; set; }
    private Func<TileMapData> CB_GetTileMapData { get; set; }

    KeyValuePair<int, int> m_nextTarget = new KeyValuePair<int, int>(0, 0);
    /// <summary>
    /// The setter saves the old value to BeforeActiveIndex before overwriting it, then recomputes
    /// NextTarget and resets moveTime, so any assignment restarts the step.
    /// </summary>
    public KeyValuePair<int, int> ActiveIndex {
        get
        {
            return m_active_index;
        }
        set
        {
            BeforeActiveIndex = m_active_index;
            m_active_index = value;
            UpdateNextIndex();
        }
    }
    public KeyValuePair<int, int> BeforeActiveIndex { get; private set; }
    KeyValuePair<int, int> m_active_index = new KeyValuePair<int, int>(0, 0);
    public KeyValuePair<int, int> NextTarget { get { return m_nextTarget; } set { m_nextTarget = value; } }

    [SerializeField] private Animator m_animator;
    private RectTransform m_rect_transform;
    private RectTransform rectTransform
    {
        get
        {
            if (m_rect_transform == null) { m_rect_transform = (RectTransform)transform; }
            return m_rect_transform;
        }
    }


    private TileMapData.Tile.eDirection nowDirection;
    /// <summary>
    /// waitTime starts at WAIT_SEC, so a new character shows no walk direction until it first
    /// moves.
    /// </summary>
    private float moveTime,  waitTime = WAIT_SEC;
    /// <summary>
    /// Fraction of the current step completed, from 0 to 1. With MoveMax at 0.35 s, 0.175 s of
    /// moveTime gives 0.5.
    /// </summary>
    public float OnceNormalize { get { return MoveMax == 0 ? 1 : Mathf.Clamp01(moveTime / MoveMax); } }
    /// <summary>
    /// 0.385 / 1.1 gives 0.35 seconds per cell, and raising MOVE_SPEED shortens it.
    /// </summary>
    private float MoveMax { get { return MOVE_NEED_TIME / MOVE_SPEED; } }

    private const float WAIT_SEC = 3;

    private const float MOVE_SPEED = 1.1f;
    private const float MOVE_NEED_TIME = 0.385f;
    private const float BODY_SCALE = 1.5f;

    private Vector3 startPos;


    private bool isMove = false;

    private bool isLockAnimationDirection = false;
    

    private float m_cell_size = 0;

	public void Init(int _movedStepCount, int _cell_size, Func<TileMapData> _CB_GetTileMapData)
    {
		if(this.baseController== null)
        {
			// Captured only once, so later Init calls keep the first controller even after
			// ChangeView has swapped it.
			this.baseController = new AnimatorOverrideController( this.m_animator.runtimeAnimatorController);
			this.isBaseView = true;
		}

		if (this.changetoController == null)
        {
			this.changetoController = Resources.Load<AnimatorOverrideController>("Animations/Map/MapBraveGudetamaAnimOver");
		}

		CB_GetTileMapData = _CB_GetTileMapData;
        m_cell_size = _cell_size;
        ((RectTransform)transform).sizeDelta = new Vector2(_cell_size * BODY_SCALE, _cell_size * BODY_SCALE);
        moveTime = 0f;
        TileMapData map_data = null;
        NullCheckUtil.Execute_Func(CB_GetTileMapData, out map_data);
        if (map_data == null)
		{ 
			// 이동할 포지션이 없을경우 [0,0] 시작
			SetPosition(0,0);
        } else {
			// moved_pos is read as [row, col]. A null or negative result leaves the current
			// position unchanged.
			int[] moved_pos = map_data.GetMovedRoadDataFromStart(_movedStepCount);
			if (moved_pos != null && moved_pos[0] >= 0 && moved_pos[1] >= 0)
			{
				SetPosition(moved_pos[0], moved_pos[1]);
			}
        }
	}
	
	
	public void ChangeView(bool _isChangeView)
    {
		if (!m_animator) 
        {
			return;
		}

		if (_isChangeView)
        {
			this.isBaseView = false;
            this.m_animator.runtimeAnimatorController = this.changetoController;
		}
		else
        {
			this.isBaseView = true;
            this.m_animator.runtimeAnimatorController = this.baseController;
		}
	}
	
	// 현재위치 지정
    public void SetPosition(int _row, int _col)
    {
        // Assigning ActiveIndex recomputes NextTarget. startPos plus the lerp at 1 toward
        // ActiveIndex then snap straight to the cell with no animation.
        ActiveIndex = new KeyValuePair<int, int>(_row, _col);
        startPos = GetPosition_ByIndex(ActiveIndex);
        MovePosition(1f, ActiveIndex);
    }
    

    //다음 이동할 위치를 체크함
    private void UpdateNextIndex()
    {
        TileMapData map_data = null;
        NullCheckUtil.Execute_Func(CB_GetTileMapData, out map_data);
        if (map_data == null) 
        {
            // With no map there is nowhere to go, so the next target is the current cell.
            NextTarget = ActiveIndex;
            return;
        }
        TileMapData.Tile tile = map_data.GetTile(ActiveIndex.Key, ActiveIndex.Value);
        NextTarget = Calc_NextIndex(map_data, tile);
        moveTime = 0f;
        nowDirection = tile.road_direction;
    }

    private KeyValuePair<int, int> Calc_NextIndex(TileMapData map_data, TileMapData.Tile tile)
    {
        int row = ActiveIndex.Key;
        int col = ActiveIndex.Value;
        // Only one axis changes per step. Any other direction, such as None, keeps NextTarget on
        // the current cell.
        switch (tile.road_direction)
        {
            case TileMapData.Tile.eDirection.Up:
                row = GetMoveRow(-1, row, col ,map_data);
            break;
            case TileMapData.Tile.eDirection.Right:
                col = GetMoveCol(1, col, row, map_data);
            break;
            case TileMapData.Tile.eDirection.Down:
                row = GetMoveRow(1, row, col, map_data);
            break;
            case TileMapData.Tile.eDirection.Left:
                col = GetMoveCol(-1, col, row, map_data);
            break;
            default:
            break;
        }

        return new KeyValuePair<int, int>(row, col);
    }

    private int GetMoveRow(int move, int before_row, int col, TileMapData map_data)
    {
        //무조건 row가 이동함.
        int next = Mathf.Clamp(before_row + move, 0, map_data.road_trigger_tiles.GetLength(0) - 1);
        // The step is clamped to the grid, then refused if the target cell in road_trigger_tiles
        // is None. For example, Up from row 0 clamps to row 0 and the character stays.
        int max = IsNoneDirectionCell(next, col, map_data) ? before_row : next;
        return max;
    }

    private int GetMoveCol(int move, int before_col, int row, TileMapData map_data)
    {
        //무조건 col이 이동함.
        int next = Mathf.Clamp(before_col + move, 0, map_data.road_trigger_tiles.GetLength(1) - 1);
        int max = IsNoneDirectionCell(row, next, map_data) ? before_col : next;
        return max;
    }

    private bool IsNoneDirectionCell(int row, int col, TileMapData map_data)
    {
        return map_data.road_trigger_tiles[row, col] == (int)(TileMapData.Tile.eDirection.None);
    }

    public void OnStop()
    {
        // Keeps the direction parameter non-zero after stopping, beyond the 3-second window, until
        // movement resumes.
        isLockAnimationDirection = true;
    }
    // Use this for initialization
    void Awake ()
    {

    }

    void Start ()
    {

    }

    /// <summary>
    ///  움직을지 여부 판단
    ///  - true : 움직임,
    ///  - false : 정지
    /// </summary>
    public void UpdateMoveMoveState(bool _move)
    {
        this.isMove = _move;
    }

    /// <summary>
    /// 이동 업데이트
    /// - 한칸이동 : 변수 MOVE_NEED_TIME, 이동속도 : MOVE_SPEED
    /// </summary>
    public void UpdateRequest()
    {
        bool is_animation_direction = false;
        if (isMove)
        {
			//움직임
            moveTime = Mathf.Clamp(moveTime + Time.deltaTime, 0, MoveMax);
            is_animation_direction = true;
            isLockAnimationDirection = false;
            waitTime = 0;
        }
        else
        {
			//정지후 3초간 실행
            waitTime = Mathf.Clamp(waitTime + Time.deltaTime, 0, WAIT_SEC + 1);
            // For 3 seconds after stopping the walk direction stays on the animator. waitTime is
            // capped at 4 so it cannot grow without limit.
            is_animation_direction = waitTime < WAIT_SEC;
        }
        // While stopped, moveTime is frozen, so the character holds its spot mid-step instead of
        // snapping.
        float normalize = OnceNormalize;
        MovePosition(normalize);

        bool is_moved_cell = false;
        if (normalize >= 1)
        {
            // On arrival anchoredPosition equals the target, so it becomes the next step's start.
            // Assigning ActiveIndex then computes the following NextTarget.
            startPos = rectTransform.anchoredPosition;
            ActiveIndex = NextTarget;
            moveTime = 0;

            // If NextTarget equalled the current cell (blocked or no map), the step still
            // completes but OnMovedCell is not raised.
            bool change_act_index = ActiveIndex.Key != BeforeActiveIndex.Key || ActiveIndex.Value != BeforeActiveIndex.Value;
            if (change_act_index) { is_moved_cell = true; }
        }
        // 0 means no direction; otherwise the road direction's numeric value is sent.
        m_animator.SetInteger("Direction", is_animation_direction == false && isLockAnimationDirection == false ? 0 : (int)nowDirection);
        if (is_moved_cell)
        {
			NullCheckUtil.Execute_Action(OnMovedCell);
        }
    }
        
    // Update is called once per frame
    void Update ()
    {
    }

    private void MovePosition(float _normalize, KeyValuePair<int,int>? _target = null)
    {
        KeyValuePair<int,int> target = NextTarget;
        if (_target.HasValue)
        {
            target = _target.Value;
        }
        rectTransform.anchoredPosition = Vector3.Lerp(startPos, GetPosition_ByIndex(target), _normalize);
    }

    private Vector2 GetPosition_ByIndex(KeyValuePair<int,int> target)
    {
        // Column maps to x at the cell's horizontal centre and row maps to negative y. With a cell
        // size of 100, row 2, col 3 is at (350, -200).
        Vector2 pos = new Vector2(target.Value * m_cell_size + m_cell_size / 2, target.Key * -m_cell_size);
        return pos;
    }
}
