/*
 * Base presenter component that requires a CanvasGroup; InitializeViews does nothing unless
 * overridden.
 */
using UnityEngine;

namespace ZALDELIA
{
	[RequireComponent (typeof(CanvasGroup))]
	public class BasePresenter : MonoBehaviour
	{
		public virtual void InitializeViews()
		{
		}
	}
}
