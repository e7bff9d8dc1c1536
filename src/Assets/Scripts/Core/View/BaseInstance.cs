/*
 * Base for pooled objects: Return sends the object back through the Pooler that made it.
 */
using UnityEngine;

namespace ZALDELIA
{
	public class BaseInstance : MonoBehaviour
	{
		public Pooler pooler;

		public void Return()
		{
			pooler.Recycle(this);
		}

		public virtual void Reset()
		{
		}
	}
}
