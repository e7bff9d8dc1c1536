/*
 * Scroll list view that tracks which direct children of the "Contents null" transform lie inside a
 * vertical screen band, and shows or hides Placeholder entries as they enter or leave it. Awake
 * caches the ScrollRect and the content transform. While the canvas group is shown, each Update
 * compares the current visible set with the previous frame's _oldShown, toggles expanded
 * placeholders, and rebuilds the layout only when something changed. Reset resets and clears the
 * placeholders before the base reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using ZALDELIA.DuskCityCompanion;
using UnityEngine.UI;
using System.Linq;

namespace ZALDELIA
{
	[RequireComponent (typeof(Image))]
	[RequireComponent (typeof(Mask))]
	[RequireComponent (typeof(ScrollRect))]
	public class BaseListView : BaseView
	{
		/// <summary>
		/// Screen-pixel offsets used by IsVisibleInScroll; with the defaults on a 1080-pixel-high
		/// screen, y must lie between -400 and 1480, so entries just off screen still count as
		/// visible.
		/// </summary>
		public float minViewY = -400f;
		public float maxViewY = 400f;
		public float padding = 20f;
		public float maxMillisecods = 16.6f;

		public bool useWaitingOverlay;

		public GameObject waitingGO;

		public bool Populated { get; protected set; }

		protected ScrollRect _contentsScrollRect;
		protected RectTransform _contentsNull;

		protected string _entryKey;
		protected object _entryArg;
		protected UnityAction _entryAction;

		protected List<Placeholder> _placeholders;

		/// <summary>
		/// Transforms that were visible last frame; Update compares the new visible set against
		/// this.
		/// </summary>
		protected List<Transform> _oldShown;

		protected void Awake()
		{
			_contentsScrollRect = GetComponent<ScrollRect>();
			// A child named exactly "Contents null" must exist, or Awake throws a
			// NullReferenceException.
			_contentsNull = transform.Find("Contents null").GetComponent<RectTransform>();

			_oldShown = new List<Transform>();

			if (useWaitingOverlay && waitingGO == null)
				Debug.LogError("BaseListView is missing waitingGO");
		}

		public void InitializeListView(BasePresenter presenter, object dataSource, string entryKey, object entryArg, UnityAction entryAction)
		{

		}

		public void AsyncPopulate()
		{
			StartCoroutine(CRAsyncPopulate());
		}

		private IEnumerator CRAsyncPopulate()
		{
			yield return null;
		}

		public override void Reset(bool hide = false)
		{
			Populated = false;

			if (_placeholders != null)
			{
				foreach (Placeholder tempPH in _placeholders)
				{
					tempPH.ResetSelf();
				}
					
				_placeholders.Clear();
			}

			base.Reset(hide);
		}

		protected void CreateEntryPlaceholder(string poolKey)
		{
			Placeholder tempPH = Placeholder.GetPlaceholderInstance();
			_placeholders.Add(tempPH);

			// A visible new entry is recorded in _oldShown, so the next Update treats it as
			// already shown.
			if (IsVisibleInScroll(tempPH.RectTransform()))
			{
				_oldShown.Add(tempPH.RectTransform());
				tempPH.Show();
			}
			else
			{
				tempPH.Hide();
			}
		}


		protected void Update()
		{
			if (!this.CanvasGroup().IsShown())
				return;

			List<Transform> newShown = new List<Transform>();

			// Iterating a Transform yields only its direct children.
			foreach (Transform tempChild in _contentsNull)
			{
				if (IsVisibleInScroll(tempChild))
				{
					newShown.Add(tempChild);
				}
			}

			bool changed = false;

			foreach (Transform tempChild in newShown)
			{
				Placeholder tempPH = tempChild.GetComponent<Placeholder>();

				if (tempPH == null)
					continue;

				// Only expanded placeholders are toggled, and children without a Placeholder are
				// skipped.
				if (!tempPH.expanded)
					continue;

				tempPH.Show();
				changed = true;
			}

			// Hides expanded placeholders that were visible last frame but are not visible now.
			foreach (Transform tempChild in _oldShown.Where(t=>t.GetComponent<Placeholder>() != null).Except(newShown))
			{
				if (!tempChild.GetComponent<Placeholder>().expanded)
					continue;

				tempChild.GetComponent<Placeholder>().Hide();
				changed = true;
			}

			_oldShown = newShown;

			if (changed)
			{
				// Recomputes the content layout in this frame, rather than at the next canvas
				// update.
				LayoutRebuilder.ForceRebuildLayoutImmediate(_contentsNull);
			}
		}

		protected bool IsVisibleInScroll(Transform child)
		{
			// A null camera converts for a screen-space overlay, and only the vertical position is
			// checked.
			float tempYScreen = RectTransformUtility.WorldToScreenPoint(null, child.position).y;
			return (tempYScreen > minViewY) && (tempYScreen < Screen.height + maxViewY);
		}
	}
}
