/*
 * Shows one pawn's details and both sides' group conditions in a text battle window, and switches
 * the window between interaction modes. Setup fills the avatar and info text from a
 * BattlepawnController and points the two condition widgets at the scenario's groups. SetMode ends
 * the old mode before starting the new one. The lock mode disables every button while it is active
 * and re-enables them when it ends, and Show always switches to the active mode, which itself does
 * nothing.
 */
using Refugees.Common.Abstract;
using Refugees.Game.TextBattle;
using Refugees.UI;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Refugees.Game.UI {
    public class UITextBattleActiveMode : UISceneMode<UITextBattle> {
        public UITextBattleActiveMode() {
        }

        public override void Begin() {
        }

        public override void End() {
        }

        public override void Update() {
        }
    }

    public class UITextBattleLockMode : UISceneMode<UITextBattle> {
        public UITextBattleLockMode() {
        }

        /// <summary>
        /// Relies on target being assigned first; SetMode sets it before calling Begin.
        /// </summary>
        public override void Begin() {
            for (int i = 0; i < target.buttons.Length; i++) {
                target.buttons[i].interactable = false;
            }
        }

        /// <summary>
        /// Runs before SetMode clears target, so the same buttons disabled in Begin are re-enabled
        /// here; replacing the lock mode with any other mode unlocks them.
        /// </summary>
        public override void End() {
            for (int i = 0; i < target.buttons.Length; i++) {
                target.buttons[i].interactable = true;
            }
        }

        public override void Update() {
        }
    }

    /// <summary>
    /// Class for visual representation of battle.
    /// </summary>
    public class UITextBattle : UIActionWindow, UIScene<UITextBattle>, IWindow {
        public Image avatar;
        public UIText pawnInfo;
        private UISceneMode<UITextBattle> mode;
        private Action onShow;
        public UIGroupCondition conditionA;
        public UIGroupCondition conditionB;

        [NonSerialized]
        public ScenarioRunner runner;

        public class ActionItem {
            public ActionItem() {
            }

        }

        public void BindOnHide(Action action) {
        }

        public void BindOnShow(Action action) {
            onShow += action;
        }

        public void Setup(BattlepawnController controller, ScenarioRunner runner, IQuery<int> callback) {
            if (pawnInfo != null && controller != null && controller.pawn != null) {
                avatar.sprite = controller.pawn.sprite;
                StringBuilder builder = new StringBuilder();
                // The name carries its own \n plus AppendLine's line break, which leaves a blank
                // line between the name and the stats.
                builder.AppendLine(string.Format("{0}\n", controller.pawn.name));
                builder.AppendLine(string.Format("health {0}/{1}", controller.pawn.health.value,
                    controller.pawn.health.maxValue));
                builder.AppendLine(string.Format("weapon : {0}", controller.pawn.GetWeaponHelper().item.name));

                pawnInfo.text = builder.ToString();
            }
            if (conditionA != null) {
                // Uses the runner passed in, not the runner field; each condition widget reads its
                // group from this scenario when UpdateInfo runs.
                conditionA.target = runner.scenario.groupA;
                conditionA.UpdateInfo();
            }
            if (conditionB != null) {
                conditionB.target = runner.scenario.groupB;
                conditionB.UpdateInfo();
            }
        }

        protected override void OnSetupButton(UIButton btn, OptionNode option) {
            base.OnSetupButton(btn, option);
            if (option != null) {
                // The hint's availability check is a lambda, so it reads btn.interactable each
                // time it is asked; buttons disabled by the lock mode are reported as unavailable
                // without registering the hint again.
                ContextHintHelper.Instance.SetHint(
                    btn.gameObject,
                    new ContextHintHelper.HintInfo(
                        option.name,
                        option.info,
                        ( ) => btn.interactable,
                        null));
            }
        }

        public void Hide() {
        }

        public void Show() {
            // A new active mode replaces whatever mode was set, which ends a lock mode and so
            // re-enables the buttons before the onShow listeners run.
            SetMode(new UITextBattleActiveMode());
            if (onShow != null)
                onShow();
        }

        public void SetMode(UISceneMode<UITextBattle> mode) {
            if (this.mode != null) {
                this.mode.End();
                // The old mode is detached only after End, so its End can still reach this window.
                this.mode.target = null;
            }
            this.mode = mode;
            if (this.mode != null) {
                this.mode.target = this;
                this.mode.Begin();
            }

        }
    }
}
