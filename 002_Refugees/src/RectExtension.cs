/*
 * Maps a Unity Rect to an SMAP with float keys x, y, width and height and back again; ToRect
 * expects all four keys that ToSMAP writes.
 */
using UnityEngine;
using FastSerialization;

public static class RectExtension
{
	public static SMAP ToSMAP(this Rect rect)
	{
		SMAP map = new SMAP();

		map.name = FS_Utility.GetFastSerializationTypeName(typeof(Rect));

		map.Floats["x"] = rect.x;
		map.Floats["y"] = rect.y;
		map.Floats["width"] = rect.width;
		map.Floats["height"] = rect.height;

		return map;
	}

	public static Rect ToRect(this SMAP map)
	{
		return new Rect { x=map.Floats["x"], y=map.Floats["y"],  width=map.Floats["width"], height=map.Floats["height"] };	
	}
}
