/// <summary>
/// アドベンチャーを実行するもの (AdventureFieldEventRunner) の目印
/// </summary>
public interface IAdventureRunner
{
}
