/*
 * Base for conditions that report whether they hold through IsTrue. Serialization writes only the
 * concrete type name, so subclasses that add state extend OnSerialize and OnDeserialize.
 */
using FastSerialization;
using Refugees.Data;
using Refugees.Common.Abstract;
using Refugees.Common.Types;

namespace Refugees.Conditions
{
    public abstract class Condition : IFSSerializable
    {
        public Condition()
        {
        }

        #region IFSSerializable
        public virtual void OnSerialize(SMAP map)
        {
            map.name = FS_Utility.GetFastSerializationTypeName(this.GetType());
        }

        public virtual void OnDeserialize(SMAP map)
        {
        }
        #endregion //IFSSerializable

        public abstract bool IsTrue();
    }
}
