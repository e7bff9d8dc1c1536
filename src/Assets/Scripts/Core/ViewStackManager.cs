/*
 * Keeps the open views as a stack of entries, each holding its presenter and its present and hide
 * callbacks; the top entry is the current view. AddToViewStackAndShow pushes and presents an
 * entry, hiding the old top first when asked. NavigateBack hides and pops the top and presents the
 * entry below; it does nothing on an empty stack or when the top entry is a root. The callbacks
 * are always given null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALDELIA
{
	public class ViewStackEntry
	{
		public int typeId;
		public BasePresenter presenter;
		public Action<object[]> present;
		public Action<object[]> hide;
		public bool isRoot;
	}

	public class ViewStackManager : MonoBehaviour
	{
		private static ViewStackManager _instance;
		public static ViewStackManager I { get { return _instance; } }

		public Stack<ViewStackEntry> ViewStack { get; private set; }

		public HelpView CurrentHelpView { get; set; }

		public void Awake()
		{
			if (_instance == null)
			{
				_instance = this;
			}

			ViewStack = new Stack<ViewStackEntry>();
		}

		public void AddToViewStackAndShow(int typeId, BasePresenter presenter, Action<object[]> present, Action<object[]> hide, bool hidePrevious = false, bool isRoot = false)
		{
			if (hidePrevious && ViewStack.Count > 0)
			{
				ViewStack.Peek().hide(null);
			}

			ViewStackEntry entry = new ViewStackEntry { typeId = typeId, presenter = presenter, present = present, hide = hide, isRoot = isRoot };
			ViewStack.Push(entry);
			entry.present(null);
		}

		public void NavigateBack()
		{
			if (ViewStack.Count == 0 || ViewStack.Peek().isRoot)
			{
				return;
			}

			ViewStack.Pop().hide(null);

			if (ViewStack.Count > 0)
			{
				ViewStack.Peek().present(null);
			}
		}
	}
}
