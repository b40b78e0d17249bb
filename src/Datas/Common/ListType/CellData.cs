/// <summary>
/// Size and payload of one list item; the scroll controllers read its width or height.
/// </summary>
public class CellData
{
	public int height;
	public int width;
	public int count;
	public int offset;
	public object data;
}
