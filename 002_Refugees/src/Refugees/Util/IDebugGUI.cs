/*
 * Contract for objects that draw their own debug GUI through OnDrawGUI.
 */
using UnityEngine;

namespace Refugees.Util
{
    public interface IDebugGUI
    {
        void OnDrawGUI();
    }
}
