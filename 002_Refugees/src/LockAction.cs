/// <summary>
/// An action that stays active after Invoke until a caller runs Unlock, which completes it through
/// Done; the second constructor binds it to a given highway.
/// </summary>
public class LockAction : HighwayAction
{
	public LockAction()
	{
	}

	public LockAction(ActionsHighway sys)
	{
		this._system = sys;
	}

	public override void Invoke()
	{
		base.Invoke();
	}

	public void Unlock()
	{
		this.Done();
	}
}
