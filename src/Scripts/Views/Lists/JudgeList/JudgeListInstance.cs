/*
 * Pooled list row with one select button; GetJudgeListInstance pops a row from the "Judge List"
 * pool, parents it under the given RectTransform and wires the button to the caller's action.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZALDELIA.DuskCityCompanion
{
    public class JudgeListInstance : BaseInstance
    {
        public Button selectButton;

        public void Awake()
        {
            selectButton = transform.Find("Select Button").GetComponent<Button>();
        }

        public static JudgeListInstance GetJudgeListInstance(RectTransform parent,
                                                             System.Action<object[]> action)
        {
            JudgeListInstance li = PoolManager.I.GetPooler("Judge List").Pop<JudgeListInstance>();

            // Passing false keeps the row's local layout values instead of preserving its world
            // position.
            li.RectTransform().SetParent(parent, false);

            // The action always receives null, never an argument array.
            li.selectButton.onClick.SetListener(() =>
            {
                action(null);
            });
            return li;
        }
    }
}
