/*
 * Keeps a TextMesh showing the localized string of its LText. The text is refreshed on Start, on
 * SetText, and whenever LocalizationManager raises its change event while the component is
 * enabled.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(TextMesh))]
public class LTextMesh : MonoBehaviour {
	TextMesh m_textMesh;

	[SerializeField]
	public LText text = new LText(false, string.Empty);

	void OnEnable()
	{
		// Subscribing here and removing in OnDisable means a disabled object gets no change
		// callbacks.
		LocalizationManager.onLocalizationChangedEvent += UpdateText;
	}

	void OnDisable()
	{
		LocalizationManager.onLocalizationChangedEvent -= UpdateText;	
	}

	void Awake () {
		m_textMesh = GetComponent<TextMesh>();
	}

	// Use this for initialization
	void Start () {
		UpdateText();
	}
	
	void UpdateText () {
		m_textMesh.text = text.GetText();
	}

	public void SetText(LText text)
	{
		this.text = text;

		UpdateText();	
	}


	public LText GetText()
	{
		return text;
	}
}
