/*
 * Declares a target that receives a single result of type T.
 */
namespace Refugees.Common.Abstract
{
    public interface IQuery<T>
    {
        void Return(T v);
    }


}
