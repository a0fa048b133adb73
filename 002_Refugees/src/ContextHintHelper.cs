/*
 * Shows a hover tooltip or context menu for registered GameObjects. Components register one
 * HintInfo per object, and Update polls the pointer's hovered list each frame. It picks the first
 * registered hovered object whose condition passes, and after `time` seconds builds a single
 * ContextMenu through contextMenuFactory. The state kept between frames is currentGo, lastGo,
 * enterTime and the one open hint, and Reset clears all of them while closing the menu. The public
 * ShowHint overloads open a menu directly, replacing any open one, and set skip so the next Update
 * does no checks. A single instance is created from a Resources prefab at startup and kept across
 * scene loads.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using Refugees.UI;
using UnityEngine;
using UnityEngine.UI;

/*
 * 这里面要做的工作是 监测指定物体,并显示提示框
 * 一般是特定组件通过该类,设置需要监听的物体以及提示框显示
 */

public class ContextHintHelper : MonoBehaviour
{
    //提示类
    public class HintInfo
    {
        public LText name = null; //标题
        public LText info = null; //信息提示

        /// <summary>
        /// A null condition lets the hint through; the delegate is evaluated each frame while
        /// Update searches for a hovered object, not after one is tracked.
        /// </summary>
        public CONTEXT_CONDITION condition = null; //显示的条件
        public Action action = null;
        public Vector3 offset = default; //显示时候提示框的偏移

        /// <summary>
        /// When true, or when the target has no RectTransform, the menu is created through the
        /// factory overload that takes no position.
        /// </summary>
        public bool useMousePosition = false;

        public HintInfo()
        {
        }

        public HintInfo(LText name, LText info, CONTEXT_CONDITION condition = null, Action action = null,
            Vector3 offset = default,
            bool useMousePosition = false)
        {
            this.name = name;
            this.info = info;
            this.condition = condition;
            this.action = action;
            this.offset = offset;
            this.useMousePosition = useMousePosition;
        }
    }

    public delegate bool CONTEXT_CONDITION();

    private static string DefaultPath = "Prefabs/UI/ContextHintHelper";

    /// <summary>
    /// Set by Init and again by OnEnable; OnDisable clears it only while it still points at this
    /// instance, so disabling an older instance does not clear a newer one.
    /// </summary>
    public static ContextHintHelper Instance { get; private set; }

    // 启动时自动从资源中创建该物体
    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        // 从资源路径中加载物体
        Instance = Instantiate(Resources.Load<ContextHintHelper>(DefaultPath));
        // 切换场景时不销毁
        DontDestroyOnLoad(Instance.gameObject);
    }

