/*
 * Helpers for Unity transforms. Two searches walk a transform and its descendants depth-first,
 * parent before children, and skip inactive nodes unless asked not to: one returns the first
 * match, the other collects every match into one list through a recursive helper. A cubic Bézier
 * evaluator clamps its parameter to 0–1. Two layout methods turn the pixel rect from
 * SafeAreaBounds.GetSafeArea() into anchor fractions of the screen size: one fits a RectTransform
 * to the safe area, the other lifts its bottom anchor above a banner scaled to the screen width.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Transform Util
/// </summary>
public static class TransformUtil
{
	/// <summary>
	/// 広告バナーの基準の大きさ (幅 320 に対して高さ 50)
	/// </summary>
	private const float BANNER_BASE_WIDTH = 320.0f;
	private const float BANNER_BASE_HEIGHT = 50.0f;

	/// <summary>
	/// 自身を含めて子孫から最初に見つかったコンポーネントを返す
	/// </summary>
	/// <param name="_includeInactive">非アクティブなオブジェクトも探すか</param>
	public static T FindComponentChildrenWithSelf<T>( this Transform _root, bool _includeInactive = false )
	{
		if( _root == null )
		{
			return default( T );
		}

		// activeInHierarchy is false under any inactive ancestor, so returning here also skips the
		// whole subtree.
		if( !_includeInactive && !_root.gameObject.activeInHierarchy )
		{
			return default( T );
		}

		T component = _root.GetComponent<T>();
		if( component != null )
		{
			return component;
		}

		// Children are tried in index order and the first hit wins, so a match deep under an
		// earlier child beats a later child's own component.
		for( int i = 0; i < _root.childCount; i++ )
		{
			T found = FindComponentChildrenWithSelf<T>( _root.GetChild( i ), _includeInactive );
			if( found != null )
			{
				return found;
			}
		}

		return default( T );
	}

	/// <summary>
	/// 自身を含めて子孫から見つかったコンポーネントをすべて返す
	/// </summary>
	/// <param name="_includeInactive">非アクティブなオブジェクトも探すか</param>
	public static List<T> FindComponentsInChildrenWithSelf<T>( this Transform _root, bool _includeInactive = false )
	{
		List<T> result = new List<T>();
		CollectComponents( _root, _includeInactive, result );
		return result;
	}

	private static void CollectComponents<T>( Transform _node, bool _includeInactive, List<T> _result )
	{
		if( _node == null )
		{
			return;
		}

		if( !_includeInactive && !_node.gameObject.activeInHierarchy )
		{
			return;
		}

		// GetComponents adds every match on this node, so one node can add several entries ahead
		// of its children's.
		_result.AddRange( _node.GetComponents<T>() );

		for( int i = 0; i < _node.childCount; i++ )
		{
			CollectComponents( _node.GetChild( i ), _includeInactive, _result );
		}
	}

	/// <summary>
	/// 3次ベジェ曲線上の点を返す
	/// </summary>
	/// <param name="_start">始点</param>
	/// <param name="_end">終点</param>
	/// <param name="_control1">始点側の制御点</param>
	/// <param name="_control2">終点側の制御点</param>
	/// <param name="_t">0～1</param>
	public static Vector3 GetBezier3DimensionalPoint( Vector3 _start, Vector3 _end, Vector3 _control1, Vector3 _control2, float _t )
	{
		float t = Mathf.Clamp01( _t );
		float u = 1.0f - t;
		// Bernstein weights: at t = 0.5, u = 0.5, so the weights are 0.125, 0.375, 0.375 and
		// 0.125, summing to 1.
		return ( u * u * u ) * _start
			+ ( 3.0f * u * u * t ) * _control1
			+ ( 3.0f * u * t * t ) * _control2
			+ ( t * t * t ) * _end;
	}

	/// <summary>
	/// セーフエリアいっぱいにアンカーを合わせる
	/// </summary>
	public static void ApplySafeArea_FullScreen( RectTransform _rectTransform )
	{
		if( _rectTransform == null )
		{
			return;
		}

		if( Screen.width <= 0 || Screen.height <= 0 )
		{
			return;
		}

		Rect safeArea = SafeAreaBounds.GetSafeArea();
		// Example: a 1125x2436 screen with safe area x 0, y 102, width 1125, height 2172 gives
		// anchorMin (0, 0.0419) and anchorMax (1, 0.9335).
		Vector2 anchorMin = new Vector2( safeArea.x / Screen.width, safeArea.y / Screen.height );
		Vector2 anchorMax = new Vector2( ( safeArea.x + safeArea.width ) / Screen.width, ( safeArea.y + safeArea.height ) / Screen.height );

		_rectTransform.anchorMin = anchorMin;
		_rectTransform.anchorMax = anchorMax;
		// Zero offsets put the rect's edges exactly on the anchors, so it fills the safe area.
		_rectTransform.offsetMin = Vector2.zero;
		_rectTransform.offsetMax = Vector2.zero;
	}

	/// <summary>
	/// 画面下のバナー広告の高さ分だけ下側に余白を空ける
	/// </summary>
	public static void ApplyBannerHeightPadding( RectTransform _rectTransform )
	{
		if( _rectTransform == null )
		{
			return;
		}

		if( Screen.width <= 0 || Screen.height <= 0 )
		{
			return;
		}

		// バナーは画面幅に合わせた 320x50 の比率で表示される
		Rect safeArea = SafeAreaBounds.GetSafeArea();
		// Example: a screen 1080 wide gives 1080 * 50 / 320 = 168.75 px; with safe-area y 0 and
		// height 1920, bottom is 168.75 / 1920 ≈ 0.088.
		float bannerHeight = Screen.width * ( BANNER_BASE_HEIGHT / BANNER_BASE_WIDTH );
		float bottom = Mathf.Clamp01( ( safeArea.y + bannerHeight ) / Screen.height );

		// Only the bottom anchor moves; anchorMin.x, anchorMax and the offsets stay as they were.
		_rectTransform.anchorMin = new Vector2( _rectTransform.anchorMin.x, bottom );
	}
}
