using UnityEngine;

namespace UIIcon
{
	/// <summary>
	/// UIアイコン
	/// </summary>
	public interface IUiIcon
	{
		GameObject GetGameObject();
	}
}
