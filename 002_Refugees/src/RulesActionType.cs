/// <summary>
/// A rule switch: activate is 0 and deactvate is 1.
/// </summary>
public enum RulesActionType : int
{
    activate = 0,
    deactvate = 1
}
