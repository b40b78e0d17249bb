using System;
using UnityEngine;

/// <summary>
/// ResourceManager でのロードをまとめて行う Util
/// </summary>
public static class LoadWrapUtil
{
	/// <summary>
	/// プレハブをロードし、_parent の下に複製してそのコンポーネントを返す
	/// ロードに失敗した時は null を返す
	/// </summary>
	/// <param name="_path">アセットバンドル/Resources のパス</param>
	/// <param name="_name">アセット名</param>
	/// <param name="_parent">複製の親</param>
	/// <param name="_onInstantiated">複製したコンポーネントを受け取る</param>
	/// <returns>ロード要求 (アンロード時に GetPath/GetName を使う)</returns>
	public static ResourceManager.ResourceLoadQue<T> LoadAndInstantiate<T>( string _path, string _name, Transform _parent, Action<T> _onInstantiated ) where T : Component
	{
		ResourceManager.ResourceLoadQue<T> que = new ResourceManager.ResourceLoadQue<T>( _path, _name, ( T _asset ) =>
		{
			T instance = null;
			if( _asset != null )
			{
				instance = UnityEngine.Object.Instantiate<T>( _asset, _parent );
			}

			if( _onInstantiated != null )
			{
				_onInstantiated( instance );
			}
		} );

		Singleton<ResourceManager>.Instance.Load( que );
		return que;
	}
}
