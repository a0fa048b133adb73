/*
 * Story action that moves the camera to a map tile and finishes when the camera controller reports
 * that the move is done. The target comes from targetLocation, or from the value stored under
 * targetLocationKey when that key is set. If there is no camera controller or no tile at the
 * target, it finishes at once. actionType picks one of three controller moves, each given Done as
 * its completion callback.
 */
using Refugees.Camera;
using Refugees.Common.Abstract;
using Refugees.EditorAttributes;
using Refugees.Common.Types;
using FastSerialization;
using UnityEngine;

public class CameraAction : HighwayAction
{
	public CameraAction()
	{
		
	}

	public CameraAction(CameraActionType actionType, float moveSpeed, float moveTime, IntVector2 targetLocation)
	{
		this.actionType = actionType;
		this.moveSpeed = moveSpeed;
		this.moveTime = moveTime;
		this.targetLocation = targetLocation;
	}

	public enum CameraActionType
	{
		moveCameraLerped,
		moveCameraTime,
		moveCameraSpeed
	}

	[EditInEditor]
	public CameraActionType actionType { get; set; }

	[EditInEditor]
	public float moveSpeed { get; set; }

	[EditInEditor]
	public float moveTime { get; set; }

	[EditInEditor]
	public bool canBeInterupted { get; set; }

	[EditInEditor]
	public IntVector2 targetLocation { get; set; }

	[EditInEditor]
	public string targetLocationKey { get; set; }

	public override void Invoke()
	{
		base.Invoke();
		if (!string.IsNullOrEmpty(targetLocationKey))
		{
			// A stored location takes priority and overwrites targetLocation, so the looked-up
			// value is also what OnSerialize later writes.
			targetLocation = ValuesStorage.Main.GetIntVector2(targetLocationKey);
		}

		if (Refugees.Camera.CameraController.GetInstance() == null)
		{
			Done();
			return;
		}
		var controller = Refugees.Camera.CameraController.GetInstance();

		var target = Map.GetInstance().GetTileByLocation(targetLocation);

		if (target == null)
		{
			Done();
			return;
		}

		switch (actionType) {

		case CameraActionType.moveCameraLerped:

		// A zero speed is replaced by 1 and written back into the property, so it stays 1
		// afterwards.
		if (moveSpeed == 0)
		moveSpeed = 1;

		controller.MoveCameraLerped (moveSpeed, target, 0.05f, false, false, Done);

			break;
		case CameraActionType.moveCameraSpeed:
		if (moveSpeed == 0) 
		moveSpeed = 1;

		controller.MoveCameraLinear_Speed (moveSpeed, target, canBeInterupted, false, Done);
			break;

		case CameraActionType.moveCameraTime:
		// The timed move uses only moveTime; moveSpeed is not checked in this case.
		controller.MoveCameraLinear_Time (moveTime, target, canBeInterupted, Done);
			break;
		default:
			Done ();
			break;
		}


	}

	public override void OnSerialize(FastSerialization.SMAP map)
	{
		base.OnSerialize(map);
		// The enum is stored by its name and read back by name through FS_Utility.GetEnum.
		map.Strings["actionType"] = actionType.ToString();
		map.Floats["moveSpeed"] = moveSpeed;
		map.Floats["moveTime"] = moveTime;
		map.Bools["canBeInterupted"] = canBeInterupted;
		map["targetLocation"] = targetLocation;
		map.Strings["targetLocationKey"] = targetLocationKey;
	}

	public override void OnDeserialize(FastSerialization.SMAP map)
	{
		base.OnDeserialize(map);
		actionType = FS_Utility.GetEnum<CameraActionType>(map, "actionType");
		moveSpeed = map.Floats["moveSpeed"];
		moveTime = map.Floats["moveTime"];
		canBeInterupted = map.Bools["canBeInterupted"];
		targetLocation = (IntVector2)map["targetLocation"];
		targetLocationKey = map.Strings["targetLocationKey"];
	}
}
