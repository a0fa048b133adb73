/*
 * Story action that adds the value of currency to the player group's currency, shows a one-second
 * timed popup with a money icon and a "+$" message, then finishes.
 */
using Refugees.Common.Types;
using Refugees.Game.UI;
using Refugees.EditorAttributes;

public class CurrencyAttributeAction : HighwayAction
{
	public CurrencyAttributeAction()
	{
		
	}

	[EditInEditor]
	public SIntProperty currency { get; set; }

	public override void Invoke()
	{
		base.Invoke();

		var group = Refugees.Game.RefugeesGame.GetPlayerGroup();
		// The value is read once and used for both the addition and the message. A value of 25
		// shows "+$25", while -25 shows "+$-25".
		int value = currency.Value;
		group.currency += value;

		Refugees.Game.UI.UINotificationService.Notify(new PopupNotification()
		                                              {
			autoHide = true,
			autoHideTime = 1,
			images = new PopupNotification.PopupImage[]
			{
				new PopupNotification.PopupImage(new UnityEngine.Vector2(64, 64), 
					Refugees.Common.ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/UI/Icons/icon_money"))
			},
			popupType = PopupNotification.POPUP_TYPE.TIMED,
			title = null,
			message = new LText(false, "+$" + value.ToString()) 
		});

		Done();
	}

	public override void OnSerialize(FastSerialization.SMAP map)
	{
		base.OnSerialize(map);
		map["currency"] = currency;
		
	}

	public override void OnDeserialize(FastSerialization.SMAP map)
	{
		base.OnDeserialize(map);
		currency = (SIntProperty)map["currency"];
	}
}
