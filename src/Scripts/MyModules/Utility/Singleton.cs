using UnityEngine;


/// <summary>
/// MonoBehaviouries Singleton
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	/// <summary>
	/// シングルトンオブジェクト
	/// </summary>
	protected static T instance;

	/// <summary>
	/// インスタンス
	/// </summary>
	public static T Instance
	{
		get
		{
			if( instance == null )
			{
				instance = (T)FindObjectOfType( typeof( T ) );

				if( instance == null )
				{
					Debug.LogWarning( "Instance of " + typeof( T ) + " cannot be found." );
				}
			}

			return instance;
		}
	}
}
