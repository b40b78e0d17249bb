/*
 * A UI Graphic whose mesh is always cleared, so it draws nothing.
 */
using UnityEngine.UI;

public class ClickDetector : Graphic
{
	protected override void OnPopulateMesh(VertexHelper vh)
	{
		if(vh == null) return;

		vh.Clear();
	}
}
