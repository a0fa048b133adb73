/*
 * Fills one card's text fields, avatar image and attribute bars from a single Pawn, in one of
 * three states: no pawn shows dashes; a pawn not yet unlocked shows blank text, a black default
 * avatar and its unlock description, but only when ignoreLock is set; otherwise it shows name,
 * sprite, value/max strings and bars with context hints. Start schedules a single refresh deferred
 * to the end of the frame, and any later refresh depends on callers invoking UpdateCardInfo after
 * they change associatedPawn. Each component reference is null-checked, so a prefab may leave any
 * of them unassigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Refugees.Game.Entities;
using Refugees.Game.UI;
public class UIPawnCard : UIButton
{
	/// <summary>
	/// Not serialized, so it must be set from code at runtime; while it is null the card shows
	/// placeholders.
	/// </summary>
	[System.NonSerialized]
	public Pawn associatedPawn;
	[Header("Text Components")]
	public UIText nameTextComponent;
	public UIText healthTextComponent;
	public UIText energyTextComponent;
	public UIText satietyTextComponent;
	public UIText strengthTextComponent;
	public UIText bioTextComponent;
	public UIText resumeTextComponent;

	[Header("Image Components")]
	public Image avatarImageComponent;
	public Sprite defaultAvatar;
	public PawnAvatar pawnAvatar;

	
	[Header("Bar components")]
	public Refugees.Game.UI.UIIntAttributeBar healthBar;
	public Refugees.Game.UI.UIIntAttributeBar energyBar;
	public Refugees.Game.UI.UIIntAttributeBar satietyBar;
	public Refugees.Game.UI.UIIntAttributeBar attackBar;
	public Refugees.Game.UI.UIIntAttributeBar agilityBar;
	public Refugees.Game.UI.UIIntAttributeBar defenseBar;

	/// <summary>
	/// When true, the card checks unlock status and tints the avatar black for locked pawns and
	/// white otherwise; when false, the lock check is skipped and the avatar colour is never
	/// changed.
	/// </summary>
	public bool ignoreLock = false;
	
	/// <summary>
	/// Makes Start queue the deferred refresh at most once for this instance.
	/// </summary>
	private bool firstTime = true;
	
	/// <summary>
	/// Waiting for the end of the frame lets the refresh show values, such as associatedPawn, that
	/// other scripts assign later in the same frame.
	/// </summary>
	private IEnumerator _repssCardInfo()
	{
		yield return new WaitForEndOfFrame();
		
		UpdateCardInfo();
	}
	
	private void Start()
	{
		// StartCoroutine requires an active object, hence the activeInHierarchy check.
		if (firstTime && gameObject.activeInHierarchy)
		{
			firstTime = false;
			
			StartCoroutine(_repssCardInfo());
		}
	}
	
	public void UpdateCardInfo()
	{
        // The placeholder path writes only the name, avatar, health, energy, satiety and bio
        // fields, so the bars and pawnAvatar keep whatever the previous pawn left in them.
        if (associatedPawn == null)
		{
			if (nameTextComponent != null) { nameTextComponent.text = "-"; }
			if (avatarImageComponent != null) { avatarImageComponent.sprite = defaultAvatar; if (ignoreLock) { avatarImageComponent.color = Color.white; } }
			if (healthTextComponent != null) { healthTextComponent.text = "-"; }
			if (energyTextComponent != null) { energyTextComponent.text = "-"; }
			if (satietyTextComponent != null) { satietyTextComponent.text = "-"; }
			if (bioTextComponent != null) { bioTextComponent.text = "-"; }
			return;
		}
		
		// The locked view is reached only with ignoreLock set; without it, locked pawns fall
		// through to the full view.
		if(ignoreLock && !PawnUnlockersManager.IsPawnUnlocked(associatedPawn.dataID))
		{
			if(nameTextComponent != null) 
			{ 
				// The localizationID is cleared along with the text so the field is left empty
				// rather than showing an earlier pawn's entry.
				nameTextComponent.localizationID = null; 
				nameTextComponent.text = string.Empty; 
			}
			
			if(avatarImageComponent != null) 
			{ 
				avatarImageComponent.sprite = defaultAvatar; 
				avatarImageComponent.color = Color.black;
			}
			
			if(healthTextComponent != null) 
			{ 
				healthTextComponent.localizationID = null; 
				healthTextComponent.text = string.Empty; 
			}
			
			if(energyTextComponent != null) 
			{ 
				energyTextComponent.localizationID = null; 
				energyTextComponent.text = string.Empty; 
			}
			
			if(satietyTextComponent != null) 
			{ 
				satietyTextComponent.localizationID = null; 
				satietyTextComponent.text = string.Empty; 
			}
			
			if(bioTextComponent != null) 
			{ 
				// The unlocker record is dereferenced without a check, so FindPawnUnlocker must
				// return one for any locked dataID.
				bioTextComponent.localizationID = PawnUnlockersManager.FindPawnUnlocker(associatedPawn.dataID).m_unlockPawnDescText; 
			}
			
			// Bars stay bound to the pawn's real attributes even while it is locked.
			if (healthBar != null) 
			{
				healthBar.localizationID = new LText(true, "health");
				healthBar.targetAttribute = associatedPawn.health;
				healthBar.UpdateBar();
			}
			if (energyBar != null) 
			{
				// Here the bar bound to stress is labelled "energy", but the unlocked branch
				// labels the same bar "stress".
				energyBar.localizationID = new LText(true, "energy");
				energyBar.targetAttribute = associatedPawn.stress;
				energyBar.UpdateBar();
			}
			if (satietyBar != null) 
			{
				satietyBar.localizationID = new LText(true, "hunger");
				satietyBar.targetAttribute = associatedPawn.hunger;
				satietyBar.UpdateBar();
			}

			// The attack, agility and defense bars get no new label in this branch and keep their
			// current one.
			if (attackBar != null)
			{
				attackBar.targetAttribute = associatedPawn.attack;
				attackBar.UpdateBar();
			}
			if (agilityBar != null)
			{
				agilityBar.targetAttribute = associatedPawn.agility;
				agilityBar.UpdateBar();
			}
			if (defenseBar != null)
			{
				defenseBar.targetAttribute = associatedPawn.defense;
				defenseBar.UpdateBar();
			}
			if(pawnAvatar != null) 
			{ 
				pawnAvatar.target = associatedPawn; 
				pawnAvatar.UpdateAvatar(); 
			}
		}
		else
		{
			if(nameTextComponent != null) { nameTextComponent.localizationID = associatedPawn.name; }
			if(avatarImageComponent != null) { avatarImageComponent.sprite = (Sprite)associatedPawn.sprite; if (ignoreLock) { avatarImageComponent.color = Color.white; } }
			// The "{0}/{1}" pattern is created once and then reused, and SetValues refills it on
			// every call; a health of 7 with a maxValue of 10 fills it as 7/10.
			if(healthTextComponent != null) { if (healthTextComponent.localizationID == null) { healthTextComponent.localizationID = new LText(false, "{0}/{1}"); } healthTextComponent.localizationID.SetValues(associatedPawn.health.GetValue(), associatedPawn.health.maxValue); }
			if(energyTextComponent != null) { if (energyTextComponent.localizationID == null) { energyTextComponent.localizationID = new LText(false, "{0}/{1}"); } energyTextComponent.localizationID.SetValues(associatedPawn.stress.GetValue(), associatedPawn.stress.maxValue); }
			if(satietyTextComponent != null) { if (satietyTextComponent.localizationID == null) { satietyTextComponent.localizationID = new LText(false, "{0}/{1}"); } satietyTextComponent.localizationID.SetValues(associatedPawn.hunger.GetValue(), associatedPawn.hunger.maxValue); }
			if(bioTextComponent != null) { bioTextComponent.localizationID = associatedPawn.description; }
			if (healthBar != null) 
			{
				// A hint is registered on each bar's object on every refresh, using the same key
				// as that bar's label.
				ContextHintHelper.Instance.SetHint(healthBar.gameObject, new ContextHintHelper.HintInfo { info = new LText(true, "health")});
				healthBar.localizationID = new LText(true, "health");
				healthBar.targetAttribute = associatedPawn.health;
				healthBar.UpdateBar();
			}
			if (energyBar != null) 
			{
				ContextHintHelper.Instance.SetHint(energyBar.gameObject, new ContextHintHelper.HintInfo { info = new LText(true, "stress")});
				energyBar.localizationID = new LText(true, "stress");
				energyBar.targetAttribute = associatedPawn.stress;
				energyBar.UpdateBar();
			}
			if (satietyBar != null) 
			{
				ContextHintHelper.Instance.SetHint(satietyBar.gameObject, new ContextHintHelper.HintInfo{info = new LText(true, "hunger")});
				satietyBar.localizationID = new LText(true, "hunger");
				satietyBar.targetAttribute = associatedPawn.hunger;
				satietyBar.UpdateBar();
			}
			if (attackBar != null)
			{
				ContextHintHelper.Instance.SetHint(attackBar.gameObject, new ContextHintHelper.HintInfo { info = new LText (true, "attack") });
				attackBar.localizationID = new LText(true, "attack");
				attackBar.targetAttribute = associatedPawn.attack;
				attackBar.UpdateBar();
			}
			if (agilityBar != null)
			{
				ContextHintHelper.Instance.SetHint(agilityBar.gameObject, new ContextHintHelper.HintInfo { info = new LText (true, "agility") });
				agilityBar.localizationID = new LText(true, "agility");
				agilityBar.targetAttribute = associatedPawn.agility;
				agilityBar.UpdateBar();
			}
			if (defenseBar != null)
			{
				ContextHintHelper.Instance.SetHint(defenseBar.gameObject, new ContextHintHelper.HintInfo { info = new LText (true, "defense") });
				defenseBar.localizationID = new LText(true, "defense");
				defenseBar.targetAttribute = associatedPawn.defense;
				defenseBar.UpdateBar();
			}
			// pawnAvatar is retargeted the same way in both the locked and the unlocked branch.
			if(pawnAvatar != null) 
			{ 
				pawnAvatar.target = associatedPawn; 
				pawnAvatar.UpdateAvatar(); 
			}
		}
	}
}
