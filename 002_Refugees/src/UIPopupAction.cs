/*
 * Action that passes its PopupNotification to UINotificationService and finishes at once, without
 * waiting for the popup; the notification is saved under "notification".
 */
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Game.UI;

public class UIPopupAction : HighwayAction {

    [EditInEditor]
    public PopupNotification notification {
        get;
        set;
    }

    public override void Invoke() {
        base.Invoke();
        UINotificationService.Notify(notification);
        Done();
    }

    public override void OnSerialize(SMAP map) {
        base.OnSerialize(map);
        map["notification"] = notification;
    }

    public override void OnDeserialize(SMAP map) {
        base.OnDeserialize(map);
        notification = (PopupNotification) map["notification"];
    }
}
