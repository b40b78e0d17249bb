// Stand-in for Unity's UnityEngine.UI.Text: holds its string (null is kept as ""); draws nothing.
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
