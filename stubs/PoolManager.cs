// Stand-in for PathologicalGames PoolManager: Pools[name] (made on first use), Spawn that reuses a despawned
// instance or instantiates the prefab, and Despawn after a delay (OnDespawned, then deactivated and kept).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> Created = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get
            {
                SpawnPool pool;
                if (!Created.TryGetValue(poolName, out pool) || !pool)
                    Created[poolName] = pool = new GameObject(poolName).AddComponent<SpawnPool>();
                return pool;
            }
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        readonly List<Transform> Instances = new List<Transform>();
        readonly Dictionary<Transform, GameObject> Prefabs = new Dictionary<Transform, GameObject>();

        /// <summary>
        /// Sends no OnSpawned message to the spawned instance, unlike PoolManager, which broadcasts
        /// one on each spawn.
        /// </summary>
        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            Transform instance = Instances.Find(t => t && !t.gameObject.activeSelf && Prefabs[t] == prefab);
            if (instance == null)
            {
                instance = Instantiate(prefab, pos, rot).transform;
                instance.SetParent(transform);
                Instances.Add(instance);
                Prefabs[instance] = prefab;
                return instance;
            }
            instance.position = pos;
            instance.rotation = rot;
            instance.gameObject.SetActive(true);
            return instance;
        }

        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnAfter(instance, seconds));
        }

        IEnumerator DespawnAfter(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (instance && instance.gameObject.activeSelf)
            {
                instance.gameObject.BroadcastMessage("OnDespawned");
                instance.gameObject.SetActive(false);
            }
        }
    }
}
