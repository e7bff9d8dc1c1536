/*
 * A pooled Placeholder from the "Placeholder" pool; Show and Hide change only its CanvasGroup's
 * alpha, and ResetSelf clears expanded and returns it to the pool.
 */
using UnityEngine;
using ZALDELIA.DuskCityCompanion;

namespace ZALDELIA
{
	public class Placeholder : BaseInstance
	{
		public bool expanded;

		public static Placeholder GetPlaceholderInstance()
		{
			return PoolManager.I.GetPooler("Placeholder").Pop<Placeholder>();
		}

		public void Show()
		{
			this.CanvasGroup().alpha = 1f;
		}

		public void Hide()
		{
			this.CanvasGroup().Hide();
		}

		public void ResetSelf()
		{
			expanded = false;
			Return();
		}
	}
}
