/*
 * Gives a colored character range, start to end, within hyperlink text, with an optional click
 * action.
 */
using System;
using UnityEngine;

[System.Serializable]
public class HyperlinkItem
{
	public Color color;
	public int start;
	public int end;
	public bool interactable;
	public Action action;
}
