/*
 * The first instance to wake becomes the shared I; its Start coroutine sets startupComplete at
 * once unless a subclass overrides it.
 */
using System.Collections;
using UnityEngine;

namespace ZALDELIA
{
	public class BaseAppManager : MonoBehaviour
	{
		private static BaseAppManager _instance;
		public static BaseAppManager I { get { return _instance; } }

		public string canvasRootPath;
		public bool startupComplete;

		public void Awake()
		{
			if (_instance == null)
			{
				_instance = this;
			}
		}

		public virtual IEnumerator Start()
		{
			startupComplete = true;
			yield break;
		}
	}
}
