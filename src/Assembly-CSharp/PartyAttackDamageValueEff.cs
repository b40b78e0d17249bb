/*
 * Animates a damage number that flies sideways in two arcs and then fades. StartEff picks a random
 * side and builds two four-point Bezier curves from the current local position, each paired with
 * an end value in max_normals. Each Update picks the segment whose end value first exceeds the
 * base class's mNormalize and moves the number along that curve, while the alpha drops over the
 * last 30 percent of progress.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ダメージが飛び出てくる表現.
/// </summary>
public class PartyAttackDamageValueEff
	: PartyAttackDamageEff {
	/// <summary>
	/// Horizontal travel for the whole flight, 1 to 2 units, with the sign choosing left or right.
	/// </summary>
	private float m_x_rand = 0f;

	private List<List<Vector3>>	local_move_points	= new List<List<Vector3>>();
	private Vector3 base_pos;
	private Transform local_transform;
	/// <summary>
	/// End progress of each segment, index for index with local_move_points, plus a last entry at 1
	/// that has no curve built for it.
	/// </summary>
	private List<float>			max_normals			= new List<float>();

	public PartyAttackDamageValueEff() { }

	//--------------------------------------------

	/// <summary>
	/// 再生.
	/// </summary>
	/// <param name="_damage">ダメージ数</param>
	public override void StartEff( int _damage ) {
		base.StartEff( _damage );
		
		mMaxMs = 90;
		
		m_x_rand = Random.Range( 0, 1000 ) < 500 ?
			Random.Range( -1f, -2f ) :	// 左側に飛ばす.
			Random.Range( 1f, 2f );		// 右側に飛ばす.
		
		// Must be cached before the point builders run, since both read its local position.
		local_transform = this.transform;

		local_move_points.Clear();
		max_normals		 .Clear();

		local_move_points.Add(GetFirstMovePoints());
		max_normals		 .Add(0.26f);
		local_move_points.Add(GetSecondMovePoints());
		max_normals		 .Add(0.53f);
		// The fade in Update runs before the points lookup, so it still applies past 0.53 where no
		// curve exists.
		max_normals		 .Add(1f);
		
	}

	//--------------------------------------------

	protected override void Update() {
		base.Update();

		//----------------------------------

		int	key			= GetActiveMovePointKey();
		// FindIndex gives -1 once progress reaches 1, since no end value exceeds it, and nothing
		// more is updated.
		if ( key < 0 ) {
			return;
		}

		float	max_normal	= max_normals[key];
		float	min_normal	= 0f;
		// Segment start is the sum of earlier end values: key 1 gives min 0.26 and max 0.53, so
		// progress 0.4 maps to t = 0.14 / 0.27 ≈ 0.52.
		for ( int i = 0; i < key; i++ ) {
			min_normal += max_normals[i];
		}

		//----------------------------------

		/** 消えるフェード. */
		float		fade_normalize	= Mathf.Clamp( mNormalize, 0.7f, 1f );
		// Progress of 0.7 or below gives alpha 1, 0.85 gives 0.5, and 1 gives 0.
		float		alpha			= MathUtil.Map( fade_normalize, 0.7f, 1, 1, 0 );
		// An alpha of exactly 0 is shown as fully opaque instead.
		SetAlpha( alpha == 0 ? 1 : alpha );

		List<Vector3>	points			= local_move_points.GetDataFromList( key );
		if ( points == null ) {
			return;
		}

		/** 移動. */
		local_transform.localPosition
			= TransformUtil.GetBezier3DimensionalPoint(
				points[0],
				points[3],
				points[1], points[2],
				( mNormalize - min_normal ) / ( max_normal - min_normal ));
	}

	//--------------------------------------------

	private int GetActiveMovePointKey() {
		return max_normals.FindIndex( _normal => _normal > mNormalize );
	}

	//--------------------------------------------
	
	/// <summary>
	/// 横, 上移動.
	/// </summary>
	private List<Vector3> GetFirstMovePoints() {
		// First arc rises through controls 1.3 up and a quarter of the travel across, then lands
		// level at half the travel.
		return new List<Vector3>() {
			new Vector3( local_transform.localPosition.x, local_transform.localPosition.y, local_transform.localPosition.z ),
			new Vector3( local_transform.localPosition.x + m_x_rand * 0.25f, local_transform.localPosition.y + 1.3f, local_transform.localPosition.z ),
			new Vector3( local_transform.localPosition.x + m_x_rand * 0.25f, local_transform.localPosition.y + 1.3f, local_transform.localPosition.z ),
			new Vector3( local_transform.localPosition.x + m_x_rand * 0.5f, local_transform.localPosition.y, local_transform.localPosition.z ),
		};
	}

	/// <summary>
	/// 横, 下移動.
	/// </summary>
	private List<Vector3> GetSecondMovePoints() {
		// Second, lower bounce starts at half the travel, has controls 0.5 up and lands at the
		// full travel.
		return new List<Vector3>() {
			new Vector3( local_transform.localPosition.x + m_x_rand * 0.5f, local_transform.localPosition.y, local_transform.localPosition.z ),
			new Vector3( local_transform.localPosition.x + m_x_rand * 0.75f, local_transform.localPosition.y + 0.5f, local_transform.localPosition.z ),
			new Vector3( local_transform.localPosition.x + m_x_rand * 0.75f, local_transform.localPosition.y + 0.5f, local_transform.localPosition.z ),
			new Vector3( local_transform.localPosition.x + m_x_rand, local_transform.localPosition.y, local_transform.localPosition.z ),
		};
	}
}
