/*
 * Declares a controller for UIItemsGrid: click, drag, enter and stay handlers per grid, a drag-end
 * handler, the current item size and an int status.
 */
using UnityEngine;
using UnityEngine.UI;

using Refugees.Common.Abstract;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Common.Events;
using Refugees.Common.Types;

public interface IItemsGridController
{
    void ProcessClick(UIItemsGrid grid);
    void ProcessDrag(UIItemsGrid grid);
    void ProcessDragEnd();
    void ProcessEnter(UIItemsGrid grid);
    void ProcessStay(UIItemsGrid grid);

    IntVector2 GetCurrentItemSize();

    int GetSelectionStatus(UIItemsGrid grid);
}
