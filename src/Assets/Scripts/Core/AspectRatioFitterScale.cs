/*
 * Keeps a RectTransform at a given aspect ratio by changing its localScale rather than its size,
 * following AspectRatioFitter's modes. It recomputes every frame, in edit mode too, and
 * RequestUpdate forces an immediate pass. Modes not handled in the switch, such as None, leave the
 * scale alone.
 */
using UnityEngine;
using UnityEngine.UI;

// AspectRatioFitterのScale版
[ExecuteInEditMode]
public class AspectFitterScale : MonoBehaviour
{
	public UnityEngine.UI.AspectRatioFitter.AspectMode	aspect_mode;

	RectTransform	rectTrans;
	public float	aspect		= 1.0f;

	public void RequestUpdate()
    {
		_Update();
	}

	void Update()
    {
		_Update();
	}

	void _Update()
	{
		rectTrans = transform as RectTransform;

		if ( rectTrans == null ) { return; }

		switch ( aspect_mode )
		{
			case AspectRatioFitter.AspectMode.WidthControlsHeight:
				_Update_WidthControlsHeight();
				break;
			case AspectRatioFitter.AspectMode.HeightControlsWidth:
				_Update_HeightControlsWidth();
				break;
			case AspectRatioFitter.AspectMode.FitInParent:
				_Update_FitInParent();
				break;
			case AspectRatioFitter.AspectMode.EnvelopeParent:
				_Update_EnvelopeParent();
				break;
		}
	}

	void _Update_HeightControlsWidth()
	{
		// The target width is height times aspect; a 200x100 rect with aspect 1.5 wants 150, so
		// the x scale becomes 0.75.
		float	height_size	= rectTrans.rect.size.y * aspect;
		float	scale		= height_size / rectTrans.rect.size.x;
		rectTrans.localScale = new Vector3( scale , rectTrans.localScale.y , rectTrans.localScale.z );
	}

	void _Update_WidthControlsHeight()
	{
		// The target height is width divided by aspect; a 200x100 rect with aspect 1 wants 200, so
		// the y scale becomes 2.
		float	width_size	= rectTrans.rect.size.x / aspect;
		float	scale		= width_size / rectTrans.rect.size.y;
		rectTrans.localScale = new Vector3( rectTrans.localScale.x , scale , rectTrans.localScale.z );
	}

	void _Update_FitInParent()
	{
		Transform		parent	= base.transform.parent;
		RectTransform	parent_rect_trans		= parent as RectTransform;
		if ( parent_rect_trans == null ) { return; }

		float			current_height			= rectTrans.rect.size.y;
		float			current_height_size		= rectTrans.rect.size.y * aspect;
		float			current_scaling_rate	= current_height_size / rectTrans.rect.size.x;
		float			parent_height_scale		= parent_rect_trans.rect.size.y / current_height;
		float			parent_width_scale		= parent_rect_trans.rect.size.x / current_height_size;
		// The smaller factor keeps the whole aspect-corrected box inside the parent. A 100x100
		// rect with aspect 2 in a 400x300 parent gives factors 3 and 2, so the scale is (4,2) and
		// the rect draws at 400x200.
		float			scale					= Mathf.Min( parent_height_scale , parent_width_scale );

		rectTrans.localScale = new Vector3( scale * current_scaling_rate , scale , rectTrans.localScale.z );
	}

	void _Update_EnvelopeParent()
	{
		Transform		parent	= base.transform.parent;
		RectTransform	parent_rect_trans		= parent as RectTransform;
		if ( parent_rect_trans == null ) { return; }

		float			current_height			= rectTrans.rect.size.y;
		float			current_height_size		= rectTrans.rect.size.y * aspect;
		float			current_scaling_rate	= current_height_size / rectTrans.rect.size.x;
		float			parent_height_scale		= parent_rect_trans.rect.size.y / current_height;
		float			parent_width_scale		= parent_rect_trans.rect.size.x / current_height_size;
		// The larger factor makes the box cover the parent instead. The same numbers give 3, so
		// the scale is (6,3) and the rect draws at 600x300, overflowing the parent's width.
		float			scale					= Mathf.Max( parent_height_scale , parent_width_scale );

		rectTrans.localScale = new Vector3( scale * current_scaling_rate , scale , rectTrans.localScale.z );
	}
}
