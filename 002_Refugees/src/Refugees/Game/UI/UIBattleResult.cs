/*
 * Post-battle window. Show fills the avatars of groupA's pawns, the two battle logs, the loot list
 * and the inventory button from battleResult, then runs the bound onShow action. Hide destroys the
 * window and runs onHide. battleResult must be set before Show.
 */
using Refugees.Entities;
using Refugees.Game.Entities;
using Refugees.Game.TextBattle;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Refugees.Game.UI
{
	public class UIBattleResult : MonoBehaviour, IWindow
	{
		public UIText label;
		public BattleResult battleResult;
		public PawnAvatar[] playerPawns;
		public UIText lootLabel;
		public ItemSelection itemsView;
		public UIText playerInfo;
		public UIText aiInfo;
		public UIButton openInventoryButton;
		public UIButton hideButton;

		private System.Action onShow;
		private System.Action onHide;

		void Start()
		{
			hideButton.onClick.AddListener( Hide );
			openInventoryButton.onClick.AddListener(OpenInventory);
		}

		public void Show()
		{
			if (playerPawns != null)
			{
				for (int i = 0; i < playerPawns.Length; i++)
				{

					// Avatar slots beyond the number of pawns in groupA are hidden.
					if (i >= battleResult.groupA.pawns.Count)
					{
						playerPawns[i].gameObject.SetActive(false);
						continue;
					}

					// The hint uses the pawn's name as its title and an empty text.
					ContextHintHelper.Instance.SetHint( playerPawns[i].gameObject, new ContextHintHelper.HintInfo(battleResult.groupA.pawns[i].GetValue().name, new LText(false, string.Empty)) );

					playerPawns[i].target = battleResult.groupA.pawns[i];
					playerPawns[i].UpdateAvatar();
				}
			}



			if (playerInfo != null)
			{
				playerInfo.localizationID = MakeInfo(battleResult.aLog);
			}
			if (aiInfo != null)
			{
				aiInfo.localizationID = MakeInfo(battleResult.log);
			}

			if (itemsView != null)
			{
				itemsView.objects = battleResult.items;
				itemsView.UpdateObjects();
			}

			if (openInventoryButton != null)
				openInventoryButton.gameObject.SetActive(battleResult.items != null && battleResult.items.Length > 0);

			if (onShow != null)
				onShow();
		}

		void OpenInventory()
		{
			// Puts the loot into a 10 by 3 grid inventory for the loot view; closing that view
			// calls Hide, which also closes this window.
			UILootView.BuildView(new GridInventory(10, 3, battleResult.items), CanvasExtension.GetCanvas(), null, Hide);
		}

		public void Hide()
		{
			if (gameObject == null)
			{
				return;
			}

			// Unity's Destroy takes effect at the end of the frame, so onHide still runs below.
			GameObject.Destroy(gameObject);

			if( onHide != null ) 
				onHide();
		}

		public void BindOnShow(Action action)
		{
			onShow = action;
		}
		public void BindOnHide(Action action)
		{
			onHide = action;
		}

		/// <summary>
		/// Joins every entry's text with a trailing newline and also passes the entries as values;
		/// a null list gives an empty text. Example: entries "Hit" and "Miss" give "Hit\nMiss\n".
		/// </summary>
		LText MakeInfo(List<LText> data)
		{

			LText ltext = new LText(false, string.Empty);


			if (data == null)
				return ltext;

			for (int i = 0; i < data.Count; i++)
			{
				ltext.text += data[i].GetText() + "\n";
			}

			ltext.SetValues(data.ToArray());

			return ltext;
		}
	}
}
