/*
 * Abstract mode over a target that subclasses give Begin, Update and End.
 */
namespace Refugees.UI
{
	public abstract class UISceneMode<T>
	{
		public T target;
		public abstract void Begin();
		public abstract void Update();
		public abstract void End();
	}
}
