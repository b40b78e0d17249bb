// Stand-in for TextMesh Pro's TMP_Text, TextMeshProUGUI and TextMeshPro: they hold their text and
// color (from Graphic); no glyph is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : Graphic
	{
		[SerializeField] protected string m_text = "";

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value; }
		}
	}

	/// <summary>TextMesh Pro text on a Canvas.</summary>
	public class TextMeshProUGUI : TMP_Text
	{
	}

	/// <summary>TextMesh Pro text in the world (a mesh, not on a Canvas).</summary>
	public class TextMeshPro : TMP_Text
	{
	}
}
