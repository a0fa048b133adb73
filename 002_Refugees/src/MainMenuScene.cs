/*
 * Drives the main menu. Awake wires the button listeners, builds the keyboard navigation order,
 * and queues the startup images and fade-in on ActionsHighway, and Start plays the menu music and
 * refreshes the buttons. Starting a game and quitting use a two-press confirmation held in
 * confirmStatus, which the arrow keys or a pointer click reset to -1. UpdateButtons redraws labels
 * and interactable state from that field, from disableAll and from whether a valid save exists.
 * Continue and start each queue a fade to black followed by loading the save, or the intro and
 * then the first world.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using Refugees.Util;
using Refugees.Game;
using Refugees.Game.Entities;
using Refugees.Common.Types;

public class MainMenuScene : MonoBehaviour, IPointerClickHandler 
{
	private const int buttonIDOffset = 1;

	public CanvasGroup group;

	public UIButton continueBtn;

	public UIButton startBtn;

	public UIButton surveyButton;

	public UIButton settingsBtn;

	public UIButton creditsBtn;

	public UIButton quitBtn;

	public SettingsMenu settingsMenu;

	/// <summary>
	/// Static, so it outlives scene reloads: the startup images play only the first time this menu
	/// wakes in a run.
	/// </summary>
	private static bool didShowLogo = false;

	public LText continueText, newGameText, newGameConfirmText, surveyText, settingsText, creditsText, quitText, quitConfirmText;

	/// <summary>
	/// Keyboard navigation order is continue, start, settings, credits and quit at indices 0 to 4;
	/// the hidden survey button is left out.
	/// </summary>
	private UIButton[] buttons;

	private int currentSelection = 0;

	private bool disableAll = false;

	/// <summary>
	/// -1 means nothing awaits confirmation; 1 means start awaits a second press, and 5 means quit
	/// does.
	/// </summary>
	private int confirmStatus = -1;

	/// <summary>
	/// The arrow keys act on key release; OnDisable unbinds the same key, press type and owner.
	/// </summary>
	private void OnEnable()
	{
		InputManager.BindKey(KeyCode.UpArrow, IM_PRESS_TYPE.UP, this, this.MoveSelectionUp);
		InputManager.BindKey(KeyCode.DownArrow, IM_PRESS_TYPE.UP, this, this.MoveSelectionDown);
	}

	private void OnDisable() 
	{
		InputManager.UnbindKey(KeyCode.UpArrow, IM_PRESS_TYPE.UP, this, this.MoveSelectionUp);
		InputManager.UnbindKey(KeyCode.DownArrow, IM_PRESS_TYPE.UP, this, this.MoveSelectionDown);
	}

	void Awake()
	{
		settingsMenu.gameObject.SetActive(false);

		RefugeesGame.SetGameState(GAME_STATE.MAIN_MENU);
		
		// count ends at 5 and sizes the buttons array; the survey button is hidden and not
		// counted.
		int count = 0;
		this.continueBtn.onClick.AddListener(this.ContinueGame);		
		++count;
		this.startBtn.onClick.AddListener(this.StartGame);
		++count;
		this.surveyButton.gameObject.SetActive(false);
		this.settingsBtn.onClick.AddListener(this.OnSettings);
		++count;
		this.creditsBtn.onClick.AddListener(this.ShowCredits);
		++count;
		this.quitBtn.onClick.AddListener(this.Quit);
		++count;

		this.buttons = new UIButton[count];
		int ci = 0;
		this.buttons[ci++] = this.continueBtn;
		this.buttons[ci++] = this.startBtn;
		this.buttons[ci++] = this.settingsBtn;
		this.buttons[ci++] = this.creditsBtn;
		this.buttons[ci++] = this.quitBtn;

		// Queues two image screens, each preceded by a short black fade, ahead of the fade-in
		// below.
		if(!didShowLogo) 
		{
			SSPrite sPrite3 = new SSPrite("Sprites/Common/dalvetra_01");
			ActionsHighway.PushAction(new UIFadeAction {
				startColor = Color.black
				, endColor = Color.black
				, duration = 0.1f
				, instantDone = true
				, dontDestory = true
			});
			ActionsHighway.PushAction(new ShowImageTimed {
				blurBackground = false
				, rect = new Rect (0f, 0f, 600f, 600f)
				, canSkip = true
				, sprite = new SSpriteProperty(sPrite3)
				, duration = 1.0f
			});
			didShowLogo = true;
			SSPrite sPrite = new SSPrite("Sprites/Common/Zalroro_logo");
			ActionsHighway.PushAction(new UIFadeAction {
				startColor = Color.black
				, endColor = Color.black
				, duration = 0.1f
				, instantDone = true
				, dontDestory = true
			});
			ActionsHighway.PushAction(new ShowImageTimed {
				blurBackground = false
				, rect = new Rect (0f, 0f, 600f, 600f)
				, canSkip = true
				, sprite = new SSpriteProperty(sPrite)
				, duration = 1.0f
			});

			didShowLogo = true;
		}
		// Fades the screen from black to transparent over one second to reveal the menu.
		ActionsHighway.PushAction(new UIFadeAction {
			startColor = Color.black
			, endColor = new Color(0f, 0f, 0f, 0f)
			, duration = 1.0f
			, dontDestory = false
			, instantDone = false
		});

		// in main menu we allow save
		RefugeesGame.SetGameState(GAME_STATE.MAIN_MENU);
	}

	void Start()
	{
		MUSIC.PlayMainMenu();
		UpdateButtons();
		// Greys the continue label when there is no save or the save is not valid.
		continueBtn.text.color = (RefugeesGame.SaveFileExist() && RefugeesGame.IsSaveFileValid()) 
			? continueBtn.colors.normalColor : continueBtn.colors.disabledColor;
	}

	private void ContinueGame()
	{
		currentSelection = 0;

		ActionsHighway.PushAction(new FadeEffectAction {
			originColor = new Color(0f, 0f, 0f, 0f)
			, targetColor = Color.black
			, time = 0.5f
			, destroy = false
		});

		ActionsHighway.PushAction(new PushVoidAction (
			delegate() {
				RefugeesGame.LoadGame();
			}));
		// Saving is enabled for the continued session, and every button is locked so no second
		// action can be queued.
		RefugeesGame.allowSave = true;

		disableAll = true;
		group.interactable = false;

		UpdateButtons();
	}

	public void StartGame()
	{
		currentSelection = 1;

		// ask for overwrite
		bool save = RefugeesGame.SaveFileExist();
		
		// Without a save there is nothing to overwrite, so the first press goes straight through.
		if(!save)
			confirmStatus = 1;

		// With a save, the first press only switches the start label to its confirm text; the
		// second press finds confirmStatus already at 1 and falls through.
		if(confirmStatus != 1) 
		{
			confirmStatus = 1;
			UpdateButtons();
			return;
		}

		// disable game save
		RefugeesGame.allowSave = false;

		disableAll = true;
		UpdateButtons();

		// Clears any session left from an earlier game before the save file is removed.
		if(RefugeesGame.currentSession != null) 
		{
			RefugeesGame.Reset();
		}

		if(save)
		{
			RefugeesGame.DeleteSave();
		}

		// Queued sequence: fade to black, load the intro scene, wait one second, set up the
		// default game, then load the first world.
		ActionsHighway.PushAction(new FadeEffectAction {
			originColor = new Color(0f, 0f, 0f, 0f)
			, targetColor = Color.black
			, time = 0.5f
			, destroy = false
		});
		ActionsHighway.PushAction(new LoadLevel("Intro"));

		ActionsHighway.PushAction(new WaitTimeAction(1.0f));
		ActionsHighway.PushAction(new PushVoidAction(RefugeesGame.SetDefaultGame));

		ActionsHighway.PushAction(new LoadLevel("World_0"));

		group.interactable = false;
	}

	private void OnSettings()
	{
		currentSelection = 3;

		settingsMenu.Show();
	}

	private void ShowCredits()
	{
		currentSelection = 4;

		UpdateButtons();

		ActionsHighway.PushAction(new ShowCredits());
	}

	private void Quit()
	{
		// Follows the same two-press rule as start: the first press sets confirmStatus to 5 and
		// shows the quit-confirm text, and the second press quits.
		int c = 5;
		currentSelection = c;

		if(confirmStatus != c) 
		{
			confirmStatus = c;
			UpdateButtons();
			return;
		}
		Application.Quit();
	}

	private void UpdateButtons()
	{
		// Once an action is under way, every button stays locked and the labels are not updated.
		if(disableAll)
		{
			this.continueBtn.interactable = false;
			this.startBtn.interactable = false;
			this.settingsBtn.interactable = false;
			this.creditsBtn.interactable = false;
			this.quitBtn.interactable = false;
			return;
		}

		// Recomputed on every refresh, so a save created or removed in the meantime is reflected.
		this.continueBtn.interactable = (RefugeesGame.SaveFileExist() && RefugeesGame.IsSaveFileValid());

		this.continueBtn.text.localizationID = this.continueText;
		// The confirm text appears only while confirmStatus is 1 and a save exists.
		this.startBtn.text.localizationID = (this.confirmStatus == 1 && RefugeesGame.SaveFileExist()) ? newGameConfirmText : newGameText;
		this.settingsBtn.text.localizationID = this.settingsText;
		this.creditsBtn.text.localizationID = this.creditsText;
		this.quitBtn.text.localizationID = (confirmStatus == 5) ? quitConfirmText : quitText;

		// monster fucks, shit bugs in Unity
		this.continueBtn.enabled = false; 
		this.continueBtn.enabled = true; 
		
		// Each false/true pair makes Unity run the component's OnDisable and then OnEnable, which
		// re-applies the state set above.
		this.startBtn.enabled = false; 
		this.startBtn.enabled = true; 
		
		this.continueBtn.text.enabled = false; 
		this.continueBtn.text.enabled = true; 

		this.startBtn.text.enabled = false; 
		this.startBtn.text.enabled = true; 

		this.settingsBtn.text.enabled = false; 
		this.settingsBtn.text.enabled = true; 

		this.creditsBtn.text.enabled = false; 
		this.creditsBtn.text.enabled = true; 

		this.quitBtn.text.enabled = false; 
		this.quitBtn.text.enabled = true;
	}

	void MoveSelectionUp() 
	{
		this.confirmStatus = -1;
		this.UpdateButtons();
		// Wraps from the first button to the last. Confirmation is cancelled first, so a pending
		// confirm text reverts.
		--this.currentSelection;
		if(this.currentSelection < 0) 
		{
			this.currentSelection = this.buttons.Length - 1;
		}
		this.buttons[this.currentSelection].Select();
	}

	void MoveSelectionDown() 
	{
		this.confirmStatus = -1;
		this.UpdateButtons();
		// Wraps from the last button to the first; after Quit sets the index to 5, the next press
		// down goes to 0 and a press up goes to 4.
		++this.currentSelection;
		if(this.currentSelection >= this.buttons.Length) 
		{
			this.currentSelection = 0;
		}
		this.buttons[this.currentSelection].Select();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// A pointer click on this object cancels any pending confirmation.
		this.confirmStatus = -1;
		this.UpdateButtons();
	}

	//----------------------------------------------
	#region ApplicationPause Handling
	void OnApplicationPause()
	{
		// update buttons, may be path changed
		this.UpdateButtons();
	}
	#endregion
	//----------------------------------------------
}
