/*
 * Holds a list of IObserver and forwards two arguments plus an EventID to each one in order of
 * addition. Notify walks the list by index and rechecks it after every call, so an observer can
 * remove itself during its callback without the next one being skipped. An observer added twice is
 * notified twice.
 */
using Refugees.Common.Events;
using System.Collections.Generic;

namespace Refugees.Common.Abstract
{
    public class Subject<T1, T2>
    {
        private List<IObserver<T1, T2>> _observers = new List<IObserver<T1, T2>>();

        public Subject()
        {
        }

        public virtual void AddObserver(IObserver<T1, T2> observer)
        {
            this._observers.Add(observer);
        }

        public virtual void RemoveObserver(IObserver<T1, T2> observer)
        {
            this._observers.Remove(observer);
        }

        public virtual void Notify(T1 arg1, T2 arg2, EventID ev)
        {
            for (int i = 0; i < _observers.Count; i++)
            {
                var observer = _observers[i];
                observer.OnNotify(arg1, arg2, ev);
                // Step back when a removal shifted the list under the current index.
                if (i < _observers.Count && !ReferenceEquals(_observers[i], observer)) i--;
            }
        }
    }
}
