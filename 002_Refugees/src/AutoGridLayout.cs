/*
 * Makes the grid a fixed-count layout whose cells stretch to fill the RectTransform. On each
 * horizontal layout pass it sets the constraint count from the column or row setting. It then
 * works out the cell size from the rect size, padding and spacing.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Layout/Auto Grid Layout Group", 152), ExecuteInEditMode]
public class AutoGridLayout : GridLayoutGroup {

    /// <summary>
    /// 指定 子物体按列显示.
    /// 如果指定这个, 则只有指定的列数生效,  行数会自动计算
    /// </summary>
    [SerializeField]
    bool m_IsColumn = false;
    [SerializeField]
    int m_Column = 1;
    [SerializeField]
    int m_Row =1;

    public override void CalculateLayoutInputHorizontal()
    {
	    base.CalculateLayoutInputHorizontal();
        float row = -1;
        float col = -1;
        if (m_IsColumn)
        {
            this.m_ConstraintCount = m_Column;
            col = (float)m_Column;
            if (col <= 0)
                col =1;
            row = Mathf.CeilToInt(transform.childCount / col);
        }
        else
        {
            this.m_ConstraintCount = m_Row;
            row = (float)m_Row;
            if (row <= 0)
                row = 1;
            col = Mathf.CeilToInt(transform.childCount / row);
        }
        // Example in column mode: 10 children, 3 columns, width 300, spacing.x 10 and no padding
        // give rows = ceil(10/3) = 4 and a cell width of (300 - 2*10) / 3 ≈ 93.3.
        float cellHeight = rectTransform.rect.height - (row - 1) * spacing.y - (padding.top + padding.bottom);
        float ceilWidth = rectTransform.rect.width - (col - 1) * spacing.x - (padding.right + padding.left);

        Vector2 cellSize = new Vector2(ceilWidth/ col, cellHeight / row);

        this.cellSize = cellSize;
    }

}
