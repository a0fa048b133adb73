/*
 * Plays the credits prefab on the shared canvas and ends the action when its onEnd event fires,
 * destroying the credits object first.
 */
using UnityEngine;

using FastSerialization;

public class ShowCredits : HighwayAction
{
    private Credits credits;

    public ShowCredits()
    {
    }

    public override void Invoke()
    {
        base.Invoke();

        Canvas canvas = CanvasExtension.GetCanvas();
        credits = GameObject.Instantiate(Resources.Load<Credits>("Prefabs/UI/Credits")) as Credits;
        credits.transform.SetParent(canvas.transform, false);
        credits.onEnd += Done;
        credits.Play();
    }

    /// <summary>
    /// Clearing the field keeps a second Done call from destroying the object again.
    /// </summary>
    internal override void Done()
    {
        if (credits != null)
        {
            GameObject.Destroy(credits.gameObject);
            credits = null;
        }
        base.Done();
    }
}
