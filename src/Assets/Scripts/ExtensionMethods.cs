/*
 * Extension helpers shared by the views: getting or adding a CanvasGroup or RectTransform, showing
 * and hiding canvas groups, setting RectTransform offsets, and string helpers for scene paths,
 * trimmed text and platform-specific help text. Groups can be hidden in two strengths: TurnOff
 * deactivates the object and cuts input, while Hide only makes it transparent.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

namespace ZALDELIA.DuskCityCompanion
{
	public static class ExtensionMethods
	{
		/// <summary>
		/// RemoveAllListeners drops only listeners added in code, so listeners set in the inspector
		/// still fire beside the new one.
		/// </summary>
		public static void SetListener(this UnityEvent unityEvent, UnityAction call)
		{
			unityEvent.RemoveAllListeners();
			unityEvent.AddListener(call);
		}

		public static UnityEngine.CanvasGroup CanvasGroup(this Component component)
		{
			return GetOrAddComponent<UnityEngine.CanvasGroup>(component.gameObject);
		}

		public static UnityEngine.RectTransform RectTransform(this Component component)
		{
			return GetOrAddComponent<UnityEngine.RectTransform>(component.gameObject);
		}

		public static UnityEngine.RectTransform RectTransform(this GameObject gameObject)
		{
			return GetOrAddComponent<UnityEngine.RectTransform>(gameObject);
		}

		private static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
		{
			T component = gameObject.GetComponent<T>();
			return component != null ? component : gameObject.AddComponent<T>();
		}

		// A hidden view is inactive: its OnEnable and OnDisable subscriptions follow it.
		public static void TurnOn(this UnityEngine.CanvasGroup canvasGroup)
		{
			canvasGroup.gameObject.SetActive(true);
			canvasGroup.alpha = 1f;
			canvasGroup.SetInteractible(true);
		}

		public static void TurnOff(this UnityEngine.CanvasGroup canvasGroup)
		{
			canvasGroup.alpha = 0f;
			canvasGroup.SetInteractible(false);
			canvasGroup.gameObject.SetActive(false);
		}

		public static bool IsShown(this UnityEngine.CanvasGroup canvasGroup)
		{
			// After Hide the object is still active but its alpha is 0, so this returns false even
			// though the group may still be interactable and block raycasts.
			return canvasGroup.gameObject.activeInHierarchy && canvasGroup.alpha > 0f;
		}

		public static void Hide(this UnityEngine.CanvasGroup canvasGroup)
		{
			canvasGroup.alpha = 0f;
		}

		public static void SetInteractible(this UnityEngine.CanvasGroup canvasGroup, bool value)
		{
			canvasGroup.interactable = value;
			canvasGroup.blocksRaycasts = value;
		}

		public static string GetScenePath(this GameObject gameObject)
		{
			string path = gameObject.name;
			for (Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
			{
				path = parent.name + "/" + path;
			}
			return path;
		}

		public static string LimitWithElipsesBeginning(this string text, int length)
		{
			if (text.Length <= length)
			{
				return text;
			}
			// Keeps the last length characters and prefixes "...", so the result is length + 3
			// long: ("abcdefgh", 5) gives "...defgh"; a negative length makes Substring throw.
			return "..." + text.Substring(text.Length - length);
		}

		// Help text such as "[Click|Tap] to go on" keeps the first choice on desktop players, the second on mobile ones.
		public static string PlatformMessageParse(this string text)
		{
			bool mobile = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
			// Group 1 excludes ] and |, while group 2 excludes only ], so "[a|b|c]" gives "a" on
			// desktop and "b|c" on mobile; brackets without a | are left as written.
			return Regex.Replace(text, @"\[([^\]|]*)\|([^\]]*)\]", match => match.Groups[mobile ? 2 : 1].Value);
		}

		public static void SetHeight(this UnityEngine.RectTransform rectTransform, float height)
		{
			// sizeDelta.y equals the height only when the vertical anchors meet; with stretched
			// anchors it is the amount added to the anchored span.
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
		}

		public static void SetTopOffset(this UnityEngine.RectTransform rectTransform, float top)
		{
			// offsetMax.y is measured upward from the top anchor, so it is negated: top 10 gives
			// -10 and moves the edge 10 units down.
			rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, -top);
		}

		public static void SetBottomOffset(this UnityEngine.RectTransform rectTransform, float bottom)
		{
			rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, bottom);
		}

		public static void SetLeftOffset(this UnityEngine.RectTransform rectTransform, float left)
		{
			rectTransform.offsetMin = new Vector2(left, rectTransform.offsetMin.y);
		}

		public static void SetRightOffset(this UnityEngine.RectTransform rectTransform, float right)
		{
			rectTransform.offsetMax = new Vector2(-right, rectTransform.offsetMax.y);
		}
	}
}
