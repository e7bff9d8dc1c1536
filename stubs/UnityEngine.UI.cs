// Stand-in for Unity's UI (UnityEngine.UI, CanvasGroup, RectTransformUtility): components that keep plain values.
// Not Unity: nothing is drawn and no layout is computed.
using UnityEngine.Events;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera camera, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        // The Image on the same object that the scene sets as its target graphic.
        public Image image => GetComponent<Image>() ?? gameObject.AddComponent<Image>();
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent { }
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 velocity;
    }

    public class Mask : MonoBehaviour { }

    public class HorizontalLayoutGroup : MonoBehaviour { }

    public static class LayoutRebuilder
    {
        // No layout is computed here.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace TMPro
{
    // Stand-in for TextMesh Pro's text and input field: the text as plain data, nothing drawn.
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = string.Empty;

        public void ForceMeshUpdate() { }
    }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text = string.Empty;
        public UnityEvent<string> onSubmit = new UnityEvent<string>();
        public UnityEvent<string> onDeselect = new UnityEvent<string>();
    }
}
