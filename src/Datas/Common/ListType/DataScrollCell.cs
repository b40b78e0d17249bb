/*
 * Base cell component; UpdateContent is an empty virtual hook that subclasses fill in.
 */
using UnityEngine;

public class DataScrollCell : MonoBehaviour
{
	public virtual void UpdateContent(params object[] objects)
	{

	}
}
