using UnityEngine;
using UnityEngine.UI;

using Refugees.EditorAttributes;

/// <summary>
/// Like the health bar.
/// </summary>
[DisallowMultipleComponent]
[ExecuteInEditMode]
public class UIScaledBar : Refugees.UI.UIBaseBar
{
    /// <summary>
    /// The actual bars.
    /// </summary>
    public Image[] bars;

    /// <summary>
    /// How many fragments of the reference values you want.
    /// If it's less than 2, it won't update.
    /// If it's bigger than the current amount, it will add as much bars as needed
    /// If it's smaller than the current amount, it will erase bars that are currently in the bar.
    /// </summary>
    public int barsAmount
    {
        get
        {
            return bars.Length;
        }
        set
        {
            // Fewer than two bars, or no change in count, is ignored.
            if (value < 2 || value == bars.Length)
                return;

            Image[] temp = bars;

            bars = new Image[value];

            if(value < temp.Length) // Remove from the list and add what was left from the list.
            {
                // Surplus bars are destroyed from the end, so the first value bars keep their
                // order.
                for (int i = value; i < temp.Length; i++)
                    Destroy(temp[i].gameObject);

                for (int i = 0; i < bars.Length; i++)
                    bars[i] = temp[i];
            }
            else
            {
                for (int i = 0; i < temp.Length; i++)
                    bars[i] = temp[i];

                for (int i = temp.Length; i < value; i++)
                {
                    // New bars copy the first bar and join its parent so they pick up its layout
                    // and look.
                    Image go = Instantiate(bars[0]);
                    go.rectTransform.SetParent(bars[0].rectTransform.parent, false);
                    bars[i] = go;
                }
            }

            UpdateBar();
        }
    }

    public Sprite emptySprite;

    public Sprite filledSprite;

    public Color filledStartColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
    public Color filledEndColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);

    public Color emptyStartColor = new Color(0.15f, 0.0f, 0.0f, 1.0f);
    public Color emptyEndColor = new Color(0.15f, 0.0f, 0.0f, 1.0f);

    private void Awake()
    {
        // Without assigned bars, builds three images placed by a layout group once, then turns the
        // group off so later count changes do not reflow.
        if(bars == null || bars.Length == 0)
        {
            HorizontalOrVerticalLayoutGroup comp = GetComponent<HorizontalOrVerticalLayoutGroup>();

            if (comp == null)
                comp = gameObject.AddComponent<HorizontalLayoutGroup>();

            comp.padding = new RectOffset(2, 2, 2, 2);
            comp.spacing = 2;

            bars = new Image[3];

            for (int i = 0; i < bars.Length; i++)
            {
                GameObject go = new GameObject("Image");
                Image img = go.AddComponent<Image>();
                img.rectTransform.SetParent(base.transform, false);
                bars[i] = img;
            }

            comp.CalculateLayoutInputHorizontal();
            comp.SetLayoutHorizontal();
            comp.CalculateLayoutInputVertical();
            comp.SetLayoutVertical();

            comp.enabled = false;
        }
    }

    // Use this for initialization
    void Start ()
    {
        UpdateBar();
    }

    public override void UpdateBar()
    {
        // Rounds up, so any nonzero value lights at least one bar: 0.34 of 3 bars gives 1.02,
        // which fills 2.
        int filledAmount = Mathf.CeilToInt( Mathf.Lerp(0f, bars.Length, GetValue()) );

        for(int i = 0; i < bars.Length; i++)
        {
            Image img = bars[i];
            Color start = i < filledAmount ? filledStartColor : emptyStartColor;
            Color end = i < filledAmount ? filledEndColor : emptyEndColor;
            // Gradient step runs from 1/n to 1, so the first bar is never pure start color: with 3
            // bars t is 0.33, 0.67 and 1.
            Color finalColor = Color.Lerp(start, end, (float)(i + 1) / bars.Length);
            img.color = finalColor;
            img.sprite = i < filledAmount ? filledSprite : emptySprite;
        }
    }
}
