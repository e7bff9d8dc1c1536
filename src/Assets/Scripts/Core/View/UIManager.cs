/*
 * Holds the shared UIManager, set by the first instance to wake, with a UI size value and a list
 * of helpers that each take a size.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZALDELIA
{
	public interface IUIHelper
	{
		void SetSize(int size);
	}

	public class UIManager : MonoBehaviour
	{
		private static UIManager _instance;
		public static UIManager I { get { return _instance; } }

		public List<IUIHelper> uiHelpers = new List<IUIHelper>();
		public int uiSize;

		public void Awake()
		{
			if (_instance == null)
			{
				_instance = this;
			}
		}
	}
}
