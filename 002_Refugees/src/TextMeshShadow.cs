/*
 * Mirrors the text settings of this object's TextMesh onto a separate shadow TextMesh. The shadow
 * gets its own color and is placed by a fixed local offset and scale. UpdateShadow does all of
 * this in one pass and returns without change while either mesh is absent.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
[ExecuteInEditMode]
public class TextMeshShadow : MonoBehaviour
{
    TextMesh textMesh;
    public TextMesh shadowMesh;
    public Color shadowColor;
    public Vector3 offset;
    public Vector3 shadowSize = Vector3.one;

    public void UpdateShadow()
    {
        if (textMesh == null)
            textMesh = GetComponent<TextMesh>();

        if (textMesh == null || shadowMesh == null)
        {
            return;
        }
        // Copy the TextMesh's properties
        shadowMesh.text = textMesh.text;
        shadowMesh.alignment = textMesh.alignment;
        shadowMesh.anchor = textMesh.anchor;
        shadowMesh.characterSize = textMesh.characterSize;
        shadowMesh.color = shadowColor;
        shadowMesh.font = textMesh.font;
        shadowMesh.fontSize = textMesh.fontSize;
        shadowMesh.fontStyle = textMesh.fontStyle;
        shadowMesh.lineSpacing = textMesh.lineSpacing;
        shadowMesh.offsetZ = textMesh.offsetZ;
        shadowMesh.richText = textMesh.richText;
        shadowMesh.tabSize = textMesh.tabSize;

        // Apply offset
	shadowMesh.transform.localPosition = offset;
	// Like the position above, the scale is set outright in the shadow's parent space rather than
	// added to its current value.
	shadowMesh.transform.localScale = shadowSize;
    }
}
