/*
 * Runs the pre-battle placement screen and the animated replay of a scripted battle. Setup builds
 * a clickable spot for each available battle spot in the scenario and scatters the spots at
 * random, non-overlapping positions on the map. It then puts each side-A pawn in its starting slot
 * and fills the side A and B cards from the runner's controllers. Each pawn drag ends in
 * AttachToSlot, Swap or ResetItem, which keep itemsMap and the spot views in step and animate the
 * move through one shared coroutine. The battle button first checks that every valid side-A
 * controller has a spot; _visualize then steps the runner round by round and plays each attack or
 * hide event, and OnEnd closes the runner and calls the callback given to Setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Refugees.Common;
using Refugees.Game.Entities;
using Refugees.Game.TextBattle;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using Refugees.Sound;
using Refugees.Util;

namespace Refugees.Game.UI
{
    public class UIBattleMap : MonoBehaviour
    {
        public CanvasGroup canvasGroup;
        public ScenarioRunner runner;
        public Image mapImage;
        public UIBattleSpot spotTemplate;
        public List<UITrigger> slots;
        public UIDraggableItem[] pawns;
        public UIBattlePawncard[] cardsA;
        public UIBattlePawncard[] cardsB;
        /// <summary>
        /// Slot under the pointer right now, set by OnSlotPointerEnter and cleared by
        /// OnSlotPointerExit; OnItemEndDrag reads it to choose the drop target.
        /// </summary>
        private UITrigger currentSlot;
        public UIButton battleButton;
        public UIText helpTextComponent;
        private Action          onDone;
        public RectTransform mapTransform;
        private bool            isBattleRunning;
        public UIButton         leaveButton;
        public UIButton         skipBattleButton;
        private bool            leaveBattle;
        private bool            skipBattle;

        /// <summary>
        /// Used as a two-way lookup: indexing by an item gives its current slot, indexing by a slot
        /// gives the item in it. Entries are added and removed as pawns move.
        /// </summary>
        public PairChain<UIDraggableItem, UITrigger> itemsMap;
        /// <summary>
        /// Home slot of each pawn, fixed in Setup. A pawn is sent back here when it has no current
        /// slot, and no other pawn may attach to it.
        /// </summary>
        public PairChain<UIDraggableItem, UITrigger> itemsDefaultMap;
        public Dictionary<UITrigger, UIBattleSpot> spotsMap;
        public Dictionary<UIDraggableItem, BattlepawnController> controllersMap;
        /// <summary>
        /// Indexed both by card and by controller; _visualize uses the controller side to find the
        /// card to highlight for a battle event.
        /// </summary>
        public PairChain<UIBattlePawncard, BattlepawnController> cardsMap;

        [NonSerialized]
        public  UIBattleSpot[]          battleSpots;
        public Animator                battleAnimator;
        public UnityAnimationEventsManager animationEventsDispathcer;
        public PawnAvatar               battlePawn1;
        public PawnAvatar               battlePawn2;
        public UIText                        battleTex;
        public Outline                        battleTextOutline;
        public Sprite battlePawnHightlightSprite;

        public Color damageTextColor;
        public Color damageTextOutlineColor;
        public Color hideTextColor;
        public Color hideTextOutlineColor;

        public UIButton inventoryButton;
        public PlayerInventories        playerInventory;
        [NonSerialized]
        public bool                     skipCurrentAnimation;

        public GameObject       hintBox;
        public UIText           hintText;

        /// <summary>
        /// Makes sure WIN_BATTLE is sent at most once for this instance.
        /// </summary>
        private bool did_win = false;

        public static UIBattleMap    Instance;
        
        public float moveSpeed = 1f;
        public float snapOffset = 50f;
        /// <summary>
        /// True while _updateItemPosition is moving a pawn; any other move coroutine waits until it
        /// clears, so only one pawn moves at a time.
        /// </summary>
        private bool updating = false;


        void Awake()
        {
            // The template stays hidden; only the clones made by MakeSpot are shown.
            spotTemplate.gameObject.SetActive(false);

            // Falls back to loading the inventory prefab when none was assigned. The instance is
            // parented to this map and starts hidden.
            if(playerInventory == null)
            {
                playerInventory = GameObject.Instantiate(Resources.Load<PlayerInventories>("Prefabs/UI/PlayerInventories"));
                playerInventory.transform.SetParent(transform, false);
                playerInventory.gameObject.SetActive(false);
            }

            playerInventory.BindOnHide(OnInventoryHide);
            playerInventory.BindOnShow(OnInventoryShow);
            inventoryButton.onClick.AddListener(playerInventory.Show);

            if(leaveButton != null)
            {
                leaveButton.gameObject.SetActive(false);
            }

            if(skipBattleButton != null)
            {
                skipBattleButton.gameObject.SetActive(false);
            }

            // Static access point to the live map; OnDestroy clears it.
            Instance = this;
        }

        private void OnInventoryShow()
        {
            playerInventory.gameObject.SetActive(true);
        }

        private void OnInventoryHide()
        {
            // Redraws the spot, card and pawn views once the inventory panel closes.
            playerInventory.gameObject.SetActive(false);
            UpdateSpots();
            UpdateCards();
            UpdatePawns();
        }

        UIBattleSpot MakeSpot(BattleSpot _spot)
        {
            // Clones the hidden template, so the clone is activated explicitly after it is
            // parented under the map.
            UIBattleSpot _new = MonoBehaviour.Instantiate(spotTemplate.gameObject).GetComponent<UIBattleSpot>();
            _new.transform.SetParent(mapTransform, false);
            _new.gameObject.SetActive(true);
            _new.spot = _spot;
            _new.name = _spot.name;
            _new.UpdateSpot();
            return _new;
        }


        public void Setup(ScenarioRunner _runner, Action _onDone)
        {
            this.runner = _runner;
            BattleScenario scenario = _runner.scenario;

            // Prepare runs before the controller arrays are read below, since the pawns and cards
            // are bound to runner.controllers_a and controllers_b.
            _runner.Prepare();

            spotsMap = new Dictionary<UITrigger, UIBattleSpot>();
            // Only available spots get a UI element, so battleSpots is indexed by position among
            // the available spots, not in the scenario's spot list.
            BattleSpot[] _spots = scenario.enviorment.spots.Where(s => s.available).ToArray();
            battleSpots = new UIBattleSpot[_spots.Length];
            for(int i = 0; i < _spots.Length; i++)
            {
                UIBattleSpot _new = MakeSpot(_spots[i]);
                // Spot triggers are appended after any slots already in the list, so the pawns'
                // home slots below, slots[i], come from the front of the list.
                slots.Add(_new.trigger);
                spotsMap.Add(_new.trigger, _new);

                // Choosing a tactic on a spot sets the attached controller's tactic and redraws
                // every spot.
                _new.callback += SelectTactic;

                battleSpots[i] = _new;
            }

            //Spot position generation
            for (int i = 0; i < battleSpots.Length; ++i)
            {
                var element = battleSpots[i];
                // Every spot is parked far outside the map first, because the overlap test below
                // checks against all spots, including those not yet placed; their old positions
                // must not block a candidate.
                element.transform.anchoredPosition = new Vector2(9999.0f, 9999.0f);
            }
            // The container rect is centred on the map's anchored position; the random ranges
            // below take half its size on each side of that centre.
            Rect _containerArea = new Rect(mapTransform.anchoredPosition, mapTransform.rect.size);

			float offsetX = 0.0f;
			float offsetY = 0.0f;

			// Shared by all spots, so it counts attempts for the whole layout rather than for one
			// spot.
			int infinity_loop_prevent = 0;
			for (int i = 0; i < battleSpots.Length; ++i)
			{
				UIBattleSpot  _e = battleSpots[i];
				RectTransform _t = _e.transform;

				bool _placed = false;
				Rect _r = new Rect();

				// Draw random positions until this spot's four corners fall outside every other
				// spot's rect; _placed being true here means the candidate is accepted.
				while (!_placed) {

					// The condition passed to the assert is true once more than 80000 attempts
					// have been made in total.
					RDEBUG.ASSERT(infinity_loop_prevent++ > 80000, "Too many iterations. [transform index:{0},iteration:{1}]", i, infinity_loop_prevent);
					// Every 5000th attempt parks all spots again and sets i to -1, so after the
					// loop's increment placement restarts from the first spot with a fresh layout.
					if (infinity_loop_prevent % 5000 == 0)
					{
						i = -1;

						for (int t = 0; t < battleSpots.Length; ++t)
						{
							UIBattleSpot  _et = battleSpots[t];
							_et.transform.anchoredPosition = new Vector2(9999.0f, 9999.0f);
						}

						break;
					}

					// The x range is inset by one spot width on both sides. For example, with a
					// map centred at 0 and 1000 wide and a spot 100 wide, x falls between -400 and
					// 400.
					_r.x = UnityEngine.Random.Range(_containerArea.x - _containerArea.width / 2.0f + _t.rect.width,
													_containerArea.x + _containerArea.width / 2.0f - _t.rect.width);
					// The y range is inset by one spot height only at the bottom; the top bound is
					// the container's upper edge.
					_r.y = UnityEngine.Random.Range(_containerArea.y - _containerArea.height / 2.0f + _t.rect.height,
													_containerArea.y + _containerArea.height / 2.0f);

					_r.width  = _t.sizeDelta.x;
					_r.height = _t.sizeDelta.y;
					_placed   = true;

					// eliminates first condition check
					if (i == 0) {
						break;
					}

					for (int b = 0; b < battleSpots.Length; b++) {
						UIBattleSpot _e2 = battleSpots[b];

						if (_e2 == _e)
							continue;

						// With offsetX and offsetY both zero, the padding terms add nothing and
						// each other spot's rect is tested at its current position and size.
						Rect _r2 = new Rect();
						_r2.x      = _e2.transform.anchoredPosition.x - offsetX / 2.0f;
						_r2.y      = _e2.transform.anchoredPosition.y - offsetY / 2.0f;
						_r2.width  = _e2.transform.rect.width + offsetX / 2.0f;
						_r2.height = _e2.transform.rect.height + offsetY / 2.0f;
						// Only the candidate's four corners are tested for being inside the other
						// rect.
						if (_r2.Contains(new Vector2(_r.x, _r.y)) ||
							_r2.Contains(new Vector2(_r.x, _r.y + _r.height)) ||
							_r2.Contains(new Vector2(_r.x + _r.width, _r.y + _r.height)) ||
							_r2.Contains(new Vector2(_r.x + _r.width, _r.y))) {
							_placed = false;
							break;
						}
					}
				}

				// Writing sizeDelta back leaves the size unchanged, because _r's size was read
				// from sizeDelta.
				_t.anchoredPosition = _r.position;
				_t.sizeDelta        = _r.size;
			}

            for(int i = 0; i < slots.Count; i++)
            {
                // Entering a slot marks it current and leaving clears it; the drop logic depends
                // on this pairing.
                slots[i].onPointerEnter += OnSlotPointerEnter;
                slots[i].onPointerExit += OnSlotPointerExit;
            }

            itemsMap = new PairChain<UIDraggableItem, UITrigger>();
            itemsDefaultMap = new PairChain<UIDraggableItem, UITrigger>();
            controllersMap = new Dictionary<UIDraggableItem, BattlepawnController>();
            for (int i = 0; i < pawns.Length; i++)
            {
                // Pawn widgets beyond the scenario's side-A pawn count are hidden. The rest are
                // matched by index to scenario.pawnsA and runner.controllers_a.
                if (i >= scenario.pawnsA.Count)
                {
                    pawns[i].gameObject.SetActive(false);
                }
                else
                {
                    controllersMap.Add(pawns[i], runner.controllers_a[i]);

                    PawnAvatar avatar = pawns[i].GetComponent<PawnAvatar>();
                    avatar.target = scenario.pawnsA[i];
                    avatar.UpdateAvatar();

                    RectTransform slotTransform = slots[i].transform;
                    // The pawn is made a stretched child of its home slot, with anchors from 0 to
                    // 1 and zero sizeDelta, so it fills the slot exactly.
                    pawns[i].transform.SetParent(slotTransform.transform, false);
                    pawns[i].transform.SetAsLastSibling();
                    pawns[i].transform.anchoredPosition = Vector2.zero;
                    pawns[i].transform.anchorMin = new Vector2(0.0f, 0.0f);
                    pawns[i].transform.anchorMax = new Vector2(1.0f, 1.0f);
                    pawns[i].transform.sizeDelta = Vector2.zero;

                    pawns[i].onStartDrag += OnItemStartDrag;
                    pawns[i].onEndDrag += OnItemEndDrag;

                    // At start the current map and the default map are identical; every pawn sits
                    // in its home slot.
                    itemsMap.Add(pawns[i], slots[i]);
                    itemsDefaultMap.Add(pawns[i], slots[i]);
                }
            }

            cardsMap = new PairChain<UIBattlePawncard, BattlepawnController>();
            for (int i = 0; i < cardsA.Length; i++)
            {
                // Cards past the runner's controller count are hidden. Side-A cards get
                // SelectTactic as their callback, while side-B cards get null, so the player
                // cannot set the enemy's tactics.
                if (i >= runner.controllers_a_length)
                {
                    cardsA[i].gameObject.SetActive(false);
                }
                else
                {
                    cardsA[i].UpdateCard(runner.controllers_a[i], SelectTactic);
                    cardsMap.Add(cardsA[i], runner.controllers_a[i]);
                }
            }

            for (int i = 0; i < cardsB.Length; i++)
            {
                if (i >= runner.controllers_b_length)
                {
                    cardsB[i].gameObject.SetActive(false);
                }
                else
                {
                    cardsB[i].UpdateCard(runner.controllers_b[i], null);
                    cardsMap.Add(cardsB[i], runner.controllers_b[i]);
                }
            }

            battleButton.onClick.AddListener(StartBattle);

            if(leaveButton != null)
            {
                // The leave listener is attached only when the scenario allows leaving. In either
                // case the button stays hidden until StartBattle.
                if(scenario.canLeave)
                {
                    leaveButton.onClick.AddListener(LeaveBattle);
                }
                leaveButton.gameObject.SetActive(false);
            }

            if(skipBattleButton != null)
            {
                skipBattleButton.onClick.AddListener(SkipBattle);
            }

            // The map keeps its existing sprite unless the environment provides a background
            // sprite.
            if (scenario.enviorment.background != null && scenario.enviorment.background.sprite != null)
            {
                mapImage.sprite = scenario.enviorment.background.sprite;
            }

            MUSIC.PlayBattle();

            onDone = _onDone;

            // The tutorial runs once; the stored flag stops it from running in later battles.
            if(!ValuesStorage.Main.GetBool("did_show_battle_tutorial"))
            {
                BattleTutorial.actionsHighway = new ActionsHighway();
                BattleTutorial.RunTutorial();
                ValuesStorage.Main.SetBool("did_show_battle_tutorial", true);
            }
        }

        private void OnItemStartDrag(UIDraggableItem obj)
        {
            // While it is dragged, the pawn is lifted out of its slot onto the map root at a fixed
            // 100 by 100 size and drawn on top of its siblings.
            obj.transform.SetParent(transform, false);
            obj.transform.anchorMin = new Vector2(0.5f, 0.5f);
            obj.transform.anchorMax = new Vector2(0.5f, 0.5f);
            obj.transform.sizeDelta = new Vector2(100, 100);
            obj.transform.SetAsLastSibling();
        }

        private void OnItemEndDrag(UIDraggableItem obj)
        {
            // If the pointer is not over a slot but over another pawn at rest, that pawn's slot
            // becomes the target, so dropping onto a pawn means dropping onto its slot.
            if(currentSlot == null)
            {
                UIDraggableItem item = FindItemUnderPointer();
                if(item != null)
                {
                    if(itemsMap.ContainsKey(item))
                    {
                        currentSlot = itemsMap[item];
                    }
                }
            }

            if (currentSlot != null)
            {
                bool _done = false;
                
                // A direct attach is tried first. When the slot is taken, the pawn in it is
                // swapped with the dragged one; if both fail, the dragged pawn animates back.
                _done = AttachToSlot(obj, currentSlot);

                if (!_done && itemsMap.ContainsKey(currentSlot))
                {
                    _done = Swap(obj, itemsMap[currentSlot]);
                }

                if (!_done)
                {
                    ResetItem(obj);
                }
            }
            else
            {
                ResetItem(obj);
            }

            // Cards are redrawn after every drop, because a pawn's spot decides whether its card
            // is drawn greyed out.
            UpdateCards();
        }

        private void ResetItem(UIDraggableItem obj)
        {
            UITrigger targetSlot;
            // The pawn returns to its current slot if it still has one, and otherwise to its home
            // slot.
            if (itemsMap.ContainsKey(obj))
            {
                targetSlot = itemsMap[obj];
            }
            else
            {
                targetSlot = itemsDefaultMap[obj];
            }

            StartCoroutine(_updateItemPosition(obj, targetSlot));
        }

        private void OnSlotPointerExit(UITrigger trigger, PointerEventData data)
        {
            if(currentSlot == trigger)
                currentSlot = null;
        }

        private void OnSlotPointerEnter(UITrigger trigger, PointerEventData data)
        {
            currentSlot = trigger;
        }

        /// <summary>
        /// If the slot holds an item, the spot view is cleared first and then the slot's mapping is
        /// removed; an empty slot is left as it is. Each path returns true.
        /// </summary>
        private bool FreeSlot(UITrigger slot)
        {
            if (!itemsMap.ContainsKey(slot))
                return true;

            if (spotsMap.ContainsKey(slot))
                spotsMap[slot].Free();

            itemsMap.Remove(slot);
            return true;
        }

        private bool FreeItem(UIDraggableItem item)
        {
            if (!itemsMap.ContainsKey(item))
                return true;

            return FreeSlot(itemsMap[item]);
        }

        /// <summary>
        /// A pawn's home slot accepts only that pawn; any other pawn is refused there. An occupied
        /// slot is refused too. On success the pawn's previous slot is freed before the new mapping
        /// is added, so each pawn maps to one slot at most.
        /// </summary>
        private bool AttachToSlot(UIDraggableItem item, UITrigger slot)
        {
            if (itemsDefaultMap.ContainsKey(slot))
            {
                if (itemsDefaultMap[item] != slot)
                    return false;
            }

            if (itemsMap.ContainsKey(slot))
            {
                return false;
            }

            UITrigger oldSlot = null;
            if (itemsMap.ContainsKey(item))
            {
                oldSlot = itemsMap[item];
                FreeSlot(oldSlot);
            }

            StartCoroutine(_updateItemPosition(item, slot));

            itemsMap.Add(item, slot);

            if (spotsMap.ContainsKey(slot))
                spotsMap[slot].AttachPawn(item.transform, controllersMap[item]);

            return true;
        }

        /// <summary>
        /// Called with the dragged pawn and the pawn already in the target slot. Both slots are
        /// emptied, the dragged pawn takes slot2, and the other pawn goes to slot1 or, if slot1
        /// refuses it, back to its home slot.
        /// </summary>
        bool Swap(UIDraggableItem item1, UIDraggableItem item2)
        {
            if (item1 == item2)
                return false;

            UITrigger slot1 = itemsMap[item1];
            UITrigger slot2 = itemsMap[item2];

            if (!FreeSlot(slot1) || !FreeSlot(slot2)) {
                return false;
            }

            // If this attach fails, both slots are already empty; OnItemEndDrag then calls
            // ResetItem, which finds no mapping for the dragged pawn and sends it to its home
            // slot.
            if (!AttachToSlot(item1, slot2)) {
                return false;
            }

            if (!AttachToSlot(item2, slot1) && !AttachToSlot(item2, itemsDefaultMap[item2]))
                return false;

            return true;
        }

        void SelectTactic(BattlepawnController _controller, int val)
        {
            // The int from the spot or card callback is cast straight to the tactic enum.
            _controller.tactic = (BATTLEPAWN_TACTIC)val;
            UpdateSpots();
        }

        void UpdateSpots()
        {
            List<UIBattleSpot> _spots = new List<UIBattleSpot>(spotsMap.Values);

            for (int i = 0; i < _spots.Count; i++)
            {
                _spots[i].UpdateSpot();
            }
        }

        /// <summary>
        /// Before the battle, a side-A card whose controller has no spot is turned grey: the
        /// material's _BWAmount is set to 1 and the tint to mid-grey. Side-B cards and the two
        /// battle avatars are redrawn only while the battle runs.
        /// </summary>
        public void UpdateCards()
        {
            for (int i = 0; i < cardsA.Length; i++)
            {
                if(!cardsA[i].gameObject.activeInHierarchy)
                    continue;

                BattlepawnController _con = cardsA[i].controller;
                if (_con != null)
                {
                    cardsA[i].UpdateCard(_con, cardsA[i].callback);

                    if(!isBattleRunning)
                    {  
                        if(_con.spot == null)
                        {   
                            cardsA[i].avatar.avatar.materialForRendering.SetFloat("_BWAmount", 1.0f);
                            cardsA[i].avatar.avatar.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                        }
                    }
                }
            }

            if(isBattleRunning)
            {
                for (int i = 0; i < cardsB.Length; i++)
                {
                    if(!cardsB[i].gameObject.activeInHierarchy)
                        continue;

                    BattlepawnController _con = cardsB[i].controller;
                    if (_con != null)
                    {
                        cardsB[i].UpdateCard(_con, null);
                    }
                }

                battlePawn1.UpdateAvatar();
                battlePawn2.UpdateAvatar();
            }
        }

        void UpdatePawns()
        {
            for (int i = 0; i < pawns.Length; i++)
            {
                if(!pawns[i].gameObject.activeInHierarchy)
                    continue;

                PawnAvatar _av = pawns[i].GetComponent<PawnAvatar>();
                if (_av != null)
                    _av.UpdateAvatar();
            }
        }

        /// <summary>
        /// Bound to the animator's "update_pawn" event, so cards show new health at the moment of
        /// the hit and not when the event is read.
        /// </summary>
        void On_Pawns_Attack_Hit()
        {
            UpdateCards();
            SoundController.PlaySound(SOUNDS.sounds[(int)GAME_SOUND.ATTACK]);
        }

        void SkipCurrentAnimation()
        {
            skipCurrentAnimation = true;
        }

        void StartBattle()
        {
            // Nothing happens until every valid side-A pawn is on a spot.
            if(!StartBattleCondition())
            {
                return;
            }

            for (int i = 0; i < pawns.Length; ++i)
            {
                pawns[i].interactable = false;
            }

            UpdateSpots();
            // Pawn dragging and the whole canvas group are locked, so placement cannot change once
            // the battle starts.
            canvasGroup.interactable = false;

            if(leaveButton != null && runner.scenario.canLeave)
            {
                leaveButton.gameObject.SetActive(true);
            }

            if(skipBattleButton != null)
            {
                skipBattleButton.gameObject.SetActive(true);
            }

            // Any left-button release during the battle sets skipCurrentAnimation; OnEnd removes
            // this binding.
            InputManager.BindMouseButton(0, IM_MOUSE_PRESS_TYPE.UP, this, SkipCurrentAnimation);

            MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.ENTER_BATTLE);
            StartRuntimeBattle();
        }

        public void LeaveBattle()
        {
            // Only sets a flag; _visualize checks it while stepping through a round's events and
            // then calls OnLeaveBattle.
            leaveBattle = true;
        }

        void OnLeaveBattle()
        {
            for(int i = 0; i <runner.controllers_a_length; i++)
            {
                BattlepawnController controller = runner.controllers_a[i];
                if(controller != null)
                {
                    Pawn pawn = controller.pawn;
                    // Each side-A pawn loses a random amount of health between 0 and half its
                    // current health, cut to an integer; for health 40 the range passed is 0 to
                    // 20.
                    pawn.TakeHealth(new HealthChangeInfo(Common.Random.Range(0, (int)pawn.health/2)));
                }
            }

            OnEnd();
        }

        void SkipBattle()
        {
            if(skipBattleButton != null)
            {
                skipBattleButton.gameObject.SetActive(false);
            }
            skipBattle = true;
        }

        void OnEnd()
        {
            // The runner is ended before the done callback runs.
            runner.End();

            InputManager.UnbindMouseButton(0, IM_MOUSE_PRESS_TYPE.UP, this, SkipCurrentAnimation);

            MUSIC.PlayWorld();
            MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.END_BATTLE);
            if (onDone != null)
                onDone();
        }

        bool StartBattleCondition()
        {
            // A controller that is not valid may stay off the map. An empty side A passes.
            for (int i = 0; i < runner.controllers_a_length; ++i)
            {
                if (runner.controllers_a[i].IsValid() &&
                    runner.controllers_a[i].spot == null)
                {
                    return false;
                }
            }
            return true;
        }
       
        bool IsMouseOverPawn()
        {
            for (int i = 0; i < pawns.Length; ++i)
            {
                // A pawn counts only when the pointer is over it and it is not the one being
                // dragged; FindItemUnderPointer below applies the same test and returns the first
                // match in array order.
                if (!pawns[i].IsDraggin && 
                    pawns[i].IsMouseOver)
                {
                    return true;
                }
            }
            return false;
        }

        UIDraggableItem FindItemUnderPointer()
        {
            for (int i = 0; i < pawns.Length; ++i)
            {
                if (!pawns[i].IsDraggin && 
                    pawns[i].IsMouseOver)
                {
                    return pawns[i];
                }
            }

            return null;
        }

        IEnumerator _updateItemPosition(UIDraggableItem item, UITrigger slot)
        {
            // Waits until any earlier move has finished, so two pawns never animate at once.
            while(updating == true) 
            {
                yield return new WaitForEndOfFrame();
            }

            updating = true;

            RectTransform trans = item.transform;
            RectTransform target = slot.transform;
            Canvas canvas = GetComponentInParent<Canvas>();
            // The canvas scale turns the snap distance and speed into world units; with snapOffset
            // 50 and scale 0.5 the pawn snaps within 25 world units.
            float mult = canvas.transform.localScale.y;

            // Raycasts are turned off only on active pawns that had them on, and only those are
            // turned back on at the end, so pawns disabled by other code stay disabled.
            UIDraggableItem[] itemsInteractable = pawns.Where(i => i.gameObject.activeInHierarchy && i.image.raycastTarget).ToArray();
            for(int i = 0; i < itemsInteractable.Length; i++)
            {
                itemsInteractable[i].image.raycastTarget = false;
            }

            // The world position is saved before reparenting and restored afterwards, so the pawn
            // starts its move from where it appears on screen.
            Vector3 oldPos = trans.position;
            trans.SetParent(transform, false);
            trans.anchorMin = new Vector2(0.5f, 0.5f);
            trans.anchorMax = new Vector2(0.5f, 0.5f);
            trans.sizeDelta = new Vector2(100, 100);
            trans.position = oldPos;
            trans.SetAsLastSibling();
            while (Vector2.Distance(trans.position, target.position) > snapOffset * mult)
            {
                Vector3 pos = trans.position;
                Vector3 targPos = target.position;
                // The step fraction grows with frame time and speed, and the added 0.15 keeps it
                // above zero; at 60 frames per second with speed 1 and scale 1 it is about 0.167.
                float t = Time.deltaTime*(moveSpeed*mult) + 0.15f;
                pos.x = AMath.EasingCurves.easeInOutSine(pos.x, targPos.x, t);
                pos.y = AMath.EasingCurves.easeInOutSine(pos.y, targPos.y, t);
                pos.z = AMath.EasingCurves.easeInOutSine(pos.z, targPos.z, t);
                trans.position = pos;
                yield return new WaitForEndOfFrame();
            }

            // The pawn is snapped into the slot as a stretched child that fills it, the same
            // layout Setup uses.
            item.transform.SetParent(slot.transform, false);
            item.transform.SetAsLastSibling();
            trans.anchoredPosition = Vector2.zero;
            trans.anchorMin = new Vector2(0.0f, 0.0f);
            trans.anchorMax = new Vector2(1.0f, 1.0f);
            trans.sizeDelta = Vector2.zero;

            for(int i = 0; i < itemsInteractable.Length; i++)
            {
                itemsInteractable[i].image.raycastTarget = true;
            }

            updating = false;
        }

        private void StartRuntimeBattle()
        {
            int start_health = 0;
            string pawn_1_weapons = string.Empty;
            string pawn_1_tactics = string.Empty;
            // Side A's total health, with each pawn's health cut to an integer, plus comma-joined
            // weapon instance IDs and tactics are stored as pre-battle values. TrimEnd removes the
            // trailing comma, so two pawns give "a,b".
            for(int i = 0; i < runner.controllers_a_length; i++)
            {
                BattlepawnController _con = runner.controllers_a[i];
                Pawn pawn = _con.pawn;
                start_health += (int)pawn.health;

                WeaponHelper helper = pawn.GetWeaponHelper();
                pawn_1_weapons += helper.item.InstanceID + ",";
                pawn_1_tactics += _con.tactic.ToString() + ",";
            }

            pawn_1_weapons = pawn_1_weapons.TrimEnd(',');
            pawn_1_tactics = pawn_1_tactics.TrimEnd(',');

            ValuesStorage.Main.SetInt("GROUP_PAWNS_COUNT_BEFORE_BATTLE", runner.scenario.groupA.pawns.Count);
            ValuesStorage.Main.SetInt("GROUP_TOTAL_HEALTH_BEFORE_BATTLE", start_health);
            ValuesStorage.Main.SetInt("OTHER_GROUP_COUNT_BEFORE_BATTLE", runner.scenario.groupB.pawns.Count);
            ValuesStorage.Main.SetString("GROUP_A_WEAPONS_BEFORE_BATTLE", pawn_1_weapons);
            ValuesStorage.Main.SetString("GROUP_A_TACKTICS_BEFORE_BATTLE", pawn_1_tactics);

            StartCoroutine(_visualize());
        }

        /// <summary>
        /// Counts frame time up to the given length. If a skip is requested, the wait ends on that
        /// frame and the flag is cleared, so one click shortens only one wait.
        /// </summary>
        IEnumerator _WaitTime(float time)
        {
            float t = 0;
            while (t < time)
            {
                t += Time.deltaTime;

                if (skipCurrentAnimation)
                {
                    skipCurrentAnimation = false;
                    yield break;
                }


                yield return null;
            }
        }

        IEnumerator _visualize()
        {
            isBattleRunning = true;
            battleButton.gameObject.SetActive(false);
            inventoryButton.gameObject.SetActive(false);

            // The cards are locked, their grey effect is cleared, and their callbacks are dropped
            // with a null callback, so tactics cannot change during the replay.
            for (int i = 0; i < cardsA.Length; i++)
            {
                cardsA[i].group.interactable = false;
            }

            for (int i = 0; i < cardsA.Length; i++)
            {
                if(cardsA[i].gameObject.activeInHierarchy)
                {
                    cardsA[i].avatar.avatar.materialForRendering.SetFloat("_BWAmount", 0.0f);
                    cardsA[i].UpdateCard(cardsA[i].controller, null);
                }

            }

            animationEventsDispathcer.Bind("update_pawn", this, On_Pawns_Attack_Hit);

            battleAnimator.gameObject.SetActive(true);

            yield return new WaitForSeconds(1.0f);

            runner.Begin();

            // Each pass runs one round on the runner and replays the events it produced, until
            // IsDone returns a non-zero value.
            while (runner.IsDone() == 0)
            {
                runner.Run();

                BattleEventInfo[] events = runner.GetLastEvents();

                for (int i = 0; i < events.Length; i++)
                {
                    // Leaving unbinds the hit event first and then applies the leave penalty and
                    // ends; no win check is made on this path.
                    if (leaveBattle)
                    {
                        animationEventsDispathcer.Unbind("update_pawn", this, On_Pawns_Attack_Hit);
                        OnLeaveBattle();
                        yield break;
                    }

                    // Skip only stops replaying the current round; the while loop still runs the
                    // fight to the end without animations, a frame per round.
                    if (skipBattle)
                        break;

                    BattleEventInfo _event = events[i];
                    UpdatePawns();
                    if (_event.typeID ==  BattlepawnController.ATTACK_ID)
                    {
                        DamageInfo dam = _event.GetArg<DamageInfo>("damage");

                        battleTex.color = damageTextColor;
                        battleTextOutline.effectColor = damageTextOutlineColor;
                        // A hit with both normal and crit damage shows the crit text with their
                        // sum, and any hit with zero normal damage shows a miss. Otherwise it
                        // shows "-" and the sum, where the crit part is zero; damage 7 with crit 3
                        // shows the crit text with 10, and 7 with crit 0 shows "-7".
                        if(dam.hit.damage != 0 && dam.hit.critDamage != 0)
                        {
                            battleTex.localizationID = new LText("battle_crit_f", dam.hit.damage + dam.hit.critDamage);
                        }
                        else if(dam.hit.damage == 0)
                        {
                            battleTex.localizationID = new LText("battle_miss");
                        }
                        else
                        {
                            battleTex.localizationID = new LText(false, "-{0}", dam.hit.damage + dam.hit.critDamage);
                        }

                        UIBattlePawncard card1 = cardsMap[dam.from];
                        UIBattlePawncard card2 = cardsMap[dam.to];

                        RectTransform rt1 = (RectTransform)card1.transform;
                        RectTransform rt2 = (RectTransform)card2.transform;

                        UIElementsHilghlight.Select(rt1, battlePawnHightlightSprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);
                        UIElementsHilghlight.Select(rt2, battlePawnHightlightSprite, Color.red, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);

                        // Only this pause can be cut short by a click; the fixed 2 second wait
                        // after the animation trigger always runs.
                        yield return StartCoroutine(_WaitTime(1.5f));

                        // A group-0 attacker is always shown on battlePawn1 and its target on
                        // battlePawn2. Otherwise the two sides are swapped and the reverse trigger
                        // plays.
                        if (dam.from.group == 0)
                        {
                            battlePawn1.target = dam.from.pawn;
                            battlePawn2.target = dam.to.pawn;
                            battlePawn1.UpdateAvatar();
                            battlePawn2.UpdateAvatar();
                            battleAnimator.SetTrigger("attack_p1_p2");
                        }
                        else
                        {
                            battlePawn2.target = dam.from.pawn;
                            battlePawn1.target = dam.to.pawn;
                            battlePawn2.UpdateAvatar();
                            battlePawn1.UpdateAvatar();
                            battleAnimator.SetTrigger("attack_p2_p1");
                        }

                        yield return new WaitForSeconds(2.0f);
                        UIElementsHilghlight.Deselect(rt1);
                        UIElementsHilghlight.Deselect(rt2);
                    }
                    else if (_event.typeID == BattlepawnController.HIDE_ID)
                    {
                        BattlepawnController pawn = _event.GetArg<BattlepawnController>("from");
                        BattlepawnController target = _event.GetArg<BattlepawnController>("to");

                        battleTex.color = hideTextColor;
                        battleTextOutline.effectColor = hideTextOutlineColor;

                        // The text depends on the target's tactic: HIDE shows the hide text and
                        // any other tactic shows the dodge text.
                        if (target.tactic == BATTLEPAWN_TACTIC.HIDE)
                        {                            
                            battleTex.localizationID = LocalizationManager.GetLText("battle_hide");
                        }
                        else
                        {
                            battleTex.localizationID = LocalizationManager.GetLText("battle_dodge");
                        }

                        UIBattlePawncard card1 = cardsMap[pawn];
                        UIBattlePawncard card2 = cardsMap[target];

                        RectTransform rt1 = (RectTransform)card1.transform;
                        RectTransform rt2 = (RectTransform)card2.transform;

                        // For hide events battlePawn1 always shows the target and battlePawn2 the
                        // acting pawn, which matches the single "hide_p2_p1" trigger.
                        battlePawn1.target = target.pawn;
                        battlePawn2.target = pawn.pawn;
                        battlePawn1.UpdateAvatar();
                        battlePawn2.UpdateAvatar();

                        UIElementsHilghlight.Select(rt1, battlePawnHightlightSprite, Color.white, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);
                        UIElementsHilghlight.Select(rt2, battlePawnHightlightSprite, Color.red, Image.Type.Sliced, null, UIElementsHilghlight.AnimationType.scale);

                        yield return StartCoroutine(_WaitTime(1.5f));
                        battleAnimator.SetTrigger("hide_p2_p1");

                        yield return new WaitForSeconds(4.0f);

                        UIElementsHilghlight.Deselect(rt1);
                        UIElementsHilghlight.Deselect(rt2);
                    }
                }

                // After a skip, the rest of the battle runs one round per frame with no animation.
                if (skipBattle)
                    yield return null;
            }


            animationEventsDispathcer.Unbind("update_pawn", this, On_Pawns_Attack_Hit);
            
            yield return new WaitForSeconds(1.0f);

            // Win is sent only if the player's group is still alive after the last round.
            if(PawnsGroupUtility.IsAlive(RefugeesGame.GetPlayerGroup()) && !did_win)
            {
                did_win = true;
                MessageSystem.Notify(EVENT_GROUPS.GAME_MODE_EVENT_GROUP, EVENTS.WIN_BATTLE);
            }

            OnEnd();
        }

        void OnDestroy()
        {
            // Clears the static reference, so Instance does not point at a destroyed map.
            Instance = null;
        }
    }
}
