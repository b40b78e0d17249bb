using UnityEngine;

/// <summary>
/// スケールTween
/// </summary>
public class ScaleTween : MonoBehaviour
{
	/// <summary>
	/// アップデートモード
	/// </summary>
	public eUpdateMode updateMode;


	/// <summary>
	/// 1ループ時間/秒
	/// </summary>
	public float onceLoopSec = 1.0f;


	/// <summary>
	/// X～アニメーションカーブ
	/// </summary>
	public AnimationCurve m_curveX;


	/// <summary>
	/// Y～アニメーションカーブ
	/// </summary>
	public AnimationCurve m_curveY;


	/// <summary>
	/// Z～アニメーションカーブ
	/// </summary>
	public AnimationCurve m_curveZ;


	/// <summary>
	/// 経過時間/秒
	/// </summary>
	float m_sec;


	/// <summary>
	/// Transform
	/// </summary>
	Transform m_transform;



	/// <summary>
	/// Transform
	/// </summary>
	Transform thisTransform
	{
		get
		{
			if( !m_transform )
			{
				m_transform = this.transform;
			}
			return m_transform;
		}
	}




	void Update()
	{
		// Scale系
		m_sec = Mathf.Repeat( m_sec + DeltaTime(), onceLoopSec );

		if( !thisTransform )
		{
			return;
		}

		float ratio = onceLoopSec <= 0 ? 0 : m_sec / onceLoopSec;
		thisTransform.localScale = new Vector3( m_curveX.Evaluate( ratio ),
		                                        m_curveY.Evaluate( ratio ),
		                                        m_curveZ.Evaluate( ratio ) );
	}




	/// <summary>
	/// 更新モードによる変化量
	/// </summary>
	float DeltaTime()
	{
		switch( updateMode )
		{
		case eUpdateMode.ScaledTime:
			return Time.deltaTime;
		case eUpdateMode.UnScaledTime:
			return Time.unscaledDeltaTime;
		default:
			return Time.deltaTime;
		}
	}




	/// <summary>
	///	更新モード
	/// </summary>
	public enum eUpdateMode
	{
		ScaledTime = 0,
		UnScaledTime,
	}
}
