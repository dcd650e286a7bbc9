// Stand-in for PoolManager (PathologicalGames): a pool that spawns clones of prefabs under its
// own transform and reuses the ones that were despawned.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        readonly List<Transform> spawned = new List<Transform>();
        readonly List<Transform> despawned = new List<Transform>();
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();

        public int Count
        {
            get { return spawned.Count; }
        }

        public Transform Spawn(GameObject prefab)
        {
            return Spawn(prefab.transform);
        }

        public Transform Spawn(Transform prefab)
        {
            despawned.RemoveAll(t => t == null);
            Transform instance = despawned.Find(t => prefabOf[t] == prefab);
            if (instance != null)
            {
                despawned.Remove(instance);
            }
            else
            {
                instance = Object.Instantiate(prefab);
                prefabOf[instance] = prefab;
            }
            instance.SetParent(transform);
            instance.gameObject.SetActive(true);
            spawned.Add(instance);
            return instance;
        }

        // Every spawned instance is deactivated and put back under the pool.
        public void DespawnAll()
        {
            foreach (Transform instance in spawned)
            {
                if (instance != null)
                {
                    instance.gameObject.SetActive(false);
                    instance.SetParent(transform);
                    despawned.Add(instance);
                }
            }
            spawned.Clear();
        }
    }
}
