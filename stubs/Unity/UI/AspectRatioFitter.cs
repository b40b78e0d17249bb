// Stand-in for Unity's UnityEngine.UI.AspectRatioFitter: the scripts use only its AspectMode enum;
// no layout is done here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode
		{
			None,
			WidthControlsHeight,
			HeightControlsWidth,
			FitInParent,
			EnvelopeParent
		}
	}
}
