/// <summary>
/// A sprite animation plays once (0) or loops (1).
/// </summary>
public enum UISpriteAnimationType : int
{
    once = 0,
    loop = 1
}
