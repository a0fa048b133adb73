/*
 * Shows one BattleSpot during battle setup: three bars for the spot's attack, agility and defense,
 * three for the placed pawn's combined values, and tactic buttons that appear only while a pawn is
 * placed. AttachPawn and Free keep the spot model and the cached pawn in step, and each ends with
 * UpdateSpot. Choosing a tactic calls the callback with the pawn and the button index, then
 * redraws the buttons from pawn.tactic, so the callback is expected to set that tactic. Hints are
 * registered on enable and removed on disable.
 */
using Refugees.Entities;
using Refugees.Game.Entities;
using Refugees.Game.TextBattle;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Refugees.Game.UI
{
	public class UIBattleSpot : MonoBehaviour
	{
		private RectTransform m_transform;
		public BattleSpot spot;
		public Transform pawnSocket;
		public UIText socketInfo;

		public UIText combinationInfo;

		public UITrigger trigger;

		private BattlepawnController pawn;

		public UIScaledBar 		bar1;
		public UIScaledBar 		bar2;
		public UIScaledBar 		bar3;

		public UIScaledBar 		pawnBar1;
		public UIScaledBar 		pawnBar2;
		public UIScaledBar 		pawnBar3;

		public GameObject[] 	barsHintBoxes;

		public RectTransform frameRT;

		public Refugees.UI.UIToogle[] buttons;

		public GameObject buttonsHolder;

		public Action<BattlepawnController, int> callback;

		/// <summary>
		/// Hides Component.transform with a RectTransform typed version, cast once and cached.
		/// </summary>
		public RectTransform transform
		{
			get
			{
				if(m_transform==null)
				{
					m_transform = (RectTransform)base.transform;
				}
				return m_transform;
			}
		}

		/// <summary>
		/// Button 1 starts selected and locked, the same as in the pawn card.
		/// </summary>
		void Start()
		{
			for(int i = 0;i<buttons.Length;i++)
			{
				buttons[i].onPointerClick+=UIBattleSpot_onPointerClick;
				buttons[i].Toggle(false);
			}
			if(buttons.Length>0)
			{
				buttons[1].interactable = false;
				buttons[1].Toggle(true);
			}
		}

		private void UIBattleSpot_onPointerClick(UIButton obj)
		{
			for(int i = 0;i<buttons.Length;i++)
			{
				if(buttons[i]==obj)
				{
					SelectTactic(i);
					break;
				}
			}
		}

		void OnEnable()
		{
			if ( buttons != null && buttons.Length > 0 )
			{
				// All three tactic hints are shifted 30 units up.
				Vector3 hintOffset = new Vector3( 0f, 30f, 0f );
				ContextHintHelper.Instance.SetHint( buttons[0].gameObject, new ContextHintHelper.HintInfo(string.Empty, new LText("battle_hide"), null, null, hintOffset) );
				ContextHintHelper.Instance.SetHint( buttons[1].gameObject, new ContextHintHelper.HintInfo(string.Empty, new LText("battle_bruteforce"), null, null, hintOffset) );
				ContextHintHelper.Instance.SetHint( buttons[2].gameObject, new ContextHintHelper.HintInfo(string.Empty, new LText("battle_stealth"), null, null, hintOffset) );
			}

			if ( barsHintBoxes != null && barsHintBoxes.Length > 0 )
			{
				ContextHintHelper.Instance.SetHint( barsHintBoxes[0], new ContextHintHelper.HintInfo(string.Empty, new LText("battle_attack")) );
				ContextHintHelper.Instance.SetHint( barsHintBoxes[1], new ContextHintHelper.HintInfo(string.Empty, new LText("battle_agility")) );
				ContextHintHelper.Instance.SetHint( barsHintBoxes[2], new ContextHintHelper.HintInfo(string.Empty, new LText("battle_defense")) );
			}
		}

		void OnDisable()
		{
			if ( buttons != null && buttons.Length > 0 && ContextHintHelper.Instance != null )
			{
				if( buttons[0] != null )
					ContextHintHelper.Instance.RemoveHint( buttons[0].gameObject );
				if( buttons[1] != null )
					ContextHintHelper.Instance.RemoveHint( buttons[1].gameObject );
				if( buttons[2] != null )
					ContextHintHelper.Instance.RemoveHint( buttons[2].gameObject );
			}

			if ( barsHintBoxes != null && barsHintBoxes.Length > 0 && ContextHintHelper.Instance != null )
			{
				ContextHintHelper.Instance.RemoveHint( barsHintBoxes[0] );
				ContextHintHelper.Instance.RemoveHint( barsHintBoxes[1] );
				ContextHintHelper.Instance.RemoveHint( barsHintBoxes[2] );
			}
		}

		public void UpdateSpot()
		{
			// Forgets the cached pawn once the spot no longer contains it, for example after it
			// was attached to another spot.
			if(pawn!=null)
			{
				if(!spot.Contains(pawn))
				{
					pawn = null;
				}
			}

			// Both bar sets share one scale, the pawn maximum plus the spot maximum. InverseLerp
			// returns value divided by max, clamped to 0 to 1; with a max of 10, an attack of 5
			// fills half the bar.
			int maxValue = CONSTANTS.PAWN_MAX_ABILITY+CONSTANTS.BATTLE_SPOT_MAX_ABILITY;


			bar1.barsAmount = maxValue;
			bar2.barsAmount = maxValue;
			bar3.barsAmount = maxValue;
			pawnBar1.barsAmount = maxValue;
			pawnBar2.barsAmount = maxValue;
			pawnBar3.barsAmount = maxValue;

			bar1.SetValue(Mathf.InverseLerp(0,maxValue, spot.attack ));
			bar2.SetValue(Mathf.InverseLerp(0,maxValue, spot.agility ));
			bar3.SetValue(Mathf.InverseLerp(0,maxValue, spot.defense ));
			
			if(pawn!=null)
			{
				pawnBar1.SetValue(Mathf.InverseLerp(0,maxValue, pawn.CalculateAttackCombination()));
				pawnBar2.SetValue(Mathf.InverseLerp(0,maxValue, pawn.CalculateAgilityCombination()));
				pawnBar3.SetValue(Mathf.InverseLerp(0,maxValue, pawn.CalculateDefenseCombination()));
			}
			else
			{
				pawnBar1.SetValue(0);
				pawnBar2.SetValue(0);
				pawnBar3.SetValue(0);
			}

			if(pawn!=null)
			{
				UpdateTactic();
			}

			// Tactic buttons and their holder are visible only while a pawn is placed.
			bool pawnplaced = pawn!=null;

			
			
			for(int i = 0; i<buttons.Length;i++)
			{
				buttons[i].gameObject.SetActive(pawnplaced);
			}

			buttonsHolder.SetActive(pawnplaced);
		}

		public void AttachPawn(Transform transform, BattlepawnController pawn)
		{
			// The pawn is first freed from its previous spot so that it never sits in two spots at
			// once.
			if(pawn.spot!=null)
			{
				pawn.spot.Free(pawn);
			}
			spot.Fill(pawn);

			
			
			this.pawn = pawn;


			UpdateSpot();
		}

		public void Free()
		{
			if(pawn!=null)
			{
				spot.Free(pawn);
				pawn = null;
			}
			UpdateSpot();
		}

		public bool IsFree()
		{
			return pawn == null;
		}

		public BattlepawnController GetPawn()
		{
			return pawn;
		}

		void UpdateTactic()
		{
			if(pawn==null)
				return;

			// The tactic enum is cast straight to a button index, so the button order must match
			// the enum's numeric values.
			int index = (int)pawn.tactic;

			for(int i = 0;i<buttons.Length;i++)
			{
				if(i==index)
				{
					continue;
				}
				
				buttons[i].interactable = true;
				buttons[i].Toggle(false);
			}
			buttons[index].interactable = false ;
			buttons[index].Toggle(true);

		}

		/// <summary>
		/// Maps the public enum to a button index; a value not listed falls back to index 0.
		/// </summary>
		public void SelectTactic(BATTLEPAWN_TACTIC tactic)
		{

			int index = 0;
			switch(tactic)
			{
			case BATTLEPAWN_TACTIC.HIDE:
				index = 0;
				break;
			case BATTLEPAWN_TACTIC.BRUTEFORCE:
				index = 1;
				break;
			case BATTLEPAWN_TACTIC.STEALTH:
				index = 2;
				break;
			}

			SelectTactic(index);

		}

		private void SelectTactic(int id)
		{
			// The callback runs before the redraw, because UpdateTactic reads the tactic the
			// callback has just set.
			callback(pawn, id);

			UpdateTactic();
		}
	}
}
