/*
 * Five ways to compare two values: equal, or strictly or non-strictly greater or less.
 */
using UnityEngine;


namespace Refugees.Game.Conditions
{
    public enum ComparasionOperator
    {
        equals,
        more,
        less,
        moreorequals,
        lessorequals
    }
}
