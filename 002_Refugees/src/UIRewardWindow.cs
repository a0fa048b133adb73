using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIRewardWindow - class for visual representation of rewards
/// </summary>
public class UIRewardWindow : MonoBehaviour {

    /// <summary>
    /// Used prefab
    /// </summary>
    private static GameObject Prefab {
        // Loaded from Resources on every access; nothing is cached between builds.
        get { return Resources.Load<GameObject>("Prefabs/UI/UIRewardWindow"); }
    }

    /// <summary>
    /// Cached transform
    /// </summary>
    private RectTransform rectTransform;

    /// <summary>
    /// Fetched lazily on first use and reused afterwards.
    /// </summary>
    public RectTransform RectTransform {
        get {
            if (rectTransform == null) {
                rectTransform = GetComponent<RectTransform>();
            }
            return rectTransform;
        }
    }

    /// <summary>
    /// Message text component
    /// </summary>
    public Text messageTextComponent;

    /// <summary>
    /// Avatar image
    /// </summary>
    public Image avatarImageComponent;

    /// <summary>
    /// Builds window
    /// </summary>
    /// <returns>UIRewardWindow instance</returns>
    public static UIRewardWindow BuildWindow(Canvas canvas) {
        // The canvas argument is not used; the instance is created without a parent.
        return Instantiate(Prefab).GetComponent<UIRewardWindow>();
    }

    /// <summary>
    /// Close this Window
    /// </summary>
    public void Close() {
        // Closing destroys the whole window object, so a closed window cannot be shown again.
        Destroy(gameObject);
    }
}
