/*
 * Base UI view on a CanvasGroup, shown and hidden by turning the group on or off and by reordering
 * siblings. Initialize must run first: it activates the object, stores the presenter, creates the
 * subscription container and hides any child help view. Present brings the view to the front and
 * may show first-run help. Reset disposes the subscriptions and can send the view to the back.
 * Update cycles selection through tabGameObjects on Tab and runs enterPressedCallback on Enter.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using ZALDELIA.DuskCityCompanion;
using UnityEngine.EventSystems;

namespace ZALDELIA
{
	[RequireComponent (typeof(CanvasGroup))]
	public class BaseView : MonoBehaviour
	{
		public BasePresenter presenter;

		public bool dontDisplayHelpAutomatically;

		protected List<GameObject> tabGameObjects;

		protected CompositeDisposable _subscriptions;
		protected UnityAction enterPressedCallback;

		public HelpView BaseHelpView {get;set;}

		public virtual void Initialize (BasePresenter inPresenter)
		{
			gameObject.SetActive(true);

			// Returns with the object already active but with no presenter, subscriptions or help
			// view set up.
			if (!inPresenter)
			{
				Debug.LogErrorFormat("BaseView.Initialize: inPresenter is null for: {0}", gameObject.GetScenePath());
				return;
			}

			presenter = inPresenter;

			_subscriptions = new CompositeDisposable();

			//Try to find HelpView in children avaiable as BaseHelpView
			BaseHelpView = GetComponentInChildren<HelpView>();

			if (BaseHelpView != null)
				BaseHelpView.CanvasGroup().TurnOff();
		}

		public virtual void Present()
		{
			this.CanvasGroup().TurnOn();

			// The last sibling draws on top of the other children of the same parent.
			transform.SetAsLastSibling();

			if (!dontDisplayHelpAutomatically)
				ShowHelpIfFirstRun();
		}

		public virtual void Refresh ()
		{
			Debug.LogWarning(string.Format("_ViewBase.Refresh not yet implemented for {0}", GetType()));
		}

		public virtual void Reset(bool hide = true)
		{
			// A disposed CompositeDisposable disposes anything added later, so Initialize must run
			// again before new subscriptions are kept.
			_subscriptions.Dispose();

			if (hide)
			{
				transform.SetAsFirstSibling();
				this.CanvasGroup().TurnOff();
			}
		}

		public virtual void ShowHelp()
		{
			if (BaseHelpView != null)
				BaseHelpView.Present();
		}

		public virtual void ShowHelpIfFirstRun()
		{
			if (BaseHelpView != null && BaseHelpView.NeedsFirstRun())
				BaseHelpView.Present();
		}

		private void Update()
		{
			// Tab moves selection to the next entry in tabGameObjects and wraps from last to
			// first. If nothing in the list is selected, it goes to the first entry. For example,
			// with three entries and index 2 selected, Tab selects index 0.
			if (Input.GetKeyUp((KeyCode.Tab)) && tabGameObjects != null && tabGameObjects.Count > 0)
			{
				if (EventSystem.current.currentSelectedGameObject == null || !tabGameObjects.Contains(EventSystem.current.currentSelectedGameObject))
				{
					EventSystem.current.SetSelectedGameObject(tabGameObjects[0]);
				}
				else if(EventSystem.current.currentSelectedGameObject != null && tabGameObjects.Contains(EventSystem.current.currentSelectedGameObject))
				{
					int tempIdx = tabGameObjects.IndexOf(EventSystem.current.currentSelectedGameObject);

					if (tempIdx == tabGameObjects.Count-1)
					{
						EventSystem.current.SetSelectedGameObject(tabGameObjects[0]);
					}
					else
					{
						EventSystem.current.SetSelectedGameObject(tabGameObjects[tempIdx+1]);
					}
				}
			}
			else if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
			{
				if (enterPressedCallback != null)
					enterPressedCallback();
			}
		}
	}
}
