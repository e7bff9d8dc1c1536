/*
 * Keeps named pools of reusable BaseInstance components under one manager object. GetPooler makes
 * a pool child the first time a name is asked for. Pop hands back a recycled instance of the asked
 * type or makes a new one. Recycle resets an instance, deactivates it and reparents it under its
 * pool for the next Pop.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALDELIA
{
	public class PoolManager : MonoBehaviour
	{
		private static PoolManager _instance;
		public static PoolManager I { get { return _instance; } }

		private Dictionary<string, Pooler> _poolers = new Dictionary<string, Pooler>();

		public void Awake()
		{
			if (_instance == null)
			{
				_instance = this;
			}
		}

		public Pooler GetPooler(string poolName)
		{
			Pooler pooler;
			// Names are case-sensitive dictionary keys; the pool object is parented without
			// keeping its world position.
			if (!_poolers.TryGetValue(poolName, out pooler))
			{
				GameObject poolGO = new GameObject(poolName);
				poolGO.transform.SetParent(transform, false);
				pooler = poolGO.AddComponent<Pooler>();
				_poolers[poolName] = pooler;
			}
			return pooler;
		}

		public void Recycle(BaseInstance instance)
		{
			instance.Return();
		}
	}

	public class Pooler : MonoBehaviour
	{
		private List<BaseInstance> _pooled = new List<BaseInstance>();
		private int _made;

		// There are no prefabs: a new instance's Awake finds its children in the scene.
		public T Pop<T>() where T : BaseInstance
		{
			// OfType lets one pool hold several types and hand back only a T; a reused instance
			// stays under the pool object until the caller reparents it, while a new one starts at
			// the scene root.
			T instance = _pooled.OfType<T>().FirstOrDefault();
			if (instance != null)
			{
				_pooled.Remove(instance);
				instance.gameObject.SetActive(true);
				return instance;
			}

			_made++;
			instance = new GameObject(string.Format("{0} {1}", name, _made)).AddComponent<T>();
			instance.pooler = this;
			return instance;
		}

		public void Recycle(BaseInstance instance)
		{
			instance.Reset();
			instance.gameObject.SetActive(false);
			instance.transform.SetParent(transform, false);
			_pooled.Add(instance);
		}
	}
}
