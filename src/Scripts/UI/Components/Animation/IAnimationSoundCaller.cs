/// <summary>
/// アニメから音を鳴らすもの (AnimationSound) の目印
/// </summary>
public interface IAnimationSoundCaller
{
}
