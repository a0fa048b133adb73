/*
 * One speech bubble with a portrait. Setup stores the sprite and the text. Print runs _print,
 * which fades the bubble in once and then types the text one character at a time. A left click
 * during printing sets skip, which removes the remaining delays. IsPrinting reports when the
 * coroutine has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Refugees.Game.UI
{
	public class UICharacterDialogue : MonoBehaviour 
	{
		public Image characterImageComponent;
		public UIText textComponent;
		public ContentSizeFitter bubleLayoutGroup;
		public CanvasGroup bubbleCanvasGroup;

		LText text;
		bool printing;
		bool skip;

		void Awake()
		{
			// The bubble stays hidden until the first print fades it in.
			bubbleCanvasGroup.alpha = 0f;
		}


		public void Setup(Sprite pawn, LText text)
		{
			characterImageComponent.sprite = pawn;
			this.text = text;
		}

		public void Print()
		{
			StartCoroutine(_print());
		}

		void Update()
		{
			if (printing && !skip)
			{
				if (Input.GetMouseButtonDown(0))
				{
					skip = true;
				}
			}
		}

		public IEnumerator _print()
		{
			printing = true;

			// Only the first print fades in; later prints find alpha at 1 and skip straight to
			// typing.
			if (bubbleCanvasGroup.alpha != 1f)
			{
				float showTime = 0.5f;
				float showTimer = 0f;
				while (showTimer < showTime)
				{
					showTimer += Time.deltaTime;

					float t = showTimer / showTime;
					// The scale starts at zero width, so the bubble grows sideways over 0.5
					// seconds while it fades in.
					bubbleCanvasGroup.transform.localScale = Vector3.Lerp(new Vector3(0f, 1f, 1f), Vector3.one, t);
					bubbleCanvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
					yield return new WaitForEndOfFrame();
				}
				bubbleCanvasGroup.alpha = 1f;
			}

			LText _text = new LText(false, string.Empty);
			string text = this.text.GetText();
			for (int i = 0; i < text.Length; i++)
			{
				_text.text += text[i];
				textComponent.localizationID = _text;

				// Once skip is set, the remaining characters are all appended within the same
				// frame.
				if (!skip)
				{
					yield return new WaitForSeconds(0.05f);
					yield return new WaitForEndOfFrame();
				}

				// Turning the ContentSizeFitter off and on again makes the bubble resize to the
				// grown text.
				bubleLayoutGroup.enabled = false;
				bubleLayoutGroup.enabled = true;
			}

			yield return new WaitForSeconds(0.25f);

			// Reset after the 0.25 second pause so the next print types normally.
			printing = false;
			skip = false;
		}

		public bool IsPrinting
		{
			get
			{
				return printing;
			}
		}

		public void Clear()
		{
			textComponent.localizationID = new LText(false, string.Empty);
		}
	}
}
