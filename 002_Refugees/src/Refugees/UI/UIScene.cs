/*
 * Generic contract for a scene that takes a UISceneMode with the same type argument.
 */
using UnityEngine;


namespace Refugees.UI
{
    public interface UIScene<T>
    {
        void SetMode(UISceneMode<T> mode);
    }
}
