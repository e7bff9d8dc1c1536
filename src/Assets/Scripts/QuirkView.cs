/*
 * Shows the current quirk from AppManager.I.QuirkData as a title card with either an extra skill
 * or a rule. Present redraws the card, and Reset clears the data and the texts. The change button
 * makes the character's quirk slot the current target and opens the quirk list screen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static ZALDELIA.DuskCityCompanion.ExtensionMethods;

namespace ZALDELIA.DuskCityCompanion
{
    // ui element for viewing the quirk/skill instance
    public class QuirkView : BaseView
    {
        public TextMeshProUGUI topText;
        public TextMeshProUGUI ruleText;
        public TextMeshProUGUI skillValueText;
        public Button changeButton;

        public void Awake()
        {
            topText = transform.Find("Top Text").GetComponent<TextMeshProUGUI>();
            ruleText = transform.Find("Rule Text").GetComponent<TextMeshProUGUI>();
            skillValueText = transform.Find("Skill Value Text").GetComponent<TextMeshProUGUI>();
            changeButton = transform.Find("Change Button").GetComponent<Button>();

            changeButton.onClick.SetListener(() =>
            {
                // The target slot is set before the list screen is presented.
                AppManager.I.CurrentQuirkCD = AppManager.I.CharacterData.quirkIdCD;
                GeneralPresenter.I.PresentQuirkListScreen();
            });
        }

        public override void Present()
        {
            base.Present();

            UpdateDisplay();
        }

        public override void Reset(bool hide = true)
        {
            AppManager.I.QuirkData = null;
            topText.text = string.Empty;
            ruleText.text = string.Empty;
            skillValueText.text = string.Empty;

            base.Reset(hide);
        }

        public void UpdateDisplay()
        {
            if (gameObject.activeInHierarchy)
            {
                if (AppManager.I.QuirkData == null) return;

                // The second line uses rich-text tags to reduce the size and switch to the body
                // font for the flavor text.
                topText.text = $"{AppManager.I.QuirkData.displayName}\r\n<size=-26><font=\"font body SDF\">{AppManager.I.QuirkData.flavorText}";

                // A non-empty skill value selects the extra-skill layout and shows the value text.
                // Otherwise the value text is hidden, and the rule name and rule text fill the
                // rule area.
                if (!string.IsNullOrEmpty(AppManager.I.QuirkData.skillValue))
                {
                    skillValueText.gameObject.SetActive(true);
                    ruleText.text = $"Extra Skill\r\n<size=-4><font=\"font body SDF\">{AppManager.I.QuirkData.skillName}";
                    skillValueText.text = AppManager.I.QuirkData.skillValue;
                }
                else
                {
                    skillValueText.gameObject.SetActive(false);
                    ruleText.text = $"{AppManager.I.QuirkData.ruleName}\r\n<size=-4><font=\"font body SDF\">{AppManager.I.QuirkData.ruleText}";
                }
            }
        }
    }
}
