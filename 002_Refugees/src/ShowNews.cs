/*
 * Shows a news panel with a sprite and text and ends the action once the panel's outro animation
 * has played. It reuses the action's own panel, then a shared instance from UINews.GetInstance,
 * and only instantiates the prefab when neither exists.
 */
using UnityEngine;
using Refugees.EditorAttributes;
using Refugees.Common.Types;
using Refugees.UI;
using Refugees.Util;
using FastSerialization;

public class ShowNews : HighwayAction
{
    [EditInEditor]
    public SSpriteProperty sprite { get; set; }
    [EditInEditor]
    public LText text { get; set; }

    private UINews news;

    public override void Invoke()
    {
        base.Invoke();

        UINews ushnews = UINews.GetInstance();
        if (news == null && ushnews == null)
        {
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/UINews"));
            Canvas canvas = CanvasExtension.GetCanvas();
            go.transform.SetParent(canvas.transform, false);
            news = go.GetComponentInChildren<UINews>();
        }
        else if (news == null)
        {
            news = ushnews;
        }

        RDEBUG.ASSERT(news == null, "Coudn't find UINews component!");

        // A handler is added on every Invoke and removed again by the outro.
        news.m_onAnimationDone += OnAnimationPlayed;
        // The panel is activated here because the outro handler deactivates it.
        news.gameObject.SetActive(true);
        news.Show(
            (Sprite)sprite.GetSSprite(),
            text
        );
    }

    void OnAnimationPlayed(UINews.UINewsAnimationType animationType)
    {
        // Other animation types are ignored, so the action stays open through the intro.
        if (animationType == UINews.UINewsAnimationType.OUTRO)
        {
            news.m_onAnimationDone -= OnAnimationPlayed;
            // The panel is hidden before the action ends.
            news.gameObject.SetActive(false);
            Done();
        }
    }

    public override void OnSerialize(SMAP map)
    {
        base.OnSerialize(map);
        map["sprite"] = sprite;
        map["text"] = text;
    }

    public override void OnDeserialize(SMAP map)
    {
        base.OnDeserialize(map);
        sprite = (SSpriteProperty)map["sprite"];
        text = (LText)map["text"];
    }
}
