/*
 * Drives an enemy's sprite and Animator in battle. PlayAnimation starts a state from the
 * beginning: Damaged and DamagedCritical play on layer 1, and every other key on layer 0. It
 * remembers the key and a playing flag for each layer. Update checks both layers every frame. When
 * the main state finishes one pass, Update raises OnAttack for attack keys and then
 * OnEndMainAnimation. ChangeBody loads the sprite and an optional override controller
 * asynchronously. Late results are dropped by comparing against the stored IDs. After a controller
 * swap, the speed and the running states are played again.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// 戦闘中の敵の見た目(画像とアニメーション)
/// メインのアニメーション(待機・移動・攻撃など)はレイヤー0、被ダメージはレイヤー1で再生する
/// メインのアニメーションが終わると OnEndMainAnimation を呼ぶ
/// 攻撃アニメーションは終わるときに攻撃が当たる(OnAttack)
/// </summary>
public class EnemyBody : MonoBehaviour
{
	/// <summary>
	/// Member names are passed through ToString() as Animator state names, so each must match a
	/// state in the controller.
	/// </summary>
	public enum eAnimations
	{
		Idle,
		Move0,
		Move1,
		Coming,
		ComeBack,
		Attack0,
		Attack1,
		Attack2,
		Damaged,
		DamagedCritical,
		Dead,
		Win,
		SadOut,
	}

	const int MAIN_LAYER = 0;
	const int SUB_LAYER = 1;
	const string TIME_SCALE_PARAM = "timeScale";

	/// <summary>
	/// RandomKey picks only from the first m_move_count or m_attack_count entries of these arrays.
	/// </summary>
	static readonly eAnimations[] MOVE_KEYS = { eAnimations.Move0, eAnimations.Move1 };
	static readonly eAnimations[] ATTACK_KEYS = { eAnimations.Attack0, eAnimations.Attack1, eAnimations.Attack2 };
	static readonly eAnimations[] SUB_KEYS = { eAnimations.Damaged, eAnimations.DamagedCritical };

	[SerializeField]
	private Animator m_animator;
	[SerializeField]
	private SpriteRenderer m_sprite_renderer;
	[SerializeField]
	private Rigidbody2D m_rigidbody2d;
	/// <summary>この敵が持つ移動アニメーションの数(Move0～)</summary>
	[SerializeField]
	private int m_move_count = 1;
	/// <summary>この敵が持つ攻撃アニメーションの数(Attack0～)</summary>
	[SerializeField]
	private int m_attack_count = 1;

	/// <summary>攻撃が当たるタイミング</summary>
	public Action OnAttack;
	/// <summary>攻撃円を出すタイミング(攻撃円の設定文字列)</summary>
	public Action<string> OnCircle;
	/// <summary>メインのアニメーションが変わる直前(これから再生するもの)</summary>
	public Action<eAnimations> OnChangeMainAnimBefore;
	/// <summary>メインのアニメーションが終わった</summary>
	public Action<eAnimations> OnEndMainAnimation;
	/// <summary>メインのアニメーションの速さが変わった</summary>
	public Action<float> OnChangeMainAnimScale;

	/// <summary>
	/// The last key played on each layer. Its playing flag turns false once Update sees that state
	/// finish, and IsPlayingAnimation reads both.
	/// </summary>
	private eAnimations m_main_key = eAnimations.Idle;
	private bool m_main_playing;
	private eAnimations m_sub_key = eAnimations.Damaged;
	private bool m_sub_playing;
	private float m_main_animation_scale = 1f;

	private int m_image_id;
	private int m_anim_id;
	/// <summary>
	/// Holds the loaded override controllers by anim id for ChangeBody.
	/// </summary>
	private ResourcePool<int, RuntimeAnimatorController> m_anim_pool = new ResourcePool<int, RuntimeAnimatorController>();

	public Rigidbody2D getRigidbody2D
	{
		get
		{
			if (m_rigidbody2d == null)
			{
				// The lookup runs only while the field is unset; after that the result is cached.
				m_rigidbody2d = TransformUtil.FindComponentChildrenWithSelf<Rigidbody2D>(this.transform, true);
			}
			return m_rigidbody2d;
		}
	}

	/// <summary>
	/// メインのアニメーションの速さ(バフなど)
	/// </summary>
	public float mainAnimationScale
	{
		get { return m_main_animation_scale; }
		set
		{
			// The speed is stored even when there is no Animator, so ChangeBody can apply it again
			// after a controller swap.
			m_main_animation_scale = value;
			var animator = GetAnimator();
			if (animator != null)
			{
				animator.SetFloat(TIME_SCALE_PARAM, value);
			}
			if (OnChangeMainAnimScale != null)
			{
				OnChangeMainAnimScale(value);
			}
		}
	}

	public Animator GetAnimator()
	{
		if (m_animator == null)
		{
			m_animator = GetComponentInChildren<Animator>(true);
		}
		return m_animator;
	}

	/// <summary>
	/// 画面上の大きさ(ワールド座標)
	/// </summary>
	public Vector2 GetSize()
	{
		if (m_sprite_renderer == null)
		{
			m_sprite_renderer = GetComponentInChildren<SpriteRenderer>(true);
		}
		if (m_sprite_renderer == null)
		{
			return Vector2.zero;
		}
		// Renderer bounds are in world space, so the size includes the object's scale.
		var size = m_sprite_renderer.bounds.size;
		return new Vector2(size.x, size.y);
	}

	public eAnimations MoveRandomKey()
	{
		return RandomKey(MOVE_KEYS, m_move_count);
	}

	public eAnimations AttackRandomKey()
	{
		return RandomKey(ATTACK_KEYS, m_attack_count);
	}

	/// <summary>
	/// 見た目を変える(画像と、アニメーションの差し替え)
	/// </summary>
	/// <param name="_image_id">敵画像ID(0以下ならユニットの画像を使う)</param>
	/// <param name="_unit_id">敵のユニットID</param>
	/// <param name="_anim_id">アニメーション差し替えID(0以下なら差し替えない)</param>
	public void ChangeBody(int _image_id, int _unit_id, int _anim_id)
	{
		m_image_id = _image_id;
		m_anim_id = _anim_id;

		// Each callback keeps a copy of its own ID, so a result that arrives after a newer
		// ChangeBody is ignored. this == null catches an object destroyed meanwhile.
		int image_id = _image_id;
		Action<Sprite> on_sprite = (_sprite) =>
		{
			if (m_image_id != image_id || _sprite == null || this == null)
			{
				return;
			}
			if (m_sprite_renderer == null)
			{
				m_sprite_renderer = GetComponentInChildren<SpriteRenderer>(true);
			}
			if (m_sprite_renderer != null)
			{
				m_sprite_renderer.sprite = _sprite;
			}
		};
		// The image ID takes priority over the unit ID. If both are 0 or less, the current sprite
		// stays.
		if (_image_id > 0)
		{
			StaticResourcePool.GetAsync_EnemySprite(_image_id, on_sprite);
		}
		else if (_unit_id > 0)
		{
			StaticResourcePool.GetAsync_UnitSprite(_unit_id, on_sprite);
		}

		if (_anim_id > 0)
		{
			int anim_id = _anim_id;
			m_anim_pool.Load_Add(anim_id, GameDataWarehouse.ENEMY_ANIMATION_OVERRIDE_PATH, GameDataWarehouse.GetEnemyAnimationOverrideName(anim_id));
			m_anim_pool.GetAsync(anim_id, (_controller) =>
			{
				if (m_anim_id != anim_id || _controller == null || this == null)
				{
					return;
				}
				var animator = GetAnimator();
				if (animator == null)
				{
					return;
				}
				animator.runtimeAnimatorController = _controller;
				// 差し替えで最初の状態に戻るので、再生中のものをかけ直す
				animator.SetFloat(TIME_SCALE_PARAM, m_main_animation_scale);
				if (m_main_playing)
				{
					animator.Play(m_main_key.ToString(), MAIN_LAYER, 0f);
				}
				if (m_sub_playing)
				{
					animator.Play(m_sub_key.ToString(), SUB_LAYER, 0f);
				}
			});
		}
	}

	/// <summary>
	/// アニメーションを最初から再生する
	/// </summary>
	public void PlayAnimation(eAnimations _key)
	{
		var animator = GetAnimator();

		// Sub keys leave the main layer and OnChangeMainAnimBefore alone, so a hit reaction plays
		// on top of an attack or move.
		if (IsSubKey(_key))
		{
			m_sub_key = _key;
			m_sub_playing = true;
			if (animator != null)
			{
				animator.Play(_key.ToString(), SUB_LAYER, 0f);
			}
			return;
		}

		if (OnChangeMainAnimBefore != null)
		{
			OnChangeMainAnimBefore(_key);
		}

		m_main_key = _key;
		m_main_playing = true;
		if (animator != null)
		{
			animator.Play(_key.ToString(), MAIN_LAYER, 0f);
		}
	}

	/// <summary>
	/// 指定のアニメーションを再生中か(終わっていたらfalse)
	/// </summary>
	public bool IsPlayingAnimation(eAnimations _key)
	{
		if (IsSubKey(_key))
		{
			return m_sub_playing && m_sub_key == _key;
		}
		return m_main_playing && m_main_key == _key;
	}

	void Update()
	{
		var animator = GetAnimator();

		if (m_sub_playing && IsEnd(animator, m_sub_key, SUB_LAYER))
		{
			m_sub_playing = false;
		}

		if (m_main_playing && IsEnd(animator, m_main_key, MAIN_LAYER))
		{
			eAnimations end_key = m_main_key;
			// The flag is cleared before the callbacks, so a handler that calls PlayAnimation
			// starts a new main animation that stays running.
			m_main_playing = false;

			// An attack hits when its animation ends, before the end notification goes out.
			if (ATTACK_KEYS.Contains(end_key) && OnAttack != null)
			{
				OnAttack();
			}
			if (OnEndMainAnimation != null)
			{
				OnEndMainAnimation(end_key);
			}
		}
	}

	/// <summary>
	/// 再生が一巡したか(アニメーターが別の状態に戻されていたらかけ直す)
	/// </summary>
	static bool IsEnd(Animator _animator, eAnimations _key, int _layer)
	{
		if (_animator == null)
		{
			// With no Animator a played key counts as ended on the next Update, so the callbacks
			// still fire.
			return true;
		}

		string state_name = _key.ToString();
		AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(_layer);
		// If the layer is in another state, the key is played again from 0 and is not treated as
		// ended this frame.
		if (!info.IsName(state_name))
		{
			_animator.Play(state_name, _layer, 0f);
			return false;
		}
		// normalizedTime counts whole loops, so 1 means one full pass; 0.98 keeps playing.
		return info.normalizedTime >= 1f;
	}

	static bool IsSubKey(eAnimations _key)
	{
		return SUB_KEYS.Contains(_key);
	}

	static eAnimations RandomKey(eAnimations[] _keys, int _count)
	{
		// The count is clamped to 1 up to the array length, and Range excludes its upper bound.
		// m_attack_count 5 picks from 3 keys, and 0 picks only Attack0.
		int count = Mathf.Clamp(_count, 1, _keys.Length);
		return _keys[UnityEngine.Random.Range(0, count)];
	}
}
