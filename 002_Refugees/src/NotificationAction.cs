/*
 * Shows a notification window with a title, a message, button text, optional sprites and a
 * vertical-layout flag, and stays active until the window calls back. All five fields can be
 * edited and are serialized, and the sprite array is wrapped in a serialization list.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using System;

public class NotificationAction : HighwayAction
{
	public NotificationAction()
	{
	}

	public NotificationAction(LText title, LText message, LText buttonText, bool vertical, params SSPrite[] sprites)
	{
		this.title = title;
		this.message = message;
		this.buttonText = buttonText;
		this.vertical = vertical;
		this.sprites = sprites;
	}

	/// <summary>
	/// This overload leaves vertical at its default of false.
	/// </summary>
	public NotificationAction(LText title, LText message, LText buttonText, params SSPrite[] sprites)
	{
		this.title = title;
		this.message = message;
		this.buttonText = buttonText;
		this.sprites = sprites;
	}

	[EditInEditor]
	public LText title
	{
		get;
		set;
	}

	[EditInEditor]
	public LText message
	{
		get;
		set;
	}

	[EditInEditor]
	public LText buttonText
	{
		get;
		set;
	}

	[EditInEditor]
	public bool vertical
	{
		get;
		set;
	}

	[EditInEditor]
	public SSPrite[] sprites
	{
		get;
		set;
	}

	public override void Invoke()
	{
		base.Invoke();
		// Done is passed as the window's callback, so the highway waits for the player to dismiss
		// it; note that message comes before title in this call.
		UINotificationWindow.InitNotification(this.message, this.title, this.buttonText, new Action(base.Done), this.vertical, SSPrite.ToUnitySprites(this.sprites));
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map["title"] = this.title;
		map["message"] = this.message;
		map["buttonText"] = this.buttonText;
		// The flag goes into the map's bool table rather than being stored as an object entry.
		map.Bools["vertical"] = this.vertical;
		// The array is wrapped for serialization here and cast back to SSPrite[] after loading in
		// OnDeserialize.
		map["sprites"] = FS_Utility.ToFS_SerializationList<SSPrite>(this.sprites);
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.title = (map["title"] as LText);
		this.message = (map["message"] as LText);
		this.buttonText = (map["buttonText"] as LText);
		this.vertical = map.Bools["vertical"];
		this.sprites = (SSPrite[])FS_Utility.GetObjAs<FS_SerializationList<SSPrite>>(map, "sprites");
	}
}
