/// <summary>
/// Keeps one CSV string per eLayer in a static array, so every instance shares the same strings.
/// </summary>
public class TipCsvData
{
    static readonly string[] tile_str_array = new string[EnumUtil.GetLength<MapTip_Static.eLayer>()];

    public string this[MapTip_Static.eLayer _target]
    {
        get { return tile_str_array[(int)_target]; }
        set { tile_str_array[(int)_target] = value; }
    }
}
