/*
 * Pooled row that shows one quirk and, when pressed, hands it to the quirk field stored in
 * AppManager.CurrentQuirkCD. GetQuirkListInstance fills the texts from a QuirkDataModel. The click
 * handler is bound once in Awake and reads the stored model at click time. Reset empties all three
 * texts before the base reset.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZALDELIA.DuskCityCompanion
{
    public class QuirkListInstance : BaseInstance
    {
        private QuirkDataModel _quirkData;

        public Button selectButton;
        public TextMeshProUGUI topText;
        public TextMeshProUGUI ruleText;
        public TextMeshProUGUI skillValueText;

        public void Awake()
        {
            selectButton = transform.Find("Background Image").GetComponent<Button>();
            topText = transform.Find("Top Text").GetComponent<TextMeshProUGUI>();
            ruleText = transform.Find("Rule Text").GetComponent<TextMeshProUGUI>();
            skillValueText = transform.Find("Skill Value Text").GetComponent<TextMeshProUGUI>();

            selectButton.onClick.SetListener(() =>
            {
                // A click does nothing unless CurrentQuirkCD is set. After storing the quirk id
                // and navigating back it is cleared, so further presses are ignored until it is
                // set again.
                if (AppManager.I.CurrentQuirkCD != null)
                {
                    AppManager.I.QuirkData = _quirkData;
                    AppManager.I.CurrentQuirkCD.UpdateStringValue(_quirkData.id);
                    ViewStackManager.I.NavigateBack();
                    AppManager.I.CurrentQuirkCD = null;
                }
            });
        }

        public static QuirkListInstance GetQuirkListInstance(RectTransform parent,
                                                             QuirkDataModel quirkData)
        {
            QuirkListInstance li = PoolManager.I.GetPooler("Quirk List").Pop<QuirkListInstance>();
            li._quirkData = quirkData;
            li.RectTransform().SetParent(parent, false);

            // TextMeshPro rich text puts the name on the first line and the flavor text below in a
            // smaller body font.
            li.topText.text = $"{li._quirkData.displayName}\r\n<size=-26><font=\"font body SDF\">{li._quirkData.flavorText}";

            // A non-empty skillValue switches to the "Extra Skill" layout with the value shown.
            // Otherwise the value text is hidden and the rule name and text are shown.
            if (!string.IsNullOrEmpty(li._quirkData.skillValue))
            {
                li.skillValueText.gameObject.SetActive(true);
                li.ruleText.text = $"Extra Skill\r\n<size=-4><font=\"font body SDF\">{li._quirkData.skillName}";
                li.skillValueText.text = li._quirkData.skillValue;
            } 
            else
            {
                li.skillValueText.gameObject.SetActive(false);
                li.ruleText.text = $"{li._quirkData.ruleName}\r\n<size=-4><font=\"font body SDF\">{li._quirkData.ruleText}";
            }

            return li;
        }

        public override void Reset()
        {
            topText.text = string.Empty;
            ruleText.text = string.Empty;
            skillValueText.text = string.Empty;
            base.Reset();
        }
    }
}
