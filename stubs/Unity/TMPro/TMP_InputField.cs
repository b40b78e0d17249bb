// Stand-in for TextMesh Pro's TMP_InputField: holds the text a caller puts in (null is kept as "");
// there is no keyboard here.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable
	{
		[SerializeField] protected string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
