/*
 * A serializable data object that carries a settable string dataID.
 */
using FastSerialization;

namespace Refugees.Common.Abstract
{
    public interface DataPrototype : IFSSerializable
    {
        string dataID { get; set; }
    }

}
