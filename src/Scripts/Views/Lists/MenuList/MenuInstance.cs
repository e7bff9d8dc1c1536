/*
 * Pooled menu row that shows a label and runs a caller-supplied action when pressed. Awake caches
 * the child button and text by name. GetMenuInstance pops a row from the "Menu Item" pool, parents
 * it, sets the label, binds the action and sets whether the row accepts input.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZALDELIA.DuskCityCompanion
{
    public class MenuInstance : BaseInstance
    {
        public Button button;
        public TextMeshProUGUI text;

        public void Awake()
        {
            button = transform.Find("Button").GetComponent<Button>();
            text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        }

        public static MenuInstance GetMenuInstance(RectTransform parent,
                                                     string text,
                                                     System.Action<object[]> action,
                                                     object[] args = null,
                                                     bool enableInteraction = true)
        {
            MenuInstance li = PoolManager.I.GetPooler("Menu Item").Pop<MenuInstance>();
            li.RectTransform().SetParent(parent, false);
            li.text.text = text;

            li.button.onClick.SetListener(() =>
            {
                // The lambda captures args, so every click passes that same array, which is null
                // by default.
                action(args);
            });

            // A false enableInteraction shows the row but makes it non-interactive through its
            // CanvasGroup.
            li.CanvasGroup().SetInteractible(enableInteraction);
            return li;
        }
    }
}
