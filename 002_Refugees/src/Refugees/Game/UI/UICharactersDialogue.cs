/*
 * Plays a chain of dialogue lines, each in the window with the same index, and hides windows that
 * have no line. Proceed prints the windows one after another, waiting for each to finish; after
 * the last one it waits for a left click and then calls onDone. The chain must not be longer than
 * dialogueWindows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Refugees.Game.UI
{
	public class UICharactersDialogue : MonoBehaviour
	{
		public UICharacterDialogue[] dialogueWindows;
		CharacterDialogue[] chain;
		public System.Action onDone;

		public void Setup(params CharacterDialogue[] chain)
		{
			this.chain = chain;

			for (int i = 0; i < dialogueWindows.Length; i++)
			{
				UICharacterDialogue dw = dialogueWindows[i];
				if (i >= chain.Length)
				{
					dw.gameObject.SetActive(false);
					continue;
				}
				dw.Setup(chain[i].sprite.Sprite, chain[i].text);
			}
		}

		public void Proceed()
		{
			StartCoroutine(_proceed());
		}

		IEnumerator _proceed()
		{
			for (int i = 0; i < chain.Length; i++)
			{
				yield return StartCoroutine(dialogueWindows[i]._print());

				if (i == chain.Length - 1)
				{
					// Yields before checking, so it waits at least one frame and then until a new
					// left click.
					do
					{
						yield return null;
					}
					while (!Input.GetMouseButtonDown(0));
				}
			}

			if (onDone != null)
				onDone();
		}
	}
}
