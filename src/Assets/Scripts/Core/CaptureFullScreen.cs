/*
 * Captures the rendered screen into a new RGB24 texture in a coroutine and hands it to a callback.
 * Helpers destroy such textures or write them to disk as PNG. Once the callback reports success,
 * the receiver owns the texture and frees it with DestroyTexture.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using System;

//SS取得クラス
public class CaptureFullScreen : MonoBehaviour
{
	public void Async_MemoryScreenShot( Action<Texture2D> _ssTexture )
	{
		StartCoroutine( _MemoryScreenShot( _ssTexture ) );
	}

	static public void DestroyTexture( Texture2D _ssTexture )
	{
		if ( _ssTexture )
		{
			UnityEngine.Object.Destroy( _ssTexture );
		}
	}
	public static bool TextureSaveToFile( string _filePathName, Texture2D _ssTexture )
	{
		if ( _ssTexture == null ) { return false; }		
		if ( StringUtil.IsNullOrEmptyOrWhiteSpace( _filePathName ) ) { return false; }
		try
		{
			// Any failure while encoding or writing, such as a bad path, is returned as false
			// instead of thrown.
			File.WriteAllBytes( _filePathName , _ssTexture.EncodeToPNG() );
		}
		catch
		{
			return false;
		}

		return true;
	}

	IEnumerator _MemoryScreenShot( Action<Texture2D> _ssTextureOut )
	{
		if ( _ssTextureOut == null ) { yield break; }
		
		//  画像を切り貼りするためにRect決定
		yield return new WaitForEndOfFrame();
		// This runs after WaitForEndOfFrame, so ReadPixels copies the finished frame rather than a
		// partly drawn one.
		Rect fullScreenRect = new Rect( Vector2.zero , new Vector2( (float)Screen.width , (float)Screen.height ) );
		//  高さ、幅、ARGBで透明要素いらないのでRGB24で書き出し
		Texture2D ssTexture = new Texture2D( Screen.width , Screen.height , TextureFormat.RGB24 , false );
		//  描き出しバッファからテクスチャに切り出し反映
		ssTexture.ReadPixels( fullScreenRect , 0 , 0 );
		//  適用
		ssTexture.Apply();

		var result = NullCheckUtil.Execute_Action( _ssTextureOut , ssTexture );
		// When the action helper reports failure, the texture is destroyed here so it is not left
		// behind.
		if ( !result )
        {
			DestroyTexture( ssTexture );
        }
	}
}
