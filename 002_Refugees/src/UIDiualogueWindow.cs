/*
 * Builds a dialogue window from a prefab and prints the text and answers of a DialogueGraph node
 * one character at a time, with a typing sound. UpdateFromDialogueNode starts two coroutines. One
 * prints, and the other waits for any key, which sets skipCurrent so that WaitTime returns at
 * once. addLine creates a UIDialogueLine for each text, expands bracket codes and records answer
 * lines in lastAnswersLines. The answer lines become clickable only after all of them are printed.
 * OnLineClick passes the choice to the graph and removes the other answers. The static instance
 * refers to the window built last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Refugees.Dialogue;
using Refugees.Game.Entities;
using Refugees.Data;
using Refugees.Sound;
using Refugees.UI;

public class UIDiualogueWindow : MonoBehaviour
{
    public const string FAST_DIALOGUES = "fast_dialogue";

	private RectTransform rectTransform;
	public  LayoutGroup   windowLayout;
	public  LayoutGroup   scrollLayout;
	public  UIScrollView  scrollView;

	[NonSerialized]
	[HideInInspector]
	public DialogueGraph  dialogue;

	public  Image         background;


	public  Image         leftPawn;
	public  Image         rightPawn;
    public  Image         img;

    public  RectTransform imagesRT;
	public  RectTransform windowRT;

	public  Transform     content;

	public  Font          font;
	public  int           fontSize;
	public  TextAnchor    textAnchor;

	public  Color         defaultColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public  Color         answerColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
	public  Color         answeredColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

	/// <summary>
	/// Every BuildWindow overwrites this, and Close clears it only when it still points at the
	/// window being closed.
	/// </summary>
	public static UIDiualogueWindow instance { get; private set; }

    List<UIDialogueLine>  dialogueLines = new List<UIDialogueLine>();
    List<UIDialogueLine>  lastAnswersLines = new List<UIDialogueLine>();

	private Vector2 windowCurrentMaxSize;
	public  Vector2 windowWithTextSize = new Vector2(600, 470);
	public  Vector2 windowWithImageSize = new Vector2(600, 800);

	public float     scrollViewFollowSpeed = 35;
	public float     windowHeightMin = 470;
	public float     windowHeightMax = 800;

	private float   totalHeight = 200;
    private Vector2 startSize = new Vector2(733, 200);

    public Action onEndPrinting;

	static GameObject Prefab
	{
		get
		{
			// The prefab is loaded from Resources on every access.
			return Resources.Load<GameObject>("Prefabs/UI/UIDialogueWindow");
		}
	}

	/// <summary>
	/// Hides the inherited transform so callers get a RectTransform; the cast is done once and
	/// cached in rectTransform.
	/// </summary>
	public RectTransform transform
    {
        get
        {
            if (rectTransform == null)
                rectTransform = (RectTransform)base.transform;

            return rectTransform;
        }
    }

	public static UIDiualogueWindow BuildWindow(Canvas canvas, DialogueGraph dialogueNode)
    {
        var obj = Instantiate(Prefab).GetComponent<UIDiualogueWindow>();
        // Passing false keeps the local values from the prefab instead of preserving its world
        // position under the canvas.
        obj.transform.SetParent(canvas.transform, false);
        obj.dialogue = dialogueNode;

		instance = obj;

		return obj;
	}

	public static UIDiualogueWindow BuildWindow(Canvas canvas, DialogueGraph dialogueNode, Sprite pawn1, Sprite pawn2, Sprite img, Color backgroundColor)
    {
        var obj = BuildWindow(canvas, dialogueNode);

        // Unlike SetLeftPawn and the other setters, this assigns the sprites without changing the
        // Images' enabled flags.
        obj.leftPawn.sprite = pawn1;
        obj.rightPawn.sprite = pawn2;
        obj.img.sprite = img;
        obj.background.color = backgroundColor;
        
        return obj;
    }

	public void SetLeftPawn(Sprite sprite)
    {
        if (leftPawn != null)
        {
            leftPawn.sprite = sprite;
            // Tying enabled to the sprite hides the Image for null instead of drawing an empty
            // one.
            leftPawn.enabled = sprite != null;
        }
    }

    public void SetRightPawn(Sprite sprite)
    {
        if (rightPawn != null)
        {
            rightPawn.sprite = sprite;
            rightPawn.enabled = sprite != null;
        }
    }

    public void SetBackground(Sprite sprite)
    {
        if (img != null)
        {
            img.sprite = sprite;
            img.enabled = sprite != null;
        }
    }

    /// <summary>
    /// addLine calls this to choose between the window size with an image and the size without one.
    /// </summary>
    private bool ShowImage()
    {
        if (img.sprite != null)
        {
			imagesRT.gameObject.SetActive(true);
			return true;
        }
        else
        {
			imagesRT.gameObject.SetActive(false);
			return false;
		}
    }

    public bool IsPrinting
    {
        get
        {
            return updatingDialogue;
        }
    }

    IEnumerator addLine(string line, bool interactable, Color color, int answerID = -1)
    {
        // An empty text creates no line object and plays no sound.
        if (string.IsNullOrEmpty(line))
            yield break;

        // The id of the sound source is kept so the sound can be stopped once the line is printed.
        int sound_source_id = SoundController.PlaySound(Refugees.Common.Random.RandomChance(50, 100) ? ("Sound/Text3") : ("Sound/Text4"), 0.25f, true);

        var viewRT = scrollView.transform as RectTransform;

        var dLine = new GameObject("line_" + (dialogueLines.Count + 1)).AddComponent<UIDialogueLine>();
		var fitter = dLine.gameObject.AddComponent<ContentSizeFitter>();
		fitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
		fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        dLine.normalColor = color;

        if (interactable)
            dLine.highlightedColor = color * 0.8f;
        else
            dLine.highlightedColor = color;

        dLine.disabledColor = color;

        dLine.font = font;
        dLine.fontSize = fontSize;
        dLine.alignment = textAnchor;

        dLine.transform.SetParent(content, false);
        dLine.answerID = answerID;

        dialogueLines.Add(dLine);

		bool showImage = ShowImage();
		windowCurrentMaxSize = showImage ? windowWithImageSize : windowWithTextSize;

		// Estimated as 30 per started row of 51 characters: 120 characters gives ceil(2.35) = 3
		// rows, so 90.
		float lineHeight = 30 * Mathf.Ceil(line.Length / 51.0f);

		totalHeight += lineHeight;

		if (showImage)
		{
			windowRT.sizeDelta = windowWithImageSize;
		}
		else
		{
			windowRT.sizeDelta = windowWithTextSize;
		}

        int ident_mode = ValuesStorage.Main.GetInt("dialogue_ident_mode");
        string ident_string = ValuesStorage.Main.GetString("dialogue_ident");

        if(ident_mode != 0 && !string.IsNullOrEmpty(ident_string))
        {
            // Mode 1 prefixes only interactive lines, mode 2 only non-interactive ones and mode 3
            // every line; mode 0 or an empty prefix disables it. The prefix is added before the
            // loop, so it is typed out too.
            if (ident_mode == 1 && interactable || ident_mode == 2 && !interactable || ident_mode == 3)
            {
                line = line.Insert(0, ident_string);
            }
        }

        for (int i = 0; line != null && i < line.Length; i++)
        {
            // A code runs from '[' to the first ']', both included; without a closing bracket, the
            // '[' is printed as ordinary text.
            if (line[i] == '[')
            {
                string code = string.Empty;
                int k = i;
                bool hasCode = false;

                while (k < line.Length)
                {
                    code += line[k];

                    if (line[k] == ']')
                    {
                        hasCode = true;
                        break;
                    }

                    k++;
                }

                if (hasCode)
                {
                    // Example: "[delay=1.5]" pauses for 1.5 s and is then removed, so i points at
                    // the character after it. A value that does not parse stays 0 and causes no
                    // pause.
                    if (code.Contains("delay="))
                    {
                        string sVal = code.Replace("delay=", string.Empty);
                    	sVal = sVal.Trim('[', ']');
						float delay = 0;
						float.TryParse(sVal, out delay);
                        if (delay > 0)
                        {
                            yield return StartCoroutine(WaitTime(delay));
                        }

                        line = line.Remove(i, code.Length);
                    }
                    else if (code.Contains("stored_string_arr="))
                    {
                        string sVal = code.Replace("stored_string_arr=", string.Empty);
                        sVal = sVal.Trim('[', ']');

                        // string.Replace replaces every occurrence of this code in the line, and
                        // the inserted text is then printed from index i.
                        line = line.Replace(code, string.Join(", ", ValuesStorage.Main.GetStringArray(sVal)));
                    }
                    else if(code.Contains("items="))
                    {
						string val = code.Replace("items=", string.Empty);
						val = val.Trim('[', ']');

                        var ids = ValuesStorage.Main.GetStringArray(val);
                        var names = new string[ids.Length];

                        for(int itemID = 0; itemID < ids.Length; ++itemID)
                        {
                            // The stored ids are resolved to items, and their display names are
                            // joined into the text.
                            var item = EntityManager.GetOrInstantiate<Item>(ids[itemID], ids[itemID]);
                            names[itemID] = item.name.GetText();
						}

                        line = line.Replace(code, string.Join(", ", names));
                    }

					// After a code at the end of the line is removed, i can equal the length, and
					// reading line[i] would throw.
					if (i >= line.Length)
						break;
				}
            }

            dLine.text += line[i];

            if (scrollView != null)
            {
                // Called after each character so the view stays at normalized position zero while
                // the text grows.
                scrollView.SetNormalizedPosition(Vector2.zero);
            }

            if (line[i] == ',' || line[i] == '.')
            {
                // Punctuation adds 0.1 s to the 0.01 s per character: "Hi, there." takes about 0.1
                // + 10 × 0.01 = 0.2 s, rounded up to whole frames.
                if (!DEBUG_KEYS.GET_KEY(FAST_DIALOGUES) && !skipCurrent)
                {
                    yield return StartCoroutine(WaitTime(0.1f));
                }
            }

            if (!DEBUG_KEYS.GET_KEY(FAST_DIALOGUES) && !skipCurrent)
            {
				yield return StartCoroutine(WaitTime(0.01f));
            }
        }

        if (scrollView != null)
        {
            scrollView.SetNormalizedPosition(Vector2.zero);
        }

        SoundController.StopSound(sound_source_id);

        if (line != null && line.Length > 0)
        {
            // A line ending in '.', '!' or '?' gets a further 0.5 s pause; it is skipped when
            // skipping or fast mode is on.
            if (line[line.Length - 1] == '.' || line[line.Length - 1] == '!' || line[line.Length - 1] == '?')
            {
                yield return StartCoroutine(WaitTime(0.5f));
            }
        }

        // Only answer lines are recorded, in print order, for the wiring in
        // updateFromDialogueNode.
        if (answerID >= 0)
        {
            lastAnswersLines.Add(dLine);
        }
    }

	public void UpdateFromDialogueNode()
    {
        // The order matters: updateFromDialogueNode sets updatingDialogue before its first yield,
        // so IsPrinting is already true when awaitPrinting starts. Started the other way round,
        // awaitPrinting would end at once.
        StartCoroutine(updateFromDialogueNode());
        StartCoroutine(awaitPrinting());
    }

    IEnumerator awaitPrinting()
    {
        // This checks input once per frame. The first key press sets skipCurrent, which stays on
        // until the node finishes printing.
        while (IsPrinting)
        {
            if(Input.anyKeyDown)
            {
                skipCurrent = true;
                yield break;
            }

            yield return null;
        }
    }

    bool skipCurrent = false;
    bool updatingDialogue = false;

    IEnumerator updateFromDialogueNode()
    {
        updatingDialogue = true;

        // The layouts are on while lines are added, so each new line is placed. They are turned
        // off again only in the branch with answers.
        windowLayout.enabled = true;
        scrollLayout.enabled = true;

        yield return StartCoroutine(addLine(dialogue.Text.GetText(), false, defaultColor));
        yield return StartCoroutine(WaitTime(0.25f));

        if (dialogue.answers != null && dialogue.answers.Length > 0)
        {
            for (int i = 0; i < dialogue.answers.Length; ++i)
            {
                // An answer whose condition exists and is false is printed grey and
                // non-interactive. Its number key is still bound, but clicks are ignored.
                if(dialogue.conditions != null && i < dialogue.conditions.Length && dialogue.conditions[i] != null 
                    && !dialogue.conditions[i].IsTrue())
                {
                    yield return StartCoroutine(addLine(dialogue.answers[i].GetText(), false, Color.grey, i));
                }
                else
                {
                    yield return StartCoroutine(addLine(dialogue.answers[i].GetText(), true, answerColor, i));
                }
            }

            // Answers are wired only after all of them are printed. New lines start with
            // interectable false, so nothing can be clicked while printing.
            for (int i = 0; i < lastAnswersLines.Count; ++i)
            {
                if (dialogue.conditions != null && i < dialogue.conditions.Length && dialogue.conditions[i] != null 
                    && !dialogue.conditions[i].IsTrue())
                {
                    lastAnswersLines[i].interectable = false;
                }
                else
                {
                    lastAnswersLines[i].onClick += OnLineClick;
                    lastAnswersLines[i].interectable = true;
                }
            }

            windowLayout.enabled = false;
            scrollLayout.enabled = false;
        }
        else
        {
            // A node without answers calls Answer right away, without waiting for a choice.
            dialogue.Answer();
        }

        // Resetting skipCurrent makes the next node print at normal speed.
        skipCurrent = false;
        updatingDialogue = false;

        if(onEndPrinting != null)
        {
            onEndPrinting();
        }
	}

	private void OnLineClick(UIDialogueLine dLine)
    {
		dialogue.SelectAnswer(dLine.answerID);

		// The chosen line stays in dialogueLines as history, greyed with answeredColor, while the
		// other answers are destroyed.
		dLine.interectable = false;
		dLine.disabledColor = answeredColor;

		for (int i = 0; i < lastAnswersLines.Count; ++i)
		{
			if (lastAnswersLines[i] == dLine)
				continue;

			dialogueLines.Remove(lastAnswersLines[i]);
			Destroy(lastAnswersLines[i].gameObject);
		}

        updatingDialogue = false;
        skipCurrent = false;

		// The list is cleared before Answer, so the next node starts with no answer lines.
		lastAnswersLines.Clear();

		dialogue.Answer();
	}

	/// <summary>
	/// Destroys every line, including earlier history, and empties both lists; the window itself
	/// stays open.
	/// </summary>
	public void Clear()
    {
		foreach (var line in dialogueLines)
        {
			Destroy(line.gameObject);
		}

		dialogueLines.Clear();
		lastAnswersLines.Clear();
	}

	public void Close()
    {
		if (instance == this)
            instance = null;

        Destroy(gameObject);
    }

	private IEnumerator WaitTime(float time)
    {
		// skipCurrent is checked only on entry, so a skip that starts during a wait does not
		// shorten that wait.
		if(DEBUG_KEYS.GET_KEY(FAST_DIALOGUES) || skipCurrent)
        {
			yield break;
        }

		float timer = 0.0f;
		// This accumulates frame time, so it waits at least time seconds and ends on the first
		// frame that reaches it.
		while (timer < time)
		{
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
	}
}
