/*
 * Declares input callback delegates and press phases for keys and mouse, each numbered DOWN 0, UP
 * 1, PRESSED 2.
 */
using UnityEngine;

public delegate void IM_ON_KEY();
public delegate void IM_ON_MOUSE();
public delegate void IM_ON_AXIS(float val);

public enum IM_MOUSE_PRESS_TYPE : int
{
    DOWN = 0,
    UP = 1,
    PRESSED = 2,
}

public enum IM_PRESS_TYPE : int
{
    DOWN = 0,
    UP = 1,
    PRESSED = 2,
}

public enum PLAYER_ACTIONS : int
{
    openInventory
}
