/*
 * Declares a receiver notified with an EventID and no payload.
 */
using Refugees.Common.Events;

namespace Refugees.Common.Abstract
{
    public interface IListener
    {
        void OnNotify(EventID ev);
    }

}
