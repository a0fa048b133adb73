/*
 * Declares a receiver notified with two typed arguments and an EventID.
 */
namespace Refugees.Common.Abstract
{
    public interface IObserver<T1, T2>
    {
        void OnNotify(T1 arg1, T2 arg2, Events.EventID ev);
    }
}
