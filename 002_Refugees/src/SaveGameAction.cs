/*
 * Saves the game on a worker thread while a solid popup stays up, and finishes only once saving is
 * over. Invoke shows the popup, starts the thread running Save, and starts a coroutine that waits
 * for it. Done then clears the thread and hides the popup.
 */
using Refugees.Game;
using Refugees.Game.UI;
using Refugees.Util;
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;

public class SaveGameAction : HighwayAction 
{
    private Thread _saveThread;

    private UIPopupBehaviour popup;

    private string persistentDataPath;
    public string saveName;

    public SaveGameAction() {
    }

    public override void Invoke() {
        base.Invoke();
        UINotificationService.Notify(new PopupNotification()
            {
                popupType = PopupNotification.POPUP_TYPE.SOLID,
                autoHide=false,
                message=new LText("saving")
            });

        popup =UINotificationService.GetUIPopup(PopupNotification.POPUP_TYPE.SOLID);
        
        // Read here on the main thread, because Unity's Application API is meant for the main
        // thread and Save runs on the worker.
        persistentDataPath = Application.persistentDataPath;
        _saveThread = new Thread(Save);
        _saveThread.Start();
        CoroutinesInvoker.InvokeCoroutine(_await());
    }

    void Save()
    {
        // With no saveName, the current game is saved the default way. Otherwise it goes to
        // saves/<name>.sav under the data path, so saveName "slot1" gives .../saves/slot1.sav.
        if (string.IsNullOrEmpty(saveName))
        {
            RefugeesGame.SaveCurrentGame();
        }
        else
        {
            RefugeesGame.SaveGame(RefugeesGame.GetCurrentSession(), Path.Combine(persistentDataPath, "saves/" + saveName + ".sav"));
        }
    }

    IEnumerator _await()
    {
        // Polls once per frame, and Done runs only after the worker thread ends and IsSaving turns false.
        while ((_saveThread != null && _saveThread.IsAlive) || RefugeesGame.IsSaving()) 
        {
            yield return null;
        }
        Done();
    }

    internal override void Done() 
    {
        // Clearing the thread reference also makes the first half of the _await loop condition
        // false.
        _saveThread = null;
        popup.Hide();
        base.Done();

    }
}
