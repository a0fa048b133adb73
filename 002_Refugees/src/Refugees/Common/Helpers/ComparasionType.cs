/*
 * Comparison operators numbered from 0: more, less, equal, lessorequal, moreorequal.
 */
namespace Refugees.Common.Helpers
{
    public enum ComparasionType : int
    {
        more = 0,
        less,
        equal,
        lessorequal,
        moreorequal
    }
    

}
