/*
 * Draws one pawn's portrait in the UI. It shows the avatar sprite tinted by health, a skull
 * overlay once health reaches zero, the weapon sprite, a row of perk icons with hover hints, and
 * warning notifications for low health, high stress and zero hunger. UpdateAvatar is the single
 * entry point and rebuilds everything from target on each call. If it is called before Start on an
 * active object, it defers itself to the end of the frame. Set applies the sprite and colours, and
 * AddPawnWarning places each warning in the next free slot of pawnsWarningsPositions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Refugees.Common;
using Refugees.Util;
using Refugees.Common.Types;

namespace Refugees.Game.UI
{
    public class PawnAvatar : MonoBehaviour 
    {
        RectTransform m_transform;

        [System.NonSerialized] public Entities.Pawn target;

        public Image background;
        public Image avatar;
        public Image overlay;

        // если не указать - не будет отображаться
        public Image weapon;

        public Image frame;

        public bool showPerks = true;

        public bool ignoreColor;
        public bool ignoreLock;
        public bool showWarings;
        /// <summary>
        /// Images created for the current perk icons; this avatar owns them and destroys them on
        /// every update.
        /// </summary>
        List<Image> perks = new List<Image>();
        public Vector2[] pawnsWarningsPositions = new Vector2[] { 
            new Vector2(-1, 1), new Vector2(-0.5f, 1), new Vector2(0, 1) };
        public Vector2 notificationSize = new Vector2(20, 20);

        /// <summary>
        /// Number of warning slots used since the last reset in UpdateAvatar.
        /// </summary>
        int busyWarningsPositions = 0;

        /// <summary>
        /// Hides Component.transform with a cached RectTransform cast. The cast throws if the
        /// object's transform is not a RectTransform.
        /// </summary>
        public RectTransform transform
        {
            get
            {
                if (m_transform == null)
                {
                    m_transform = (RectTransform)base.transform;
                }
                return m_transform;
            }
        }

        static Color deadOverlayColor = new Color(1, 1, 1, 0.15f);

        /// <summary>
        /// These two properties call ResourcesLibrary.LoadSprite on every read instead of keeping
        /// the sprite in a field.
        /// </summary>
        static Sprite emptyPawnSprite { get { return ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/Characters/player"); } }
        static Sprite deadOverlay { get { return ResourcesLibrary.LoadSprite("ResourcesLib", "Sprites/UI/Icons/icon_skull"); } }
        static SSPrite healthWarningSprite = new SSPrite("Sprites/UI/Icons/notification_cross_icon");
        static SSPrite sanityWarningSprite = new SSPrite("Sprites/UI/Icons/notification_energy_icon");
        static SSPrite hungerWarningSprite = new SSPrite("Sprites/UI/Icons/notification_food_icon"); 
        static SSPrite stressWarningSprite = new SSPrite("Sprites/UI/Icons/notification_stress_icon");

        bool startInvoked;

        void Start()
        {
            startInvoked = true;
        }

        System.Collections.IEnumerator _awaitStart()
        {
            yield return new WaitForEndOfFrame();
            UpdateAvatar();
        }

        /// <summary>
        /// If this runs before Start on an active object, the redraw is postponed to the end of the
        /// frame through _awaitStart. An inactive object cannot run coroutines, so it redraws at
        /// once.
        /// </summary>
        public void UpdateAvatar()
        {
            if (!startInvoked)
            {
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(_awaitStart());
                    return;
                }
            }

            // Old perk icons and their hints are removed on every call, so the loop below always
            // builds new ones.
            foreach(var p in perks)
            {
                if (p == null) continue;
                if (ContextHintHelper.Instance != null) ContextHintHelper.Instance.RemoveHint(p.gameObject);
                Destroy(p.gameObject);
            }
            perks.Clear();

            if (target == null) 
            {
                Set(null, Color.white);
                return;
            }

            // With ignoreLock set, a pawn that is not unlocked is shown as a black silhouette on a
            // white background, and no weapon, perks or warnings are drawn.
            if(ignoreLock && !PawnUnlockersManager.IsPawnUnlocked(target.dataID))
            {
                Set(null, Color.black);
                if (background != null) background.color = Color.white;
                return;
            }

            // The tint runs from red at minimum health to white at maximum. With a range of 0 to
            // 100 and health 25, t is 0.25, which gives the colour (1, 0.25, 0.25, 1).
            Color avatarColor = Color.Lerp(new Color(1, 0, 0, 1), Color.white, Mathf.InverseLerp(target.health.minValue, target.health.maxValue, target.health.value));
            // A dead pawn gets the skull overlay at 15% alpha; every other health level hides the
            // overlay.
            if (target.health <= 0) Set(deadOverlay, avatarColor, deadOverlayColor);
            else if (target.health < target.health.maxValue / 3) Set(null, avatarColor);
            else if (target.health < target.health.maxValue / 2) Set(null, avatarColor);
            else Set(null, avatarColor);

            if(weapon != null)
            {
                var helper = target.GetWeaponHelper();
                weapon.sprite = helper.GetSprite();
            }

            // PERKS ///////////////////////////
            if(showPerks && target.perks != null)
            {
                // Icons are a fifth of the avatar width and run left to right from the bottom-left
                // corner. For width 100, each icon is 20 wide with 3 padding, so the centres sit
                // at x 11.5, 34.5 and 57.5, with y about 11.1.
                float iconSize = transform.rect.width / 5;
                float padding = iconSize * 0.15f; // 15%

                float delta = iconSize + padding;
                float current = delta / 2;
                float y = iconSize / 1.8f;

                for (int i = 0; i < target.perks.Length; ++i)
                {
                    if(perks.Count < target.perks.Length)
                    {
                        var go = new GameObject("_perk_");
                        var img = go.AddComponent<Image>();
                        var rt = (RectTransform)go.transform;
                        // Passing false keeps the local size and position set below. Moving the
                        // icon to last sibling draws it over the avatar images.
                        rt.transform.SetParent(transform, false);
                        rt.SetAsLastSibling();
                        rt.anchorMin = Vector2.zero;
                        rt.anchorMax = Vector2.zero;
                        rt.sizeDelta = new Vector2(iconSize, iconSize);
                        rt.anchoredPosition = new Vector2(current, y);

                        perks.Add(img);
                    }

                    var perk = perks[i];
                    perk.sprite = target.perks[i].sprite;

                    if (ContextHintHelper.Instance != null)
                        ContextHintHelper.Instance.SetHint(perk.gameObject, new ContextHintHelper.HintInfo(target.perks[i].name, target.perks[i].info));

                    current += delta;
                }
            }
            ////////////////////////////////////

            // WARINGS /////////////////////////
            if(showWarings)
            {
                // Clearing the old notifications and the slot counter makes every call place
                // warnings from the first position again.
                UIElementsNotifications.RemoveNotifications(transform);
                busyWarningsPositions = 0;

                if (target.health < target.health.maxValue / 2)
                {
                    var warn = AddPawnWarning(healthWarningSprite, Color.white);
                    // Like the perk hints, these calls check ContextHintHelper.Instance
                    // for null.
                    if (ContextHintHelper.Instance != null)
                    ContextHintHelper.Instance.SetHint(warn, new ContextHintHelper.HintInfo()
                        {
                            info = LocalizationManager.GetLText("hint_warning_health")
                        });

                }

                // Warnings claim slots in the order health, stress, hunger, so all three fit in
                // the three default positions.
                if (target.stress >= 30)
                {
                    var warn = AddPawnWarning(stressWarningSprite, Color.white);
                    if (ContextHintHelper.Instance != null)
                    ContextHintHelper.Instance.SetHint(warn, new ContextHintHelper.HintInfo()
                        {
                            info = LocalizationManager.GetLText("hint_warning_stress")
                        });
                }

                if (target.hunger == 0)
                {
                    var warn = AddPawnWarning(hungerWarningSprite, Color.white);
                    if (ContextHintHelper.Instance != null)
                    ContextHintHelper.Instance.SetHint(warn, new ContextHintHelper.HintInfo()
                        {
                            info = LocalizationManager.GetLText("hint_warning_hunger")
                        });
                }
            }
            ////////////////////////////////////
        }

        /// <summary>
        /// The avatar always shows the pawn's own sprite, or the empty-pawn sprite when there is no
        /// target. The sprite argument only drives the overlay. overlayColor defaults to
        /// transparent black and only matters when a sprite is passed.
        /// </summary>
        public void Set(Sprite sprite, Color avatarColor, Color overlayColor = default(Color))
        {
            avatar.sprite = target != null ? (Sprite)target.sprite : emptyPawnSprite;

            if (!ignoreColor)
            {
                avatar.color = avatarColor;
                if (background != null) background.color = avatarColor;
            }

            if (overlay != null)
            {
                if (sprite == null)
                {
                    overlay.enabled = false;
                    overlay.sprite = null;
                }
                else
                {
                    overlay.enabled = true;
                    overlay.color = overlayColor;
                    overlay.sprite = sprite;
                }
            }
        }

        /// <summary>
        /// Each call takes the next entry of pawnsWarningsPositions and advances
        /// busyWarningsPositions. More calls than entries since the last reset index past the end
        /// of the array and throw.
        /// </summary>
        public GameObject AddPawnWarning(Sprite sprite, Color color)
        {
            RDEBUG.ASSERT(busyWarningsPositions >= pawnsWarningsPositions.Length, "too many ui warnings for pawn avatar!");
            var pos = pawnsWarningsPositions[busyWarningsPositions++];
            return UIElementsNotifications.AddNotification(transform, new UIElementsNotifications.WarningTemplate(sprite, color, pos, notificationSize));
        }


    }
}
