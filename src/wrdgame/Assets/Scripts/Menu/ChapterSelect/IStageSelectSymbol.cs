/// <summary>
/// ステージ選択画面のシンボル (AreaSymbol, ChapterSymbol) の目印
/// </summary>
public interface IStageSelectSymbol
{
}
