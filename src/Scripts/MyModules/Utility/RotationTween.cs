using UnityEngine;

/// <summary>
/// 回転Tween
/// </summary>
public class RotationTween : MonoBehaviour
{
	/// <summary>
	/// アップデートモード
	/// </summary>
	public eUpdateMode updateMode;

	/// <summary>
	/// 回転スピード
	/// </summary>
	public Vector3 speed;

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
		// 回転系
		Vector3 add = this.speed * DeltaTime();

		if( !thisTransform )
		{
			return;
		}


		Vector3 vec = thisTransform.localEulerAngles;
		thisTransform.localRotation = Quaternion.Euler( vec + add );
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
