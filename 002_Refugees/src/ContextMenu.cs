/*
 * 右键菜单数据结构 和 自动布局 生成UI
 * 
 */

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Refugees.UI;

/// <summary>
/// One menu row holding its text, whether it can be clicked and what to run. The text-only and
/// parameterless constructors make a read-only row, and the action constructor makes a clickable
/// one.
/// </summary>
public class ContextMenuItem
{
    public LText text;
    public bool interactable;
    public Action action;

    //初始化
    public ContextMenuItem(LText text, bool interactable, Action action)
    {
        this.text = text;
        this.interactable = interactable;
        this.action = action;
    }

    //使其只能拜读
    public ContextMenuItem(LText text) : this(text, false, null)
    {
    }

    //构造函数 类似重载构造函数
    public ContextMenuItem(LText text, Action action) : this(text, true, action)
    {
    }

    //没有参数的构造函数
    public ContextMenuItem() : this(null)
    {
    }

    //隐式强制转换 直接转化为文本
    public static implicit operator ContextMenuItem(LText text)
    {
        // Lets an LText be passed directly where a ContextMenuItem is expected, as a read-only
        // row.
        return new ContextMenuItem(text);
    }
}

public class ContextMenu : MonoBehaviour
{
    private RectTransform m_transform; //缓存的RectTransform
    public RectTransform panelRT;
    public UIButton[] buttons;
    public ContextMenuItem[] items;

    /// <summary>
    /// Maps each wired button to its item's action for the shared click handler.
    /// </summary>
    private Dictionary<UIButton, Action> actions = new Dictionary<UIButton, Action>();

    //RectTransform 缓存属性
    public RectTransform transform
    {
        // Hides the inherited transform with a cached RectTransform cast, which relies on the
        // object being a UI element.
        get
        {
            if (m_transform == null)
            {
                m_transform = (RectTransform) base.transform;
            }

            return m_transform;
        }
    }

    private void Start()
    {
        StartCoroutine(_lateStart());
        int temp = 0;
        // Buttons are used in order, one per interactable item: items [text, A, text, B] wire
        // buttons[0] to A and buttons[1] to B, so buttons needs at least as many entries as there
        // are interactable items.
        for (int i = 0; i < items.Length; i += 1)
        {
            if (items[i].interactable)
            {
                UIButton button = buttons[temp++];
                actions.Add(button, items[i].action);
                button.onPointerClick += Btn_onPointerClick;
            }
        }
    }

    private void Btn_onPointerClick(UIButton obj)
    {
        // Runs the row's action, then destroys the menu.
        actions[obj]();
        Close();
    }

    //关闭
    public void Close()
    {
        Destroy(this.gameObject);
    }

    private IEnumerator _lateStart()
    {
        // Positions and sizes are read one frame after Start.
        yield return null; //等一帧

        //获取画布
        Canvas canvas = CanvasExtension.GetCanvas();

        var x = transform.anchoredPosition.x;
        var y = transform.anchoredPosition.y; 
        var width = panelRT.sizeDelta.x; ; 
        var height = panelRT.sizeDelta.y;
        var screenWidth = canvas.pixelRect.width;
        var screenHeight = canvas.pixelRect.height;
        Vector3 offset = default;
        
        // Keeps the panel on screen by flipping it to the other side of its anchor. With x 1800,
        // width 300 and screen width 1920, it moves to 1500. y is treated as the top edge, so a
        // bottom below 0 moves the panel up by its height.
        if (x + width > screenWidth)
        {
            offset.x -= width;
        }
        else if(x < 0)
        {
            offset.x += width;
        }

        if (y > screenHeight)
        {
            offset.y -= height;
        }
        else if (y - height < 0)
        {
            offset.y += height;
        }

        transform.anchoredPosition3D += offset;
    }
}
