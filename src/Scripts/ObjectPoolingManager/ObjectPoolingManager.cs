/*
 * Keeps one reusable-instance pool per prefab so that effects can be reused instead of
 * instantiated on every request. A request for a prefab looks up or creates that prefab's pool,
 * which hands back the first idle instance, or rebuilds a destroyed entry, or instantiates a new
 * one. The chosen instance is then positioned, optionally made to follow a transform, reset and
 * played. When a screen transition reaches its black screen, every pooled object under this
 * manager is destroyed and all pool lists are emptied.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ObjectPoolingManager : PersistentSingleton<ObjectPoolingManager>
{
    /// <summary>
    /// Holds the instances of one prefab, each parented under poolParent; node order matters
    /// because requests scan from the front and trimming keeps only the leading persistentObjects
    /// entries.
    /// </summary>
    private class VFXPool
    {
        /// <summary>
        /// Wraps one pooled instance and caches its IReusable and FollowTransform lookups until the
        /// instance is swapped.
        /// </summary>
        public class VFXPoolNode
        {
            public Transform transform;

            private IReusable _reusable;
            /// <summary>
            /// Searches the children, including inactive ones, only once and keeps the result; a
            /// destroyed component stays cached, so callers also test Equals(null).
            /// </summary>
            public IReusable Reusable
            {
                get
                {
                    if (_reusable != null)
                        return _reusable;

                    if (transform == null)
                        return null;

                    _reusable = transform.GetComponentInChildren<IReusable>(true);
                    return _reusable;
                }
            }

            private FollowTransform _follow;
            /// <summary>
            /// Fetches or adds a FollowTransform on the instance root, so only the first call can
            /// add a component.
            /// </summary>
            public FollowTransform Follower
            {
                get
                {
                    if (_follow == null)
                    {
                        _follow = transform.GetComponent<FollowTransform>();
                        if (_follow == null)
                        {
                            _follow = transform.gameObject.AddComponent<FollowTransform>();
                        }
                    }

                    return _follow;
                }
            }

            /// <summary>
            /// Both caches must be dropped here, or they would still point at components of the
            /// destroyed instance.
            /// </summary>
            public void ReuseNode(Transform newInstance)
            {
                transform = newInstance;
                _reusable = null;
                _follow = null;
            }
        }

        /// <summary>
        /// Count of leading nodes that CleanNonPersistent keeps; ResetPool only ever raises it.
        /// </summary>
        public int persistentObjects = 0;

        private int oldestObject = 0;

        private GameObject prefab;
        private Transform poolParent;

        private List<VFXPoolNode> pool;

        public VFXPool(Transform poolParent, GameObject prefab, int persistent)
        {
            this.poolParent = poolParent;
            this.prefab = prefab;
            ResetPool(persistent);
        }

        /// <summary>
        /// Raises the persistent count and grows list capacity to match, never shrinking either;
        /// for example, 20 and then 5 leaves persistentObjects at 20.
        /// </summary>
        public void ResetPool(int persistent)
        {
            persistentObjects = Mathf.Max(persistentObjects, persistent);

            if (pool == null)
            {
                pool = new List<VFXPoolNode>(persistentObjects);
            }
            else
            {
                pool.Capacity = Mathf.Max(persistentObjects, pool.Capacity);
            }
        }

        bool IsDead(VFXPoolNode node)
        {
            return (node.transform == null);
        }

        bool IsActive(VFXPoolNode node)
        {
            return node.Reusable.IsPlaying();
        }

        /// <summary>
        /// Activate first moves the instance to where.position, so the explicit position and
        /// rotation set afterwards win.
        /// </summary>
        public VFXPoolNode GetFromPool(Transform where, Vector3 position, Quaternion rotation, bool follow)
        {
            VFXPoolNode newNode = GetFromPool(where, follow);
            newNode.transform.rotation = rotation;
            newNode.transform.position = position;
            return newNode;
        }

        /// <summary>
        /// Returns the first node that is destroyed, whose IReusable is missing or destroyed, or
        /// that is not playing; only when all nodes are busy does it append a new one.
        /// </summary>
        public VFXPoolNode GetFromPool(Transform where, bool follow)
        {
            foreach (VFXPoolNode instance in pool)
            {
                if (IsDead(instance))
                {
                    return ReuseNode(instance, where, follow);
                }

                // Equals(null) catches a destroyed Unity component that the plain null check
                // misses.
                if (instance.Reusable == null || instance.Reusable.Equals(null))
                    return ReuseNode(instance, where, follow);

                if (!IsActive(instance))
                {
                    Activate(instance, where, follow);
                    return instance;
                }
            }

            return CreateNew(where, follow);
        }

        VFXPoolNode ReuseNode(VFXPoolNode node, Transform where, bool follow)
        {
            // The node keeps its slot in the list but gets a fresh instance, which keeps the
            // persistent prefix stable.
            Transform instance = GameObject.Instantiate(prefab, poolParent).transform;
            node.ReuseNode(instance);
            if (node.Reusable == null)
                return null;

            Activate(node, where, follow);
            return node;
        }

        VFXPoolNode CreateNew(Transform where, bool follow)
        {
            Transform instance = GameObject.Instantiate(prefab, poolParent).transform;
            VFXPoolNode newInstance = new VFXPoolNode() { transform = instance };
            if (newInstance.Reusable == null)
                return null;

            Activate(newInstance, where, follow);
            pool.Add(newInstance);
            return newInstance;
        }

        /// <summary>
        /// Sets the position before Follow and resets the effect with MakeItReusable before Play,
        /// so each use starts from a clean state.
        /// </summary>
        void Activate(VFXPoolNode instance, Transform where, bool follow)
        {
            instance.transform.position = where.position;
            IReusable reusable = instance.Reusable;
            if (follow)
            {
                instance.Follower.Follow(where);
            }

            if (!reusable.Equals(null))
            {
                reusable.MakeItReusable();
                reusable.Play();
            }
        }

        /// <summary>
        /// Detaches and disables the instance without destroying it.
        /// </summary>
        void PrepareToRemove(VFXPoolNode instance)
        {
            if (instance.transform != null)
            {
                instance.transform.SetParent(null);
                instance.transform.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Drops every node past the persistent prefix, for example nodes 20 to 24 of a 25-node
        /// pool with persistentObjects 20.
        /// </summary>
        public void CleanNonPersistent()
        {
            if (persistentObjects < pool.Count)
            {
                for (int i = persistentObjects; i < pool.Count; i++)
                {
                    PrepareToRemove(pool[i]);
                }
                pool.RemoveRange(persistentObjects, pool.Count - persistentObjects);
            }
        }

        /// <summary>
        /// Forgets the nodes without touching their objects, which CleanPools destroys separately.
        /// </summary>
        public void CleanAll()
        {
            pool.Clear();
        }
    }

    /// <summary>
    /// Keyed by prefab asset, so each distinct prefab gets its own pool.
    /// </summary>
    Dictionary<GameObject, VFXPool> generalPools;
    protected override void Awake()
    {
        base.Awake();
        generalPools = new Dictionary<GameObject, VFXPool>(20);
    }

    void OnEnable()
    {
        ScreenTransitionManager.OnTransitionBlackScreen += OnBlackScreen;
    }

    void OnDisable()
    {
        ScreenTransitionManager.OnTransitionBlackScreen -= OnBlackScreen;
    }

    private void OnBlackScreen(string newSceneName)
    {
        CleanPools();
    }

    public void CleanPools()
    {
        // Destroy is deferred to the end of the frame, so the child count and indices stay valid
        // throughout the loop.
        for (int i = 0, newChildCount = transform.childCount; i < newChildCount; i++)
        {
            GameObject.Destroy(transform.GetChild(i).gameObject);
        }

        foreach (VFXPool pool in generalPools.Values)
        {
            pool.CleanAll();
        }
    }

    public static bool IsReusable(GameObject obj)
    {
        return obj.GetComponentInChildren<IReusable>() != null;
    }

    #region Public functions
    public IReusable GetFromPool(GameObject prefab, Vector3 specificPosition, Quaternion specificRotation, Transform where, bool follow)
    {
        if (!generalPools.ContainsKey(prefab))
        {
            // New pools start with 20 persistent slots.
            generalPools.Add(prefab, new VFXPool(this.transform, prefab, 20));
        }

        return generalPools[prefab].GetFromPool(where, specificPosition, specificRotation, follow).Reusable;
    }

    public IReusable GetFromPool(GameObject prefab, Transform where, bool follow)
    {
        if (!generalPools.ContainsKey(prefab))
        {
            generalPools.Add(prefab, new VFXPool(this.transform, prefab, 20));
        }

        return generalPools[prefab].GetFromPool(where, follow).Reusable;
    }
    #endregion
}
