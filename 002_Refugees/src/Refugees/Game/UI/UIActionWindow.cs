/*
 * Presents a choice dialog: SelectOption fills a fixed set of buttons from OptionNode entries and
 * hides the rest, and clicking a button returns its array index through the IQuery<int> given to
 * SelectOption. Start builds the button-to-index map and hooks the click handlers. The window does
 * not hide itself; closing only raises onClose. PairChain is a two-way map that keeps two
 * dictionaries in step, so either side of a pair can look up the other.
 */
using UnityEngine;
using UnityEngine.UI;
using Refugees.Common.Types;
using System.Collections.Generic;
using Refugees.Common.Abstract;
using Refugees.Common;

namespace Refugees.Game.UI {
    public class UIActionWindow : MonoBehaviour {
        public Image backgroundImage;

        public UIText text;
        public UIButton[] buttons;
        /// <summary>
        /// Built in Start from the buttons array, so each button maps to its index, and that index
        /// is the value returned for a click.
        /// </summary>
        protected Dictionary<UIButton, int> actionsMap;

        public IQuery<int> selectCallback;

        public UIButton closeButton;

	    //開啟遊戲初始，註冊按鈕當代理人
	    protected virtual void Start () {
            actionsMap = new Dictionary<UIButton, int>();
            //針對每個按鈕進行初始化，註冊它成為OnButtonClick的event
            //再將按鈕推到actionsMap裡
            for(int i = 0; i < buttons.Length; i++) {
                buttons[i].onPointerClick += OnButtonClick;
                actionsMap.Add(buttons[i], i);
            }

            closeButton.onClick.AddListener(Close);
        }

        //設置好每個按鈕的回呼
        protected virtual void OnButtonClick(UIButton button) {
            int val;
            // Clicks from buttons not registered in Start are ignored.
            if(actionsMap.TryGetValue(button, out val)) {
                // Uses the callback most recently passed to SelectOption.
                selectCallback.Return(val);
            }
        }

        //用來開啟UIActionWindow的選項面板
        public virtual void SelectOption(LText message, IQuery<int> callback, Sprite background, params OptionNode[] options) {
            
            this.selectCallback = callback;
            if(message != null) {
                this.text.localizationID = message;
            }

            
            if(backgroundImage != null && background != null) {
                backgroundImage.sprite = background;
            }
            
            // Options fill buttons in order, and extra buttons are hidden and disabled. With 4
            // buttons and 2 options, buttons 2 and 3 are hidden; with null options all of them
            // are.
            for(int i = 0; i < buttons.Length; i++) {
                if(options == null || i >= options.Length) {
                    OnSetupButton(buttons[i], null);
                }
                else {
                    OnSetupButton(buttons[i], options[i]);
                }
            }

            // The close button appears only when there are no options, so otherwise the player
            // must pick one.
            closeButton.gameObject.SetActive(options == null || options.Length == 0);

        }

        //跟著SelectOption一起呼叫，設置該選項的按鈕
        protected virtual void OnSetupButton(UIButton btn, OptionNode option) {
            // Each button needs a child named "Icon" with an Image component.
            Transform icon = btn.transform.FindChild("Icon");
            Image image = icon.GetComponent<Image>();

            if(option != null) {
                image.sprite = ResourcesLibrary.LoadSprite("ResourcesLib", option.icon);
	            image.enabled = true;
                btn.interactable = true;
                if(btn.text != null) {
                   btn.text.localizationID = option.name;
                }

                ContextHintHelper.Instance.SetHint(btn.gameObject, new ContextHintHelper.HintInfo(option.name, option.info, null, null));
                btn.gameObject.SetActive(true);
            }
            else {
	            image.sprite = null;
	            image.enabled = false;
                btn.interactable = false;
                if(btn.text != null) {
                    btn.text.localizationID = new LText(string.Empty);
                }
                btn.gameObject.SetActive(false);
            }
        }

        public System.Action onClose;
        void Close() {
            if(onClose != null) {
                onClose();
            }
        }
    }
}


/// <summary>
/// One-to-one map between T1 and T2 values. When T1 and T2 are the same type, calls to these
/// overloaded indexers and methods cannot be resolved by the compiler.
/// </summary>
public class PairChain<T1, T2> {
    public class Pair {
        public T1 a;
        public T2 b;
    }

    private Dictionary<T1, T2> _1 = new Dictionary<T1, T2>();
    private Dictionary<T2, T1> _2 = new Dictionary<T2, T1>();

    public T2 this[T1 key] {
        get {
            return Get(key);
        }
        // Stale pairs on both sides are removed first so the mapping stays one-to-one. With pairs
        // (x,1) and (y,2), setting this[x] = 2 drops 1 and y, leaving only (x,2).
        set {
            if(_1.ContainsKey(key)) {
                _2.Remove(_1[key]);
            }
            if(_2.ContainsKey(value)) {
                _1.Remove(_2[value]);
            }
            _1[key] = value;
            _2[value] = key;
        }
    }

    public T1 this[T2 key] {
        get {
            return Get(key);
        }
        set {
            if(_2.ContainsKey(key)) {
                _1.Remove(_2[key]);
            }
            if(_1.ContainsKey(value)) {
                _2.Remove(_1[value]);
            }
            _2[key] = value;
            _1[value] = key;
        }
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if a or b is already present.
    /// </summary>
    public void Add(T1 a, T2 b) {
        _1.Add(a, b);
        _2.Add(b, a);
    }

    /// <summary>
    /// Throws KeyNotFoundException for a missing key; both indexer getters go through these
    /// methods.
    /// </summary>
    public T2 Get(T1 key) {
        return _1[key];
    }

    public T1 Get(T2 key) {
        return _2[key];
    }

    public bool ContainsKey(T1 key) {
        return _1.ContainsKey(key);
    }

    public bool ContainsKey(T2 key) {
        return _2.ContainsKey(key);
    }

    /// <summary>
    /// The key is read first, so removing a missing key throws.
    /// </summary>
    public void Remove(T1 key) {
        _2.Remove(_1[key]);
        _1.Remove(key);
    }

    public void Remove(T2 key) {
        _1.Remove(_2[key]);
        _2.Remove(key);
    }

    /// <summary>
    /// Returns a copy, so the caller can change the map while going through the list.
    /// </summary>
    public List<T1> Keys1() {
        return new List<T1>(_1.Keys);
    }
}
