/*
 * Runs the pause menu: Awake wires the continue, settings, main menu and quit buttons, arrow-key
 * selection is bound while the object is enabled, and leaving to the main menu or quitting needs
 * two clicks. confirmStatus holds the action waiting for its second click, or -1 for none, and
 * UpdateButtons swaps that button's label to its confirm text. Show saves the game and resets this
 * state, and Hide deactivates the object and raises onHide. Opening settings hides this menu, and
 * WindowsHandler shows it again when the settings menu hides.
 */
using Refugees.Game;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIPauseMenu : MonoBehaviour, IPointerClickHandler, IWindow {
    public UIButton surveyButton, continueButton, settingsButton, mainMenuButton, quitButton;
    private UIButton[] buttons;
    public SettingsMenu settingsMenu;
    private int currentSelection = 0,
            confirmStatus = -1;
    public LText surveyText, continueText, settingsText, mainMenuText, mainMenuConfirmText,
        quitText, quitConfirmText;

    public Action onHide, onShow;

    private void Awake() {
        // count and counter keep the array size in step with the buttons wired below; the survey
        // button is hidden and left out, so the array holds continue, settings, main menu and quit
        // at indices 0 to 3.
        int count = 0;

        surveyButton.gameObject.SetActive(false);
        continueButton.onClick.AddListener(OnContinue);
        count++;
        settingsButton.onClick.AddListener(OnSettigns);
        count++;
        mainMenuButton.onClick.AddListener(OnMainMenu);
        count++;
        quitButton.onClick.AddListener(OnQuit);
        count++;

        int counter = 0;
        buttons = new UIButton[count];
        buttons[counter++] = continueButton;
        buttons[counter++] = settingsButton;
        buttons[counter++] = mainMenuButton;
        buttons[counter++] = quitButton;
    }

    private void OnEnable() {
        // Keys are bound on enable and unbound on disable with this as owner, so arrow navigation
        // works only while the menu is active.
        InputManager.BindKey(KeyCode.UpArrow, IM_PRESS_TYPE.UP, this, MoveSelectionUp);
        InputManager.BindKey(KeyCode.DownArrow, IM_PRESS_TYPE.UP, this, MoveSelectionDown);
    }

    private void OnDisable() {
        InputManager.UnbindKey(KeyCode.UpArrow, IM_PRESS_TYPE.UP, this, MoveSelectionUp);
        InputManager.UnbindKey(KeyCode.DownArrow, IM_PRESS_TYPE.UP, this, MoveSelectionDown);
    }

    /// <summary>
    /// Закрытие
    /// </summary>
    private void OnDestroy() {
        // try close itself
        if (WindowsHandler.Instance.GetCurrent() == this) {
            // Closes the handler's current window only when it is this menu, so destroying the
            // menu while another window is on top leaves that window open.
            WindowsHandler.Instance.CloseCurrent();
        }
    }

    private void OnContinue() {
        currentSelection = 1;
        RefugeesGame.SetLastGameState();
        Hide();
    }

    private void OnSettigns() {
        currentSelection = 2;
        Hide();
        // OnSettingsClose is subscribed just before the settings menu is shown and removes itself
        // when called, so each visit to settings shows this menu again once.
        settingsMenu.onHide += OnSettingsClose;
        WindowsHandler.Instance.Show(settingsMenu);
    }

    private void OnSettingsClose() {
        settingsMenu.onHide -= OnSettingsClose;
        // The settings window is removed from the handler before this menu is shown again through
        // it.
        WindowsHandler.Instance.RemoveWindow(settingsMenu);

        WindowsHandler.Instance.Show(this);
    }

    private void OnMainMenu() {
        currentSelection = 3;
        // The first click only arms the confirmation (status 3, confirm label); a second click
        // while the status is still 3 resets the game and queues loading the MainMenu level.
        if (confirmStatus == 3) {
            RefugeesGame.Reset();
            ActionsHighway.PushAction(new LoadLevel("MainMenu"));
        }
        confirmStatus = 3;
        UpdateButtons();
    }

    private void OnQuit() {
        currentSelection = 4;
        // Same two-click pattern as the main menu button, with status 4 for quit.
        if (confirmStatus == 4) {
            Application.Quit();
        }
        confirmStatus = 4;
        UpdateButtons();
    }

    private void UpdateButtons() {
        continueButton.text.localizationID = continueText;
        settingsButton.text.localizationID = settingsText;
        mainMenuButton.text.localizationID = confirmStatus == 3 ?
            mainMenuConfirmText : mainMenuText;
        quitButton.text.localizationID = confirmStatus == 4 ?
            quitConfirmText : quitText;
        // UI refresh
        continueButton.text.enabled = false;
        // Each text is disabled and re-enabled right after its localizationID changes, so the
        // component runs its enable handling again with the new ID.
        continueButton.text.enabled = true;
        settingsButton.text.enabled = false;
        settingsButton.text.enabled = true;
        mainMenuButton.text.enabled = false;
        mainMenuButton.text.enabled = true;
        quitButton.text.enabled = false;
        quitButton.text.enabled = true;
    }

    private void MoveSelectionUp() {
        // Moving the selection cancels any pending confirmation and restores the normal labels.
        confirmStatus = -1;
        UpdateButtons();
        // Wraps to the last button: after Show sets -1, --currentSelection gives -2, so Up selects
        // index 3, the quit button.
        if (--currentSelection < 0)
            currentSelection = buttons.Length - 1;
        buttons[currentSelection].Select();
    }

    private void MoveSelectionDown() {
        confirmStatus = -1;
        UpdateButtons();
        // Wraps to the first button: from -1 after Show, Down gives 0 and selects continue.
        if (++currentSelection >= buttons.Length)
            currentSelection = 0;
        buttons[currentSelection].Select();
    }

    // ==================================================================================================
    // Implementation of IWindow interface

    /// <summary>
    /// Скрыть
    /// </summary>
    public void Hide() {
        // Deactivating first triggers OnDisable, which unbinds the arrow keys before the onHide
        // listeners run.
        gameObject.SetActive(false);

        if (onHide != null) {
            onHide();
        }
    }

    /// <summary>
    /// Показать
    /// </summary>
    public void Show() {
        // Every time the menu is shown, the current game is saved before the menu appears.
        RefugeesGame.SaveCurrentGame();
        confirmStatus = -1;
        // Removes Show from the settings menu's onHide in case it was subscribed there;
        // OnSettingsClose is the handler this class itself adds.
        settingsMenu.onHide -= Show;
        UpdateButtons();
        gameObject.SetActive(true);
        currentSelection = -1;

        if (onShow != null) {
            onShow();
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        // Clicking the menu itself cancels a pending confirmation.
        confirmStatus = -1;
        UpdateButtons();
    }

    public void BindOnShow(Action action) {
        onShow += action;
    }

    public void BindOnHide(Action action) {
        onHide += action;
    }
}
