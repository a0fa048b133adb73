/*
 * Shows one battle pawn's avatar, name, weapon and attribute bars, and lets the player choose a
 * tactic and cycle the weapon. UpdateCard binds a controller and a callback; a null controller
 * clears the card and makes it non-interactive. Clicking a tactic toggle releases the others,
 * locks the clicked one and passes its index to the callback. NextWeapon cycles through bare hands
 * plus the weapons in the pawn's group inventory, returning the held weapon to the inventory
 * before taking the next one.
 */
using Refugees.Game.Entities;
using Refugees.Game.TextBattle;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Refugees.Game.UI
{
	public class UIBattlePawncard : MonoBehaviour 
	{

		public CanvasGroup group;
		public PawnAvatar avatar;
		public Image weaponImage;
		public UIButton weaponButton;
		public UIText nameTextComponent;
		public UIIntAttributeBar healthBar;
		public UIIntAttributeBar strengthBar;
		public UIIntAttributeBar agilityBar;
		public UIIntAttributeBar shootingBar;


		public Refugees.UI.UIToogle[] buttons;
		public BattlepawnController controller;
		public Action<BattlepawnController, int> callback;

		void Start()
		{
			for(int i = 0;i<buttons.Length;i++)
			{
				buttons[i].onPointerClick+=UIBattlePawncard_onPointerClick;
				buttons[i].Toggle(false);
			}
			// Bruteforce (button 1), the pawn's starting tactic, starts selected and non-interactable;
			// hints below assume at least three buttons.
			if(buttons.Length>0)
			{
				buttons[1].interactable = false;
				buttons[1].Toggle(true);

				ContextHintHelper.Instance.SetHint(buttons[0].gameObject, new ContextHintHelper.HintInfo(null, "battle_defense"));
				ContextHintHelper.Instance.SetHint(buttons[1].gameObject, new ContextHintHelper.HintInfo(null, "battle_attack"));
				ContextHintHelper.Instance.SetHint(buttons[2].gameObject, new ContextHintHelper.HintInfo(null, "battle_agility"));
			}

			if (weaponButton != null) 
			{
				weaponButton.onClick.AddListener(NextWeapon);
			}
		}

		public void UpdateCard(BattlepawnController controller, Action<BattlepawnController, int> callback)
		{
			this.controller = controller;

			// An empty card removes the avatar hint and blanks the avatar, name and health bar so
			// no earlier pawn's data stays visible.
			if(controller==null)
			{
				ContextHintHelper.Instance.RemoveHint(avatar.gameObject);

				avatar.target = null;
				avatar.UpdateAvatar();

				nameTextComponent.localizationID = null;
				nameTextComponent.text = string.Empty;

				healthBar.targetAttribute = null;
				healthBar.UpdateBar();
				group.interactable = false;
				weaponImage.enabled= false;
				
				return;
			}
			
			avatar.target = controller.pawn;
			avatar.UpdateAvatar();

			// The pawn's name is used as the localization ID, so the name is looked up rather than
			// shown verbatim.
			nameTextComponent.localizationID = controller.pawn.name;

			if(weaponImage!=null)
			{
				weaponImage.enabled = true;

				weaponImage.sprite = controller.pawn.GetWeaponHelper().item.GetSprite();
			}



			healthBar.targetAttribute = controller.pawn.health;
			healthBar.localizationID = new LText("health");
			healthBar.UpdateBar();

			if(strengthBar!=null)
			{
				strengthBar.targetAttribute = controller.pawn.attack;
				strengthBar.localizationID = new LText("attack");
				strengthBar.UpdateBar();
			}

			if(agilityBar!=null)
			{
				agilityBar.targetAttribute = controller.pawn.agility;
				agilityBar.localizationID = new LText("agility");
				agilityBar.UpdateBar();
			}

			if(shootingBar!=null)
			{
				// shootingBar is bound to the pawn's defense attribute.
				shootingBar.targetAttribute = controller.pawn.defense;
				shootingBar.localizationID = new LText("defense");
				shootingBar.UpdateBar();
			}

			this.callback = callback;
			// The card takes clicks only when a callback was given; without one it just displays
			// stats.
			group.interactable = this.callback!=null;


			
		}

		/// <summary>
		/// Builds the candidate list from hands plus inventory weapons, finds the held weapon in
		/// it, and moves one step forward with wraparound.
		/// </summary>
		public void NextWeapon()
		{
			List<Item> items = controller.pawn.group.GetValue().inventory.GetAllItemsOfType(TAGS.WEAPON);
			// Index 0 is always bare hands, so choosing index 0 means unequipping.
			items.Insert(0, DefaultWeapons.Hands);
			List<Item> templist = new List<Item>(items);

			int item_index = 0;
			// Matching is by InstanceID; if the held weapon is not found, the index stays 0 and
			// the next choice is index 1.
			for (int i = 0; i < templist.Count; i++)
			{
				if (templist[i].InstanceID == controller.pawn.GetWeaponHelper().item.InstanceID)
				{
					item_index = i;
					break;
				}
			}

			item_index++;

			// Example: list [Hands, Rifle, Knife] while holding Knife at 2 gives 3, which wraps to
			// 0, so the pawn ends up with hands and a null weapon.
			if (item_index >= templist.Count)
			{
				item_index = 0;
			}

			// The held weapon goes back to the inventory first; if the inventory refuses it,
			// nothing changes. templist was built before this, so the returned weapon is not in it
			// and the indices stay valid.
			if (controller.pawn.weapon != null)
			{
				if (!controller.pawn.group.GetValue().inventory.AddItem(controller.pawn.weapon))
				{
					DebugConsole.Log("Coudn't add an item {0} to inventory", controller.pawn.weapon.dataID);
					return;
				}
			}
			if (item_index != 0)
			{
				// The chosen weapon is taken out of the inventory before it is equipped, so it is
				// not held and stored at once.
				controller.pawn.group.GetValue().inventory.TakeItem(templist[item_index]);

				controller.pawn.weapon = templist[item_index];
			}
			else
			{
				controller.pawn.weapon = null;
			}

			
			
			weaponImage.sprite = templist[item_index].GetSprite();



		
				
		}

		/// <summary>
		/// Keeps the radio-button behaviour: every other toggle is released and made clickable, and
		/// the clicked one stays on but locked so it cannot be clicked again.
		/// </summary>
		private void UIBattlePawncard_onPointerClick(UIButton obj)
		{
			for(int i = 0;i<buttons.Length;i++)
			{
				if(buttons[i]==obj)
				{
					continue;
				}
				buttons[i].interactable = true;
				buttons[i].Toggle(false);
			}
			obj.interactable = false;

			int id = GetID(obj);

			callback(controller, id);

		}

		/// <summary>
		/// Returns the button's position in the array, or -1 if it is not one of these buttons.
		/// </summary>
		private int GetID(UIButton obj)
		{
			for(int i = 0;i<buttons.Length;i++)
			{
				if(buttons[i]==obj)
				{
					return i;
				}
			}

			return -1;
		}


		void OnDisable()
		{
			// The helper instance is checked for null before its hint is removed.
			if( ContextHintHelper.Instance != null )
				ContextHintHelper.Instance.RemoveHint( avatar.gameObject );

		}
	}
}
