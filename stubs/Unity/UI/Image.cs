// Stand-in for Unity's UnityEngine.UI.Image: holds its sprite, color and fill settings; draws nothing.
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		public enum Origin360
		{
			Bottom = 0,
			Right = 1,
			Top = 2,
			Left = 3
		}

		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		[SerializeField] int m_FillOrigin;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

		/// <summary>How much of the image is shown when filled, 0 to 1.</summary>
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

		public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
	}
}
