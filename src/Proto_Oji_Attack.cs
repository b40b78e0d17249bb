/*
 * Plays an attack animation. Once layer 0 reaches 90% of its normalized time, it raises
 * onHitAttack if a Body-named collider is overlapping, then destroys the parent object. Trigger
 * enter and exit keep track of the last such collider, and OnDestroy removes every handler from
 * the event. ChangeBodyByJobType requests a job-specific sprite directly from ResourceManager.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(Rigidbody2D))]
public class Proto_Oji_Attack : MonoBehaviour
{
	[SerializeField]
	private Animator animator = null;
	[SerializeField]
	private SpriteRenderer body_renderer = null;

	private Collider2D mOtherCollider;

	/// <summary>
	/// Indexed by the int value of the job type and has five entries, so the same job can pick a
	/// different name than the table in PlayerAttackEggResourcePool.
	/// </summary>
	private readonly string[] JOB_SPRITE_NAMES =
	{
		"EGG_OMN",
		"EGG_ATK",
		"EGG_SPD",
		"EGG_DEF",
		"EGG_MGC",
	};

	public event OnHitAttack onHitAttack;

	void OnTriggerEnter2D(Collider2D _other)
	{
		// enemyの名前が"Body～"という名前で初まらなかったら終了
		if (!_other.name.StartsWith( "Body"))
		{
			return;
		}
		mOtherCollider = _other;
	}

	void OnTriggerExit2D(Collider2D _other)
	{
		if (!_other.name.StartsWith( "Body"))
		{
			return;
		}
		mOtherCollider = null;
	}

	void OnDestroy()
	{
		ClearDelegate( ref onHitAttack );
	}


	/// <summary>
	/// 職業タイプによって体を変える
	/// </summary>
	public void ChangeBodyByJobType( GameClass.eJobType _type )
	{
		if( !body_renderer ){ return; }

		// ファイル名を持つ
		string resource_name = JOB_SPRITE_NAMES.GetDataFromList( (int)_type );
		if( string.IsNullOrEmpty( resource_name ) ){ return; }
		
		// リソース読み込みリクエスト
		ResourceManager.ResourceLoadQue< Sprite > load_que = new ResourceManager.ResourceLoadQue< Sprite >( "image/Battle", resource_name, (_sprite) => {
			body_renderer.sprite = _sprite;
		} );
		
		Singleton< ResourceManager>.Instance.Load< Sprite >( load_que );
	}


	/// <summary>
	/// デリゲートの登録を解除する
	/// </summary>
	void ClearDelegate(ref OnHitAttack delg)
	{
		if (delg == null)
		{
			return;
		}
		Delegate[] invList = delg.GetInvocationList();
		foreach(Delegate del in invList)
		{
			// Removing each entry of the invocation list in turn leaves the field null.
			delg = (OnHitAttack)Delegate.Remove(delg, (OnHitAttack)del);
		}
	}


	void Start ()
	{
		//アニメーションの初期位置を調整
		transform.position = new Vector3(transform.position.x, transform.position.y - 3f, transform.position.z);
	}

	void Update ()
	{
		if (animator == null)
			return;

		if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
		{
			if(mOtherCollider != null && onHitAttack != null)
			{
				onHitAttack(transform.position);
			}

			// This destroys the parent, so the component must sit under a parent object.
			Destroy ( transform.parent.gameObject );
		}
	}

	public delegate void OnHitAttack(Vector3 _world_pos);
}