// 激活该物体时唯一化一个本类实例
    private void OnEnable()
    {
        Instance = this;
    }

    // 关闭该物体时清空本类实例
    private void OnDisable()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    //注册过的 显示物体以及对应的action //设置提示
    public Dictionary<GameObject, HintInfo> hintsMap = new();

    /// <summary>
    /// Each GameObject holds at most one hint; registering again replaces the previous HintInfo.
    /// </summary>
    public void SetHint(GameObject go, HintInfo hint)
    {
        if (!hintsMap.ContainsKey(go))
        {
            hintsMap.Add(go, hint);
        }
        else
        {
            hintsMap[go] = hint;
        }
    }

    /// <summary>
    /// Removing an unregistered object does nothing; if the removed object is currentGo, the
    /// private ShowHint returns without showing because its key is gone.
    /// </summary>
    public void RemoveHint(GameObject go)
    {
        hintsMap.Remove(go);
    }

    /// <summary>
    /// Seconds the pointer must stay on a registered object before its hint appears, measured from
    /// enterTime with Time.time.
    /// </summary>
    public float time = 0.75f; //指定悬停时间

    private ContextMenu hint = null; //生成时候的物体
    private GameObject currentGo = null; //当前进入的物体
    private GameObject lastGo = null; //上一个物体
    private float enterTime = 0; //开始悬停时间

    public ContextMenuFactory contextMenuFactory;

    /// <summary>
    /// Set by the public ShowHint overloads so the following Update returns before the hover and
    /// key checks that could close the new menu at once.
    /// </summary>
    private bool skip = false;
    
    //每一帧检查是否需要生成提示
    private void Update()
    {
        //手动显示菜单后跳过一帧
        if (skip)
        {
            // Cleared here, so each manual ShowHint call skips only one frame.
            skip = false;
            return;
        }

        lastGo = currentGo; //更新last物体

        //获取当前鼠标/手指 指向的物体
        if (StandaloneInput.instance == null) return;
        // Without pointer data the tracked object is dropped, but an open hint is left as it is.
        var input = StandaloneInput.instance;
        var data = input.GetPointerData();
        if (data == null)
        {
            currentGo = null;
            return;
        }

        var hovers = data.hovered;

        //如果指向的物体变化了 或者无指向物体就重设
        if (currentGo != lastGo || hovers.Count == 0)
        {
            Reset();
            return;
        }

        //如果是当前已经创建的提示物体的话就什么都不做
        if (hint != null && hovers.Contains(hint.gameObject))
        {
            // While the pointer is over the open menu nothing changes, and this test comes before
            // the key check, so clicking inside the menu does not reset it.
            return;
        }

        //如果有按键按下就重设
        if (Input.anyKeyDown)
        {
            Reset();
            return;
        }

        //如果这次还没有物体进入
        if (currentGo == null)
        {
            //去注册的物体里检查 发现正在悬停的物体
            foreach (var go in hintsMap.Keys)
            {
                //碰撞列表包含这个物体
                if (hovers.Contains(go))
                {
                    // The search stops at the first hovered key whose condition passes, in
                    // dictionary enumeration order.
                    HintInfo info = hintsMap[go];

                    //检查显示条件 条件为null直接过 条件为true过
                    if (info.condition != null && !info.condition.Invoke())
                    {
                        continue;
                    }

                    //设置当前物体 记录进入时间
                    currentGo = go;
                    // Starts the hover timer: with time 0.75 and entry at 10.0 s, the hint appears
                    // on the first frame where Time.time >= 10.75.
                    enterTime = Time.time;
                    break; //设置完即退出
                }
            }

            return; //这次没有找到 就返回
        }

        //如果当前物体和提示物体都不在指向列表中
        if (!hovers.Contains(currentGo) && (hint == null || !hovers.Contains(hint.gameObject)))
        {
            // The pointer has left both the tracked object and the menu, so the menu closes and
            // the search restarts next frame.
            Reset(); //重设
            return;
        }

        //显示提示的过程中再次运行该方法就退出
        if (hint != null) return;

        //检查时间
        if (Time.time >= enterTime + time)
        {
            //达到悬停时间就显示
            ShowHint();
        }
    }

    private void ShowHint()
    {
        // Guards against the hint being removed while its object was tracked.
        if (currentGo == null || !hintsMap.ContainsKey(currentGo)) return;
        
        var item = hintsMap[currentGo];

        LText title = item.name;
        LText tip = item.info;
        
        ContextMenuItem cmi = new ContextMenuItem();

        // text starts null, and C# concatenation treats null as empty, so title "A" and info "B"
        // give "A\nB". Either one alone gives just its text, and both null leave text null.
        string text = null;

        if (title != null)
        {
            text += title.GetText();
        }

        if (tip != null)
        {
            if (text != null)
            {
                text += '\n';
            }

            text += tip.GetText();
        }

        cmi.text = new LText(false, text);

        // A hint with an action becomes one clickable button; otherwise the menu is read-only
        // text.
        if (item.action != null)
        {
            cmi.interactable = true;
            cmi.action = item.action;
        }
        else
        {
            cmi.interactable = false;
            cmi.action = null;
        }

        //计算位置
        RectTransform rect = currentGo.GetComponent<RectTransform>();
        if (rect != null && !item.useMousePosition)
        {
            Vector2 position = rect.position; //中心点位置
            Vector2 pivot = rect.pivot; //轴点位置
            Vector2 size = rect.rect.size; // size
            Vector2 pos = position;
            // Moves from the rect's position by its full size scaled by the pivot's distance from
            // centre. Pivot 0.5 keeps the position, pivot (1,1) adds width and height, and pivot
            // (0,0) subtracts them.
            pos.x += size.x * ((pivot.x - 0.5f) * 2);
            pos.y += size.y * ((pivot.y - 0.5f) * 2);

            hint = contextMenuFactory.CreateContextMenu(pos, cmi);
        }
        else
        {
            hint = contextMenuFactory.CreateContextMenu(cmi);
        }
    }

    /// <summary>
    /// Opens a menu from code, closing any open one. The menu's own GameObject becomes the tracked
    /// object, so the menu stays open while hovered and Update resets once the pointer leaves it.
    /// </summary>
    public ContextMenu ShowHint(params ContextMenuItem[] items)
    {
        //有菜单就先删除
        if (hint != null)
        {
            DeleteHint();
        }

        hint = contextMenuFactory.CreateContextMenu(items);
        lastGo = currentGo = hint.gameObject;
        skip = true;
        return hint;
    }

    //展开菜单 鼠标位置是左上角点
    public ContextMenu ShowHint(Vector2 position, params ContextMenuItem[] items)
    {
        //有菜单就先删除
        if (hint != null)
        {
            DeleteHint();
        }

        hint = contextMenuFactory.CreateContextMenu(position, items);
        lastGo = currentGo = hint.gameObject;
        skip = true;
        return hint;
    }

    //展开菜单 鼠标位置是左上角点
    public ContextMenu ShowHint(GameObject hoverTarget, Vector2 position, params ContextMenuItem[] items)
    {
        //有菜单就先删除
        if (hint != null)
        {
            DeleteHint();
        }

        hint = contextMenuFactory.CreateContextMenu(position, items);
        // Tracking hoverTarget keeps the menu open while the pointer is on either that object or
        // the menu itself.
        lastGo = currentGo = hoverTarget;
        skip = true;
        return hint;
    }

    //展开菜单
    public ContextMenu ShowHint(GameObject hoverTarget, params ContextMenuItem[] items)
    {
        //有菜单就先删除
        if (hint != null)
        {
            DeleteHint();
        }

        hint = contextMenuFactory.CreateContextMenu(items);
        lastGo = currentGo = hoverTarget;
        skip = true;
        return hint;
    }

    private void DeleteHint()
    {
        // Close destroys the menu's GameObject, and nulling hint lets later checks see that no
        // menu is open.
        hint.Close();
        hint = null;
    }

    /// <summary>
    /// Closes any open menu and clears tracking, so the next Update searches hintsMap from scratch.
    /// </summary>
    private void Reset()
    {
        if (hint != null)
        {
            DeleteHint();
        }

        currentGo = null;
        lastGo = null;
    }
}
