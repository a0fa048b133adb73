/*
 * Runs the world-map HUD. It listens on the game-mode, world and UI message groups and keeps the
 * energy bars, pawn cards, money, day text, game clock and quest pointers current. Per-screen
 * behaviour lives in three nested modes (active, camp and rest). SetMode ends the current mode,
 * remembers it in m_lastMode and begins the next one, and each mode reaches back into the HUD
 * through its target field. OnNotify fills m_availableTriggers before forwarding each event to the
 * mode, which turns those triggers into entries of the shared m_actions list that ShowActions
 * draws as buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Refugees.UI;
using Refugees.Game;
using Refugees.Game.UI;
using Refugees.Game.Rendering;
using Refugees.Common.Types;
using Refugees.Common.Abstract;
using Refugees.Game.Controllers;
using Refugees.Game.Entities;
using Refugees.Common.Events;

public class PlayerHUD : MonoBehaviour, IListener  , UIScene<PlayerHUD>{

	/// <summary>
	/// Written into every action button's notificationEvent in Start, so clicks on those buttons
	/// carry this code.
	/// </summary>
	public const string ACTION_BUTTON_EVENT_CODE = "hud_action";

	/// <summary>
	/// The current mode. It receives per-frame Update calls and every event forwarded by OnNotify;
	/// null means no mode is running.
	/// </summary>
	public UIPlayerHUDMode m_mode;
	/// <summary>
	/// The mode that was running before the last SetMode. Rest mode returns to it when its
	/// time-skip coroutine finishes.
	/// </summary>
	private UIPlayerHUDMode m_lastMode;
	public PlayerHUDActiveMode activeMode;
	public PlayerHUDRestMode restMode;
	public PlayerHUDCampMode campMode;

	#region --- required components ---
	/// <summary>
	/// Not serialized; OnNotify fills this in lazily by looking up the controller whose ID matches
	/// the player group's InstanceID.
	/// </summary>
	[System.NonSerialized]
	public WPGController m_wpgController;

	public CanvasGroup group;

	public UIButton inventoryButton;
	/// <summary>
	/// Button i displays m_actions[i]. Actions beyond the number of buttons are never shown.
	/// </summary>
	public UIButton[] actionButtons;
	public UnityEngine.UI.LayoutGroup actionButtonsLE;
	public UIText dayText;
	public UIButton campButton;
	public UIButton menuButton;
	public UIButton worldButton;

	public UIButton feedButton;
	public UIButton healButton;
	public UnityEngine.UI.Text energyText;
	public UIBaseBar energyBar;
	public UIBaseBar energyPreviewBar;
	public UIText moneyText;
	public UIClock restClock;
	public UIClock gameTimeClock;
	public UIText gameTimeText;

	public OverlayWarningRenderer warningsRenderer;
    public UIGameTaskManager taskManager;
    public WorldNavigationPointers navigationPointers;
    #endregion

    #region --- interactive components ---
    public PlayerInventories inventory;
	public CookWin feedWin;
	public CampHealWin healWin;
	public UIPauseMenu pauseMenu;
	public SettingsMenu settingsMenu;
	public UIPawnCard[] pawnCards;

	public Material defaultUIMaterial;
	public Material bwMaterial;

	/// <summary>
	/// Counts game moves within the current day, from 0 up to CONSTANTS.DAY_MOVES_LENGTH inclusive.
	/// UpdateGameTimeClock turns it into an hour of the day.
	/// </summary>
	private int m_gameMovesCounter = 0;
	/// <summary>
	/// The hour the clock animation was last told to reach. If an animation is interrupted, the
	/// clock snaps to this hour.
	/// </summary>
	private int m_lastHour = 0;
	/// <summary>
	/// Collects the triggers offered by the world-point and world-group rules into a
	/// caller-supplied list, which is appended to and not cleared here.
	/// </summary>
	public class WorldEventsResolver {
		public bool
			GetWorldPointTriggers (List<Trigger> events)
		{
			// Returns false and leaves the list untouched when the rule is missing or reports no
			// triggers.
			bool result = false;
			RulesManager rulesManager = RefugeesGame.GetRules();
			WorldPointsRule rule = rulesManager.GetRule<WorldPointsRule>();
			List<Trigger> pointTriggers;
			if (rule != null && rule.GetTriggers(out pointTriggers)) {
				events.AddRange(pointTriggers);
				result = true;
			}
			return result;
		}

		public bool
			GetGroupsTriggers (List<Trigger> events)
		{
			bool result = false;
			RulesManager rulesManager = RefugeesGame.GetRules();
			WorldGroupsRule rule = rulesManager.GetRule<WorldGroupsRule>();
			List<Trigger> groupTriggers;
			if (rule != null && rule.GetTriggers(out groupTriggers)) {
				events.AddRange(groupTriggers);
				result = true;
			}
			return result;
		}

		public bool
			GetAllEvents (List<Trigger> events)
		{
			// Both lookups run every time, because each result is stored before they are combined.
			// So group triggers are added even when no point triggers were found. The return value
			// is true only if both rules supplied triggers.
			bool result1 = GetWorldPointTriggers(events);
			bool result2 = GetGroupsTriggers(events);
			return result1 && result2;
		}
	}

	/// <summary>
	/// A single shared resolver; OnNotify reuses it on every MAP_UPDATE.
	/// </summary>
	private WorldEventsResolver
		m_eventsResolver = new WorldEventsResolver();

	/// <summary>
	/// OnNotify rebuilds this list on MAP_UPDATE before forwarding the event, and
	/// PlayerHUDActiveMode reads it to build trigger action buttons. That ordering is why the HUD
	/// refills it first.
	/// </summary>
	private List<Trigger>
		m_availableTriggers = new List<Trigger>();

	#endregion

	private void
		OnEnable ()
	{
		// Re-enabling the HUD resumes the running mode, and disabling it ends that mode, so the
		// mode's Begin/End pairs match the HUD's active state.
		if (m_mode != null) {
			m_mode.Begin();
		}

		MessageSystem.RegisterListener(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, this);
		MessageSystem.RegisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
		MessageSystem.RegisterListener(EVENT_GROUPS.UI_EVENT_GROUP, this);
	}

	private void
		OnDisable ()
	{
		if (m_mode != null) {
			m_mode.End();
		}

		MessageSystem.UnregisterListener(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, this);
		MessageSystem.UnregisterListener(EVENT_GROUPS.WORLD_EVENT_GROUP, this);
		MessageSystem.UnregisterListener(EVENT_GROUPS.UI_EVENT_GROUP, this);
	}

	/// <summary>
	/// Day-half suffixes used by the clock animation: hours 12 to 23 use pmText, and 0 to 11 use
	/// amText.
	/// </summary>
	private LText
		amText = new LText(false, "A.M")
		, pmText = new LText(false, "P.M");

	#region actions
	/// <summary>
	/// Action list shared between the HUD and its modes. The modes add and remove items, and
	/// ShowActions maps them onto the buttons by index.
	/// </summary>
	public List<SelectActionItem>
		m_actions = new List<SelectActionItem>();

	public CampWarnings campWarnings = new CampWarnings();
	

	/// <summary>
	/// Maps each quest mark that has a navigation pointer to the tile transform the pointer
	/// targets. The MAP_UPDATE handler uses it to remove pointers once their mark leaves the world.
	/// </summary>
	private Dictionary<MapMark, Transform> _cachedNavPointers = new Dictionary<MapMark, Transform>();
	#endregion

	public GameObject hintBox;
	public UIText hintText;

	public static PlayerHUD instance;

	void Awake()
	{
		// Windows that are not assigned in the scene are created from Resources prefabs and
		// parented under the HUD. They start hidden.
		if (inventory == null)
		{
			inventory = (PlayerInventories)Instantiate(Resources.Load<PlayerInventories>("Prefabs/UI/PlayerInventories"));
			inventory.transform.SetParent(transform, false);
			inventory.gameObject.SetActive(false);
		}

		if (settingsMenu == null) {
			settingsMenu = (SettingsMenu)Instantiate(Resources.Load<SettingsMenu>("Prefabs/UI/UISettingsWindow"));
			settingsMenu.transform.SetParent(transform, false);
		}
		if (pauseMenu == null) {
			pauseMenu = (UIPauseMenu)Instantiate(Resources.Load<UIPauseMenu>("Prefabs/UI/UIPauseMenu"));
			pauseMenu.transform.SetParent(transform, false);
		}
		// The pause menu gets the settings window whether that window was assigned or created
		// above, so it must be set after both are resolved.
		pauseMenu.settingsMenu = settingsMenu;
		pauseMenu.gameObject.SetActive(false);
		settingsMenu.gameObject.SetActive(false);

		// The static handle is set at the end of Awake, once all windows exist.
		instance = this;
	}

	void Start()
	{
		#region init materials
		// Each material is replaced with its own copy, so later changes by the camp options touch
		// the copy rather than the shared asset.
		if (defaultUIMaterial != null) {
			defaultUIMaterial = new Material(defaultUIMaterial);
		}

		if (bwMaterial != null) {
			bwMaterial = new Material(bwMaterial);
		}
		#endregion

		#region init window binds
		// When each window hides, it is removed from WindowsHandler. Hiding the heal window also
		// refreshes the pawn cards and the warning overlay, since healing changes health.
		inventory.BindOnHide(OnHideInventory);
		feedWin.BindOnHide(OnFeedHide);
		healWin.BindOnHide(OnHealHide);
		healWin.BindOnHide(UpdatePawnCards);
		healWin.BindOnHide(UpdateWarningsRenderer);
		pauseMenu.BindOnHide(OnMenuHide);
		#endregion

		#region setup buttons
		menuButton.onClick.AddListener(ToogleMenu);
		inventoryButton.onClick.AddListener(ShowInventory);
		feedButton.onClick.AddListener(OpenFeed);
		healButton.onClick.AddListener(OpenHeal);
		campButton.onClick.AddListener(ToCamp);
		worldButton.onClick.AddListener(ToNormal);
		#endregion 

		#region init hud
		inventoryButton.gameObject.SetActive(true);
		worldButton.gameObject.SetActive(false);
		restClock.gameObject.SetActive(false);
		#endregion
		#region context hints
		ContextHintHelper.Instance.SetHint(energyBar.gameObject, new ContextHintHelper.HintInfo() {
			info = new LText(true, "hint_energybar"),
			useMousePosition = true
		});
		#endregion

		// Every action button reports clicks to OnActionButtonPressed, which finds the button's
		// index to pick the matching action.
		for (int i = 0; i < actionButtons.Length; i++) {
			actionButtons[i].onPointerClick += OnActionButtonPressed;
			actionButtons[i].notificationEvent = ACTION_BUTTON_EVENT_CODE;
		}
		// Buttons start hidden and the energy and pawn UI is drawn once before any event arrives.
		HideActionButtons();
		UpdatePawnCards();
		UpdateEnergy();

		m_lastTimeTrackSwitch = Time.time;
		Refugees.Sound.MusicController.Play(backgroundTracks.GetRandom(), true, 1f);

		// Entering active mode comes last, because its Begin reads the buttons and the controller
		// set up above.
		SetMode(activeMode);
		RefugeesGame.SetGameState(GAME_STATE.WORLD);
	}

	public void
		ToCamp()
	{
		SetMode(campMode);
	}

	public void
		ToNormal()
	{
		SetMode(activeMode);
	}

	public void
		ToRest()
	{
		SetMode(restMode);
	}

	public void
		ToogleMenu()
	{
		// The menu cannot be toggled while actions are queued on ActionsHighway.
		if (!ActionsHighway.IsEmpty()) {
			return;
		}

		// The menu opens only when no other window is current. It closes only when the pause menu
		// itself is the current window, so pressing the button with another window open does
		// nothing.
		if (!pauseMenu.isActiveAndEnabled && !WindowsHandler.Instance.HasCurrent()) {
			RefugeesGame.SetGameState(GAME_STATE.PAUSE);
			WindowsHandler.Instance.Show(pauseMenu);
		} else if (WindowsHandler.Instance.GetCurrent() == pauseMenu) {
			RefugeesGame.SetGameState(GAME_STATE.WORLD);
			WindowsHandler.Instance.Close(pauseMenu);
		}
	}

	public void
		ShowInventory()
	{
		WindowsHandler.Instance.Show(inventory);
	}

	public void
		OpenFeed()
	{
		WindowsHandler.Instance.Show(feedWin);
	}

	public void
		OpenHeal()
	{
		WindowsHandler.Instance.Show(healWin);
	}

	private void OnMenuHide ()
	{
		WindowsHandler.Instance.RemoveWindow(pauseMenu);
	}

	public void
		OnHideInventory()
	{
		WindowsHandler.Instance.RemoveWindow(inventory);
	}

	private void
		OnHealHide()
	{
		WindowsHandler.Instance.RemoveWindow(healWin);
	}

	private void
		OnFeedHide()
	{
		WindowsHandler.Instance.RemoveWindow(feedWin);
	}

	/// <summary>
	/// Action buttons are hidden first. The old mode's End then runs while its target is still set,
	/// and only after that is the target detached. A mode that is not a UIPlayerHUDMode leaves
	/// m_mode null.
	/// </summary>
	public void
		SetMode(UISceneMode<PlayerHUD> mode)
	{
		HideActionButtons();

		m_lastMode = m_mode;
		if (m_mode != null) {
			m_mode.End();
			m_mode.target = null;
		}
		m_mode = mode as UIPlayerHUDMode;
		if (m_mode != null) {
			m_mode.target = this;
			m_mode.Begin();
		}
	}

	/// <summary>
	/// Time.time of the last track change; Update compares it with m_trackSwitchTime (seconds) to
	/// decide when to switch.
	/// </summary>
	private float
		m_lastTimeTrackSwitch = 0f;
	public float
		m_trackSwitchTime = 120f;
	public string[]
		backgroundTracks = new string[] {
			"Music/ost/refugees_map_01",
			"Music/ost/refugees_map_02",
			"Music/ost/refugees_map_03",
			"Music/ost/refugees_map_04"
		};

	public void
		SwitchTrack()
	{
		Refugees.Sound.MusicController.Play(backgroundTracks.GetRandom(), true, 1f);
		m_lastTimeTrackSwitch = Time.time;
	}

	void Update()
	{
		// The HUD's Update calls the mode's Update every frame.
		if (m_mode != null)
			m_mode.Update();

		bool queueIsEmpty = ActionsHighway.IsEmpty();
		// This block reacts only when the queue's emptiness changes. Then it refreshes the UI and
		// map and redraws the actions. Because m_queueEmpty starts false, an empty queue on the
		// first frame also triggers a refresh.
		if (queueIsEmpty != m_queueEmpty) {
			OnNotify(EVENTS.UI_REFRESH);
			OnNotify(EVENTS.MAP_UPDATE);
			ShowActions();

			// The music only changes when the queue has just emptied and at least
			// m_trackSwitchTime seconds have passed since the last switch.
			if (queueIsEmpty) {
				if (Time.time > m_lastTimeTrackSwitch + m_trackSwitchTime){
					SwitchTrack();
				}
			}
		}
		m_queueEmpty = queueIsEmpty;
	}

	private bool m_queueEmpty = false;


	public void
		ShowActions()
	{
		// The layout group is turned off while buttons are toggled and turned back on after, so
		// layout is recomputed with the final set of buttons.
		actionButtonsLE.enabled = false;
		for (int scrollIndex = 0; scrollIndex < actionButtons.Length; scrollIndex++) {
			int actionIndex = scrollIndex ;
			if (actionIndex >= m_actions.Count) {
				actionButtons[scrollIndex].gameObject.SetActive(false);
				continue;
			}

			actionButtons[scrollIndex].gameObject.SetActive(true);
			actionButtons[scrollIndex].text.localizationID = m_actions[actionIndex].name;
		}
		actionButtonsLE.enabled = true;
	}

	void OnActionButtonPressed(UIButton button)
	{
		// Clicks are ignored while more than one action is queued.
		if (ActionsHighway.GetLength() > 1) {
			return;
		}
		// If the button is not found in actionButtons, the index stays 0 and the first action is
		// chosen.
		int buttonIndex = 0;
		for (int i = 0; i < actionButtons.Length; i++) {
			if (button == actionButtons[i]) {
				buttonIndex = i;
				break;
			}
		}

		SelectActionItem item = m_actions[buttonIndex];
		// The chosen action is inserted next on the highway rather than appended to the end.
		ActionsHighway.InsertNext(item.action, null);
	}

	public void
		HideActionButtons()
	{
		for (int actionIndex = 0; actionIndex < actionButtons.Length; actionIndex++) {
			actionButtons[actionIndex].gameObject.SetActive(false);
			// Clearing the text as well as hiding the button means a stale label never shows if
			// the button is reactivated before ShowActions.
			actionButtons[actionIndex].text.localizationID = new LText(false, string.Empty);
		}
	}

	public void UpdateEnergy() {
		if (energyBar == null) {
			return;
		}
		if (m_wpgController != null && m_wpgController.Target != null) {
			if (!energyBar.gameObject.activeInHierarchy) {
				energyBar.gameObject.SetActive(true);
			}
			Refugees.Common.Types.IntAttribute a = m_wpgController.Target.energy;
			// InverseLerp maps the energy into 0..1 between its min and max. For example, min 0,
			// max 100 and value 40 give 0.4.
			energyBar.SetValue(Mathf.InverseLerp(a.minValue, a.maxValue, a.value));
		} else {
			energyBar.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the energy that would remain after walking the selected path. The player behaviour
	/// calls this through onPathUpdate once OnNotify has subscribed it.
	/// </summary>
	public void UpdatePreviewEnergy() {
		if (energyPreviewBar == null) {
			return;
		}
		if (m_wpgController != null && m_wpgController.Target != null) {
			if (!energyPreviewBar.gameObject.activeInHierarchy) {
				energyPreviewBar.gameObject.SetActive(true);
			}
			RulesManager rulesManager = RefugeesGame.GetRules();
			if (rulesManager != null) {
				GroupEnergyRule energyRule =  rulesManager.GetRule<GroupEnergyRule>();
				if (energyRule != null) {
					Refugees.Common.Types.IntAttribute a = m_wpgController.Target.energy;

					WPGPlayerBehaviour component = m_wpgController.behaviourComponent as WPGPlayerBehaviour;
					Refugees.Pathfinding.Path selectedPath = component.GetSelectedPath();
					int cost = RefugeesGame.GetRules().GetRule<GroupEnergyRule>().GetWalkCost(m_wpgController.Target, ref selectedPath);
					// A cost of 0 leaves the preview bar at 0. Otherwise the bar shows the
					// remaining energy: with energy 80, max 100 and cost 30, the value is 50 and
					// the bar reads 0.5.
					cost = (cost == 0) ? 0 : (a.value - cost);
					energyPreviewBar.SetValue(Mathf.InverseLerp(0, a.maxValue, cost));
				}
			}
		} else {
			energyPreviewBar.gameObject.SetActive(false);
		}
	}

	public void UpdatePawnCards() {
		PawnsGroup group = RefugeesGame.GetPlayerGroup();
		// With no player group, every card is hidden.
		Pawn[] pawns = (group == null) ? (new Pawn[0]) : group.GetPawns();
		UIPawnCard [] cards = pawnCards;
		for (int i = 0; i < cards.Length; i++) {
			UIPawnCard card = cards[i];

			// A card is hidden when there is no pawn for its slot or the pawn's health, truncated
			// to int, is 0.
			if (i >= pawns.Length || (int)(pawns[i].health) == 0) {
				card.gameObject.SetActive(false);
				continue;
			}

			if (!card.gameObject.activeInHierarchy) {
				card.gameObject.SetActive(true);
			}

			card.associatedPawn = pawns[i];
			card.UpdateCardInfo();
		}
	}

	
	#region old_warning_code
	/// <summary>
	/// Sets one flag per danger. Energy is at its minimum; any pawn's health is below a third of
	/// its max; any pawn's hunger is at its minimum; any pawn's stress is at its max. It returns
	/// whether any flag is set, and false when there is no controller or group.
	/// </summary>
	private bool GetGroupWarning(out bool energy, out bool health, out bool hunger, out bool stress) {
		energy = false;
		health = false;
		hunger = false;
		stress = false;
		if (m_wpgController == null) {
			return false;
		}
		PawnsGroup pawnsgroup = m_wpgController.Target;
		if (pawnsgroup == null) {
			return false;
		}
		
		if ((int)pawnsgroup.energy == pawnsgroup.energy.minValue) {
			energy = true;
		}
		Pawn[] pawns  = pawnsgroup.GetPawns();
		for (int i = 0; i < pawns.Length; i++) {
			// The third uses integer division. With max health 100 the threshold is 33, so health
			// 32 warns and 33 does not.
			if ((int)pawns[i].health < pawns[i].health.maxValue / 3) {
				health = true;
			}
			if ((int)pawns[i].hunger == pawns[i].hunger.minValue) {
				hunger = true;
			}
			if ((int)pawns[i].stress == pawns[i].stress.maxValue) {
				stress = true;
			} 
		} 
		return energy | health | hunger | stress;
	}

	private void UpdateWarningsRenderer()
	{
		if (warningsRenderer == null) {
			// The overlay is fetched from the camera effects the first time it is needed.
			warningsRenderer = Refugees.Camera.CameraController.GetInstance().effects.GetEffect<OverlayWarningRenderer>("OverlayWarningRenderer");
		}
		bool energy, health, hunger, stress;
		if (GetGroupWarning(out energy, out health, out hunger, out stress)) {
			// Each active warning adds 0.5, so an enabled overlay has a power from 0.5 (one
			// warning) to 2.0 (all four).
			float power = 0;
			if (energy) {
				power += 0.5f;
			}
			if (health) {
				power += 0.5f;
			}
			if (hunger) {
				power += 0.5f;
			}
			if (stress) {
				power += 0.5f;
			}
			warningsRenderer.power = power;
			warningsRenderer.enabled = true;
		} else {
			warningsRenderer.enabled = false;
			// When there is no warning, the overlay is disabled and its timer is restarted.
			warningsRenderer.RestartTimer();
		}
	}
	#endregion

	private void
		UpdateGameTimeClock()
	{
		// The day is split into DAY_MOVES_LENGTH + 1 equal slots, matching the counter's inclusive
		// range. For example, if DAY_MOVES_LENGTH were 7, each move is 3 hours and move 5 maps to
		// hour 15.
		float daydur = (24.0f / (CONSTANTS.DAY_MOVES_LENGTH + 1));
		int hour = (int)(daydur * m_gameMovesCounter);
		if (hour >= 24) {
			hour -= 24;
		}

		// A running animation is stopped, and the clock snaps to the hour that animation was
		// heading for before the new one starts from there.
		if (m_clockAnimation != null) {
			StopCoroutine(m_clockAnimation);
			m_clockAnimation = null;
			gameTimeClock.SetTime(m_lastHour, 0);
		}
		if (m_clockAnimation == null) {
			m_clockAnimation = _clockAnimation(hour);
		}
		StartCoroutine(m_clockAnimation);
		m_lastHour = hour;
	}

	private IEnumerator
		m_clockAnimation = null;

	/// <summary>
	/// Advances the clock by 5 minutes per frame until the hour reaches targetHour, landing on
	/// targetHour:00. If the target is the starting hour, it stops after a single step. The minute
	/// rollover checks for exactly 60, so the starting minute is expected to be a multiple of 5.
	/// </summary>
	private IEnumerator
		_clockAnimation(int targetHour)
	{
		int hour = gameTimeClock.GetHour();
		int minute = gameTimeClock.GetMinute();
		while (true) {
			minute += 5;
			if (minute == 60) {
				minute = 0;
				if (++hour == 24) {
					hour = 0;
				}
			}
			gameTimeClock.SetTime(hour, minute);
			gameTimeText.localizationID = (hour > 11) ? pmText : amText;

			if (hour == targetHour) {
				break;
			}

			yield return new WaitForEndOfFrame();
		}

	}

	/// <summary>
	/// Each item is removed by reference; items not in the list are skipped.
	/// </summary>
	public void 
		RemoveActions(IEnumerable<SelectActionItem> actions)
	{
		foreach (SelectActionItem item in actions) {
			m_actions.Remove(item);
		}
	}

	public void
		OnNotify(EventID ev)
	{
		PawnsGroup playerGroup = RefugeesGame.GetPlayerGroup();
		// Without a controller, the HUD looks one up by the player group's InstanceID and
		// subscribes the energy preview to its path updates. In that call the per-event handling
		// below is skipped; only the mode forwarding and the UI_REFRESH redraw at the end run.
		if (m_wpgController == null) {
			WorldPGManager manager = WorldPGManager.instance;
			if (playerGroup == null) {
				return;
			}
			string playerGroupID = playerGroup.InstanceID;
			if (manager != null && manager.ControllerExist(playerGroupID)) {
				m_wpgController = manager.GetController(playerGroupID);

				WPGPlayerBehaviour wpgPlayerBehaviour = m_wpgController.behaviourComponent as WPGPlayerBehaviour;
				if (wpgPlayerBehaviour != null)
				{
					wpgPlayerBehaviour.onPathUpdate += UpdatePreviewEnergy;
				}
			}
		} else {
			// If the player group has changed, the HUD unsubscribes from the old controller,
			// clears it and runs again to bind the new one. That nested call handles forwarding,
			// so this call returns.
			if (m_wpgController.Target != playerGroup) {

				WPGPlayerBehaviour wpgPlayerBehaviour = m_wpgController.behaviourComponent as WPGPlayerBehaviour;
				if (wpgPlayerBehaviour != null)
				{
					wpgPlayerBehaviour.onPathUpdate -= UpdatePreviewEnergy;
				}
				m_wpgController = null;
				OnNotify(ev);
				return;
			}

			if (ev == EVENTS.UI_REFRESH) {
				dayText.localizationID = new LText("day_f", RefugeesGame.GetCurrentDay());
				moneyText.localizationID = new LText(false, "${0}", m_wpgController.Target.currency.value);	
				campWarnings.Update();
				UpdateWarningsRenderer();
				UpdatePawnCards();
				UpdateEnergy();
                taskManager.targetTasks = RefugeesGame.GetPlayer().tasks;
                taskManager.UpdateText();
            } else if (ev == EVENTS.MAP_UPDATE) {
				// Triggers are gathered here so the mode's MAP_UPDATE handling, which runs later
				// in this method, sees the fresh list.
				m_availableTriggers.Clear();
				m_eventsResolver.GetAllEvents(m_availableTriggers);

                World world = RefugeesGame.GetWorld();
                Map map = Map.GetInstance();
                if (world != null && map != null) {
                    foreach (var mark in world.marks) {
                        if (mark.tags.Contains(TAGS.QUEST)) {
                            IntVector2 location = mark.location;
                            // Marks at the zero location get no pointer.
                            if (location == IntVector2.zero) {
                                continue;
                            }
                            Tile tile = map.GetTileByLocation(location);
                            // A tile that already has a pointer is skipped, so each tile gets at
                            // most one pointer and a mark is not cached twice while its pointer
                            // exists.
                            if (tile != null && !navigationPointers.HasTarget(tile.transform)) {
                                SSPrite sprite = mark.navSprite;
                                navigationPointers.AddPointer(tile.transform, sprite, Color.white, mark.navArrow == false);
                                _cachedNavPointers.Add(mark, tile.transform);

                            }
                        }
                    }
                    // The keys are copied before any removals, because entries are removed from
                    // the dictionary inside the loop.
                    List<MapMark> marks = new List<MapMark>(_cachedNavPointers.Keys);
                    for (int i = 0; i < marks.Count; i++) {
                        if (!world.marks.Contains(marks[i])) {
                            navigationPointers.RemovePointer(_cachedNavPointers[marks[i]]);
                            _cachedNavPointers.Remove(marks[i]);
                        }
                    }
                }
			}
			#region game moves counter
			else if (ev == EVENTS.GAME_MOVE) {
				// The counter runs from 0 to DAY_MOVES_LENGTH and resets to 0 on the move after
				// that, starting a new day on the clock.
				if (++m_gameMovesCounter > CONSTANTS.DAY_MOVES_LENGTH) {
					m_gameMovesCounter = 0;
				}
				UpdateGameTimeClock();
			}
			#endregion
		}

		// The mode sees every event after the HUD's own handling, unless OnNotify returned early.
		if (m_mode != null)
			m_mode.OnEvent(ev);
        #region scene specific

        if (ev == EVENTS.UI_REFRESH)
        {
            ShowActions();
        }

        #endregion
    }

	private void
		OnApplicationPause()
	{
		// The pause menu opens automatically only when nothing is busy. That means no queued
		// actions, no dialogue window, the group not moving, and no window already showing.
		if (!ActionsHighway.IsEmpty()) {
			return;
		}
		if (FindObjectOfType<UIDiualogueWindow>() != null) {
			return;
		}
		if (m_wpgController != null && m_wpgController.groupComponent.IsMoving()) {
			return;
		}
		if (pauseMenu.isActiveAndEnabled || WindowsHandler.Instance.HasCurrent()) {
			return;
		}
		RefugeesGame.SetGameState(GAME_STATE.PAUSE);
		WindowsHandler.Instance.Show(pauseMenu);
	}

    #region UIPlayerHUDModes
    /// <summary>
    /// Adds an event hook to the scene mode; PlayerHUD.OnNotify forwards every event to the current
    /// mode through it.
    /// </summary>
    public abstract class UIPlayerHUDMode : UISceneMode<PlayerHUD> {
        public virtual void
            OnEvent (EventID ev)
        {

        }
    }

    /// <summary>
    /// One entry of the action list: the localized button label and the action queued when that
    /// button is pressed.
    /// </summary>
    public class SelectActionItem {
        public LText name;
        public HighwayAction action;
    }

    [System.Serializable]
    public class PlayerHUDActiveMode : UIPlayerHUDMode {
		#region required
		public Sprite playerSprite;
        #endregion

        public float idleCamSize = 5.0f;
        public float moveCamSize= 6.0f;

        private SelectActionItem pauseMoveAction;
        private SelectActionItem continueMoveAction;

        private bool actionsQueueBeenEmpty = false;

        private Dictionary<int, SelectActionItem> _actions = new Dictionary<int, SelectActionItem>();


        /// <summary>
        /// Pushes ENTER_WORLD onto the highway, re-enables the controller and sets the player
        /// sprite. It then builds trigger actions from the last gathered triggers and asks the
        /// world group for a MAP_UPDATE, which makes the HUD regather triggers and call OnEvent
        /// again.
        /// </summary>
        public override void
            Begin () {
			Refugees.Camera.CameraController.GetInstance().useMouse = true;

            ActionsHighway.PushAction(new MessageSystemNotification(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.ENTER_WORLD), null);
			if (target.m_wpgController != null) {
				target.m_wpgController.updateController = true;
				target.m_wpgController.behaviourComponent.enabled = true;
				target.m_wpgController.rendererComponent.SetSprite(playerSprite);
			}

			target.campButton.gameObject.SetActive(true);
			target.inventoryButton.gameObject.SetActive(true);
			target.worldButton.gameObject.SetActive(false);
			target.menuButton.gameObject.SetActive(true);


            OnEvent(EVENTS.MAP_UPDATE);
            MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.MAP_UPDATE);
        }

        /// <summary>
        /// Removes every action this mode added, so the next mode starts from the shared list
        /// without them.
        /// </summary>
        public override void
            End () {
			target.campButton.gameObject.SetActive(false);

            target.RemoveActions(_actions.Values);
            _actions.Clear();
            target.m_actions.Remove(pauseMoveAction);
            target.m_actions.Remove(continueMoveAction);
        }

        public override void
            Update ()
        {
            var camera = Refugees.Camera.CameraController.GetInstance();

            bool actionsQueueIsEmpty = ActionsHighway.IsEmpty();

            // While the group is busy, the HUD is not interactable and the camera eases toward
            // moveCamSize. Otherwise the camera eases back to idleCamSize. Lerping by deltaTime
            // each frame closes a fixed share of the remaining gap per second rather than arriving
            // at a set time.
            bool playerIsWalking = target.m_wpgController != null && target.m_wpgController.groupComponent.IsBusy();

            if (playerIsWalking) {
				target.group.interactable = false;
				camera.SetSize(Mathf.Lerp(camera.GetSize(), moveCamSize, Time.deltaTime));
            } else if (!playerIsWalking) {
				target.group.interactable = true;
				camera.SetSize(Mathf.Lerp(camera.GetSize(), idleCamSize, Time.deltaTime));
			}

            actionsQueueBeenEmpty = actionsQueueIsEmpty;
        }

        public override void
            OnEvent (EventID ev) {

            base.OnEvent (ev);

            // The stop and continue items are created once and reused. Their delegates read target
            // when invoked, not when created.
            if (pauseMoveAction == null) {
                pauseMoveAction = new SelectActionItem();
                pauseMoveAction.name = new LText("stop");
                pauseMoveAction.action = new PushVoidAction(delegate {
                    target.m_wpgController.groupComponent.Stop();
                });
            }

            if (continueMoveAction == null) {
                continueMoveAction = new SelectActionItem();
                continueMoveAction.name = new LText("continue");
                continueMoveAction.action = new PushVoidAction(delegate {
                    target.m_wpgController.groupComponent.MoveAlong((target.m_wpgController.behaviourComponent as WPGPlayerBehaviour).GetSelectedPath());
                });
            }

            if (ev == EVENTS.UI_REFRESH) {
                target.campWarnings.Update();
            } else if (ev == EVENTS.PLAYER_MOVE) {
                target.RemoveActions(_actions.Values);
                _actions.Clear();
                target.m_actions.Remove(continueMoveAction);
                target.m_actions.Add(pauseMoveAction);
                target.ShowActions();
            } else if (ev == EVENTS.MAP_UPDATE) {
                target.RemoveActions(_actions.Values);
                _actions.Clear();
				List<Trigger> triggers = target.m_availableTriggers;
				// When triggers are available, the move buttons are removed and the group is
				// stopped, so the player can choose a trigger.
				if (triggers.Count > 0) {

					target.m_actions.Remove(pauseMoveAction);
					target.m_actions.Remove(continueMoveAction);

					SelectActionItem[] items = new SelectActionItem[triggers.Count];
					for (int i = 0; i < items.Length; i++) {
						SelectActionItem item = new SelectActionItem();
						// The trigger is a local declared inside the loop, so each delegate
						// captures its own trigger rather than the last one.
						Trigger trigger = triggers[i];

						item.name = trigger.name;
						item.action = new PushVoidAction(delegate {
							trigger.Invoke();
						});
						items[i] = item;
						target.m_actions.Add(item);
						// Items are keyed by their hash code so End and later events can remove
						// exactly these items.
						_actions.Add(item.GetHashCode(), item);
					}
					
					target.m_wpgController.groupComponent.Stop();
				}

                target.ShowActions();
            } else if (ev == EVENTS.PLAYER_MOVED) {
                target.m_actions.Remove(pauseMoveAction);
                target.ShowActions();
            } else if (ev == EVENTS.PLAYER_STOPED) {
                target.m_actions.Remove(pauseMoveAction);
                target.m_actions.Add(continueMoveAction);
                target.ShowActions();
            } else if (target.m_wpgController != null && (!(target.m_wpgController.behaviourComponent as WPGPlayerBehaviour).GetSelectedPath() || (target.m_wpgController.behaviourComponent as WPGPlayerBehaviour).GetSelectedPath().GetLastPoint() == target.m_wpgController.groupComponent.currentTile)) {
                target.m_actions.Remove(continueMoveAction);
                target.ShowActions();                
            }
        }
	}

	[System.Serializable]
	public class PlayerHUDCampMode : UIPlayerHUDMode {
		#region required
		public GameObject campLayoutGO;
		public UIButton campOption1;
		public UIButton campOption2;
		public UIButton campOption3;
		public UIButton campOption4;
		#endregion

		/// <summary>
		/// Hides the inventory and menu buttons, shows the world button that returns to active
		/// mode, and shows the four camp options with their current availability.
		/// </summary>
		public override void
			Begin()
		{
			campLayoutGO.gameObject.SetActive(true);
			target.inventoryButton.gameObject.SetActive(false);
			target.menuButton.gameObject.SetActive(false);
			target.worldButton.gameObject.SetActive(true);
			ShowSelection();
		}

		private void
			ShowSelection()
		{
			campOption1.gameObject.SetActive(true);
			campOption2.gameObject.SetActive(true);
			campOption3.gameObject.SetActive(true);
			campOption4.gameObject.SetActive(true);

			// Listeners are added each time the selection is shown, and each pick removes them
			// through HideSelection. Leaving camp mode before a pick removes them in End.
			campOption1.onClick.AddListener(StartCampOption1);
			campOption2.onClick.AddListener(StartCampOption2);
			campOption3.onClick.AddListener(StartCampOption3);
			campOption4.onClick.AddListener(StartCampOption4);
			

			SetOption1();
			SetOption2();
			SetOption3();
			SetOption4();
		}

		/// <summary>
		/// The listeners are removed before the buttons are hidden. Removing a listener that was
		/// never added has no effect, so End can call this after a pick has already done so.
		/// </summary>
		private void
			HideSelection()
		{
			campOption1.onClick.RemoveListener(StartCampOption1);
			campOption2.onClick.RemoveListener(StartCampOption2);
			campOption3.onClick.RemoveListener(StartCampOption3);
			campOption4.onClick.RemoveListener(StartCampOption4);

			campOption1.gameObject.SetActive(false);
			campOption2.gameObject.SetActive(false);
			campOption3.gameObject.SetActive(false);
			campOption4.gameObject.SetActive(false);
		}

		private void
			SetOption1()
		{
			UIText text = campOption1.text;
			LText localizedText = new LText("camp_rest_text");
			object[] localizationValues = new object[2];
			bool energyCheck = false;
			bool stressCheck = false;

			PawnsGroup pawnsGroup = target.m_wpgController.Target;
			// Resting is offered when the group's energy is below its max or any pawn has stress
			// above 0. Otherwise the option is red, disabled and drawn with the black-and-white
			// material.
			energyCheck = pawnsGroup.energy == pawnsGroup.energy.maxValue;
			foreach (Pawn pawn in pawnsGroup.pawns) {
				if (pawn.stress > 0) {
					stressCheck = true;
					break;
				}
			}
		
			text.localizationID = localizedText;
			

			UIMaterialAdjuster materialAdjuster = campOption1.GetComponent<UIMaterialAdjuster>();

			if (stressCheck || !energyCheck) {
				text.color = Color.white;
				campOption1.interactable = true;
			} else {
				text.color = Color.red;
				campOption1.interactable = false;
			}

			if (materialAdjuster != null) {
				materialAdjuster.m_material = (stressCheck || !energyCheck) ? target.defaultUIMaterial : target.bwMaterial;
				materialAdjuster.UpdateGraphics();
			}
		    
		}

		private void
			SetOption2()
		{
			UIText text = campOption2.text;
			LText localizedText = new LText(false, "{0}");
			object[] localizationValues = new object[1];

			Refugees.Game.Controllers.WPGController controller = target.m_wpgController;
			if (controller == null) {
				return;
			}
			List<Item> items = new List<Item>();
			int effectiveness, ratio;
			// Camp.CanCook reports whether cooking is possible, along with the effectiveness and
			// ratio shown in either the success or the fail text.
			bool success = Camp.CanCook(controller.Target, items, out effectiveness, out ratio);

			Color textColor = (success) ? Color.white : Color.red;
			if (success) {
				text.color = textColor;
				campOption2.interactable = true;
				localizationValues[0] = new LText("camp_cook_success_text", effectiveness, ratio).GetText();
			} else {
				text.color = textColor;
				campOption2.interactable = false;
				localizationValues[0] = new LText("camp_cook_fail_text_f", effectiveness, ratio).GetText();
			}

			UIMaterialAdjuster materialAdjuster = campOption2.GetComponent<UIMaterialAdjuster>();

			if (materialAdjuster != null) {
				materialAdjuster.m_material = (success) ? target.defaultUIMaterial : target.bwMaterial;
				materialAdjuster.UpdateGraphics();
			}

			localizedText.SetValues(localizationValues);
			text.localizationID = localizedText;
		}

		private void
			SetOption3()
		{
			UIText text = campOption3.text;
			LText localizedText = new LText(false, "{0}");
			object[] localizationValues = new object[1];

			PawnsGroup group = target.m_wpgController.Target;
			// When hunting is not possible, the text shows not enough energy if energy is below
			// Camp.huntEnergyCost, and already searched otherwise.
			bool success = Camp.CanHunt(group);
			if (success) {
				localizationValues[0] = "+" + new LText("items").GetText();
			} else if (group.energy < Camp.huntEnergyCost) {
				localizationValues[0] = new LText("camp_not_enough_energy").GetText();
			} else {
				localizationValues[0] = new LText("camp_hunt_already_searched").GetText();
			}
			
			localizedText.SetValues(localizationValues);
			
			text.localizationID = localizedText;
			if (success) {
				text.color = Color.white;
				campOption3.interactable = true;
			} else {
				text.color = Color.red;
				campOption3.interactable = false;
			}
		}

		private void
			SetOption4()
		{
			UIText text = campOption4.text;
			LText localizedText = new LText(false, "{0}");
			object[] localizationValues = new object[1];

			PawnsGroup group = target.m_wpgController.Target;
			// Exploring is offered only when Camp.CanExplore allows it; otherwise the text reports
			// not enough energy.
			bool success = Camp.CanExplore(group);
			if (success) {
				localizationValues[0] = new LText("camp_explore_text").GetText();
			} else {
				localizationValues[0] = new LText("camp_not_enough_energy").GetText();
			}
			
			localizedText.SetValues(localizationValues);
			
			text.localizationID = localizedText;
			if (success) {
				text.color = Color.white;
				campOption4.interactable = true;
			} else {
				text.color = Color.red;
				campOption4.interactable = false;
			}
		}

		private void
			StartCampOption1()
		{
			campLayoutGO.gameObject.SetActive(false);
			HideSelection();
			if (target == null) {
				return;
			}

			PlayerHUD targetHUD = target;
			// Starts a normal rest: energy and stress recover, the stop button is shown, and days
			// do not force-skip past full recovery.
			targetHUD.restMode.forceSkipDays = false;
			targetHUD.restMode.showStopAction = true;
			targetHUD.restMode.dontRegainEnergy = false;
			targetHUD.ToRest();
			// ToRest set m_lastMode to camp mode. Overwriting it here makes rest return to active
			// mode when it finishes.
			targetHUD.m_lastMode = targetHUD.activeMode;
		}

		private void
			StartCampOption2()
		{
			HideSelection();
			if (target != null) {
				List<Item> items = new List<Item>();
				Camp.Cook(target.m_wpgController.Target, items);
				target.ToNormal();
			}
		}

		private void
			StartCampOption3()
		{
			HideSelection();
			if (target != null) {
				List<Item> items = new List<Item>();
				Camp.Hunt(target.m_wpgController.Target, items);
				if (items.Count > 0) {
					// Hunt results open a 10 by 3 loot grid. An empty result queues a failure
					// notification instead.
					ActionsHighway.PushAction(new OpenLoot() {
						inventory = new Refugees.Entities.GridInventory(10, 3, items.ToArray())
					}, null);
				} else {
					ActionsHighway.PushAction (
						new NotificationAction (new LText ("hunt"), new LText ("hunt_fail"), new LText ("continue")), null);
				}
				// The queued loot or notification is pushed before leaving camp, so it is on the
				// highway when active mode begins.
				target.ToNormal();
			}
		}

		private void
			StartCampOption4()
		{
			HideSelection();
			if (target != null) {
				Camp.Explore(target.m_wpgController.Target);
				// The metro has no fog, as Camp.Explore allows.
				if (FogOfWar.GetInstance() != null) FogOfWar.GetInstance().UpdateView();
				target.ToNormal();
            }
		}

		public override void
			End()
		{

				// Leaving camp refreshes the readings that camp actions may have changed, removes
				// the option listeners and announces EXIT_CAMP to the world group.
				target.UpdateEnergy();
				target.UpdatePreviewEnergy();
				target.UpdatePawnCards();
				target.UpdateWarningsRenderer();
				HideSelection();
				campLayoutGO.gameObject.SetActive(false);
				MessageSystem.Notify (EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.EXIT_CAMP);
		}

		public override void
			Update()
		{
			
		}
	}

    /// <summary>
    /// Skips time while the group rests. A coroutine advances one day per dayDuration, and OnNotify
    /// ends the rest once a day brings no recovery, unless forceSkipDays is set.
    /// </summary>
    [System.Serializable]
    public class PlayerHUDRestMode : UIPlayerHUDMode, IListener {
		#region required
		/// <summary>
		/// True while resting; the coroutine and Update stop acting once it is false.
		/// </summary>
		[System.NonSerialized]
		public bool pastTime = false;
		#endregion
		private int
			_clockHour = 0,
			_clockMinute = 0;

		/// <summary>
		/// Keeps days passing even when a day brings no energy or stress change.
		/// </summary>
		public bool
			forceSkipDays = false;

		/// <summary>
		/// When true, days pass without restoring energy or stress. Unless forceSkipDays is also
		/// set, resting then stops after the first day.
		/// </summary>
		[System.NonSerialized]
		public bool
			dontRegainEnergy = false;

		private bool
			stopActionShown = false;

		private float dayDuration = 1f;
		private SelectActionItem pastTimeAction = null;


		public bool
			showStopAction = true;


        public override void
            Begin () {
			// Hunger is paused for the whole rest, and End turns it back on.
			Rule hungerRule = RefugeesGame.GetRules().GetRule<HungerRule>();
			if (hungerRule != null) {
				hungerRule.Deactivate();
			}

			if (pastTimeAction == null)
			{
				this.pastTimeAction = new SelectActionItem();
				this.pastTimeAction.name = new LText("stop");
				// The stop entry is created once, and pressing it runs this mode's End.
				this.pastTimeAction.action = new PushVoidAction(End);

			}
			target.m_wpgController.behaviourComponent.enabled = false;
			target.group.interactable = true;
            MessageSystem.RegisterListener (EVENT_GROUPS.WORLD_EVENT_GROUP, this);

			Refugees.Camera.CameraController.GetInstance().useMouse = false;

            pastTime = true;

            // The loop runs on CoroutinesInvoker rather than on the HUD component.
            CoroutinesInvoker.InvokeCoroutine(_pastTime());
        }

		private IEnumerator
			_pastTime()
		{
			target.restClock.gameObject.SetActive(true);
			// Game time runs twice as fast while resting. Because WaitForSeconds uses scaled time,
			// each day takes about half of dayDuration in real seconds.
			Time.timeScale = 2f;
			while (pastTime) {

				yield return new WaitForSeconds(dayDuration);

				// Each cycle advances the session by a day, then announces a game move (advancing
				// the HUD clock) and a UI refresh.
				Refugees.Game.RefugeesGame.GetCurrentSession().NewDay();

				MessageSystem.Notify(EVENT_GROUPS.WORLD_EVENT_GROUP, EVENTS.GAME_MOVE);
				MessageSystem.Notify(EVENT_GROUPS.UI_EVENT_GROUP, EVENTS.UI_REFRESH);

			}
			Time.timeScale = 1f;
			if (target != null) {
				if (target.restClock != null) {
					target.restClock.gameObject.SetActive(false);
				}
				// After the loop ends, time scale is restored and the HUD returns to the mode
				// recorded before rest began.
				target.SetMode(target.m_lastMode);
			}
        }


        public override void
            Update () {
			if (pastTime) {
				// The stop entry is added once per rest, and only when showStopAction is true.
				if (showStopAction && !stopActionShown) {
					target.m_actions.Add(pastTimeAction);
					target.ShowActions();
					stopActionShown = true;
				}
				// The rest clock advances one minute per frame; hours wrap at the clock's max
				// hour.
				target.restClock.SetTime(_clockHour, _clockMinute++);
				if (_clockMinute == 60) {
					_clockMinute = 0;
					if (++_clockHour == target.restClock.GetMaxHour()) {
						_clockHour = 0;
					}
				}
			}
        }

        public override void
            End () {
			// End turns hunger back on, removes the stop entry, re-enables the player behaviour
			// and resets the flags. Clearing pastTime ends the coroutine after its current wait,
			// and the coroutine then restores the previous mode.
			Rule hungerRule = RefugeesGame.GetRules().GetRule<HungerRule>();
			if (hungerRule != null) {
				hungerRule.Activate();
			}
			if (target != null) {
				target.m_actions.Remove(pastTimeAction);
				if (target.m_wpgController != null)
					target.m_wpgController.behaviourComponent.enabled = true;
				target.HideActionButtons ();
			}
			stopActionShown = false;
			// showStopAction is reset to true, so a later rest shows the stop entry unless its
			// caller sets the flag again.
			showStopAction = true;
            MessageSystem.UnregisterListener (EVENT_GROUPS.WORLD_EVENT_GROUP, this);
			pastTime = false;
		}


        public void
            OnNotify (EventID ev)
        {
            if (ev == EVENTS.NEW_DAY) {
				PawnsGroup group = target.m_wpgController.Target;
				Pawn[] pawns  = group.GetPawns();
				int energyMove = 25;
				int stressMove = 5;
				int energyChange = 0;
				int stressChange = 0;

				// Each new day adds 25 energy if the group is below max, and applies a stress
				// change of 5 to every pawn with stress above 0.
				if (!dontRegainEnergy) {
					if (group.energy < group.energy.maxValue) {
						group.energy += energyMove;
						energyChange += energyMove;
					}

					foreach (Pawn pawn in pawns)
					{
						if (pawn.stress > 0)
						{
							pawn.TakeStress(new StressChangeInfo(stressMove));
							stressChange += stressMove;
						}
					}
				}
				// A day with no change ends the rest. For example, with energy already at max and
				// no stressed pawn, both changes stay 0 and pastTime becomes false.
				if (energyChange == 0 && stressChange == 0 && !forceSkipDays) {
					pastTime = false;
				}
            }
        }

    }
	#endregion
}
