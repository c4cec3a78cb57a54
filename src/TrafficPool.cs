using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of traffic car visuals. An agent coming into view takes an instance of its sub part and
/// gives it back when it leaves view. A free visual is reused at once; a new one is made by
/// LoadOnce, one a frame, so the instance reports Loaded a little later.
/// </summary>
public class TrafficPool : MonoBehaviour
{
    public class Pool
    {
        public class Instance
        {
            internal Pool pool;
            internal TrafficAgentSubPart data;
            internal bool released;
            Transform parent;

            public bool Loaded { get { return data != null; } }
            public TrafficAgentSubPart Data { get { return data; } }

            public void AttachTo(Transform parent)
            {
                this.parent = parent;
                if (data)
                    Attach();
            }

            internal void Attach()
            {
                data.transform.parent = parent;
                data.transform.localPosition = Vector3.zero;
                data.transform.localRotation = Quaternion.identity;
                data.gameObject.SetActive(true);
            }
        }

        internal TrafficAgentSubPart prefab;
        internal Stack<TrafficAgentSubPart> free = new Stack<TrafficAgentSubPart>();
    }

    static TrafficPool instance;

    Dictionary<TrafficAgentSubPart, Pool> pools = new Dictionary<TrafficAgentSubPart, Pool>();
    Queue<Pool.Instance> toLoad = new Queue<Pool.Instance>();

    public static bool Exist { get { return instance != null; } }

    public static TrafficPool Instance
    {
        get
        {
            if (instance == null)
                instance = new GameObject("TrafficPool").AddComponent<TrafficPool>();
            return instance;
        }
    }

    public bool IsActive { get { return isActiveAndEnabled; } }

    public Pool.Instance GetInstance(TrafficAgentSubPart prefab)
    {
        Pool pool;
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new Pool { prefab = prefab };
            pools[prefab] = pool;
        }
        var result = new Pool.Instance { pool = pool };
        if (pool.free.Count > 0)
            result.data = pool.free.Pop();
        else
            toLoad.Enqueue(result);
        return result;
    }

    public void ReleaseInstance(Pool.Instance inst)
    {
        inst.released = true;
        if (inst.data == null)
            return;
        inst.data.gameObject.SetActive(false);
        inst.data.transform.parent = transform;
        inst.pool.free.Push(inst.data);
        inst.data = null;
    }

    /// <summary>
    /// Makes the visual of the next waiting instance; false when none is waiting.
    /// </summary>
    public bool LoadOnce()
    {
        while (toLoad.Count > 0)
        {
            var inst = toLoad.Dequeue();
            if (inst.released)
                continue;
            inst.data = Instantiate(inst.pool.prefab.gameObject).GetComponent<TrafficAgentSubPart>();
            inst.Attach();
            return true;
        }
        return false;
    }

    void Update()
    {
        LoadOnce();
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
