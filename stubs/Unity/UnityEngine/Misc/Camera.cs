// Stand-in for Unity's Camera: draws nothing; maps screen points to the world as a plain
// orthographic camera looking along +z from its transform (the screen's height spans twice the
// orthographic size, centred on the camera).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField] float m_orthographicSize = 5f;

		public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }

		/// <summary>z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unitsPerPixel = 2f * m_orthographicSize / Screen.height;
			var c = transform.position;
			return new Vector3(
				c.x + (position.x - Screen.width * 0.5f) * unitsPerPixel,
				c.y + (position.y - Screen.height * 0.5f) * unitsPerPixel,
				c.z + position.z);
		}

		public Ray ScreenPointToRay(Vector3 pos)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0f)), Vector3.forward);
		}
	}
}
