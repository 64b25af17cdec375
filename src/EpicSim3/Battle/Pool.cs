/*
 * Keeps a stack of parked IPoolable objects made from one prefab and hands them out on request.
 * The constructor tries to fill it with preallocationSize objects. Offline, these are instantiated
 * locally under the parent; online, only the master creates them through NetworkInstantiate.
 * Unpark grows the stack by one object when it is empty, and Park calls the object's Park before
 * pushing it back.
 */
using System;
using System.Collections.Generic;
using My_Network;
using UnityEngine;

namespace EpicSim3.Battle
{
    public class Pool
    {
        public Pool(GameObject prefab, int preallocationSize, Transform parent = null)
        {
            _prefab = prefab;
            _preallocationSize = preallocationSize;
            _stack = new Stack<IPoolable>(preallocationSize);
            _parent = parent;
            
            fillPool();
        }

        /// <summary>
        /// Pre-incremented before use, so the first local object is named "#0".
        /// </summary>
        private int _counter = -1;
        private readonly Stack<IPoolable> _stack;
        private readonly GameObject _prefab;
        private readonly int _preallocationSize;
        private readonly Transform _parent;

        /// <summary>
        /// Returns null when online on a non-master client, because growth there adds nothing to
        /// an empty stack.
        /// </summary>
        public GameObject Unpark
        {
            get
            {
                // The pool grows by at most one object per call.
                if (_stack.Count == 0)
                {
                    increaseStackSize();   
                    Debug.LogWarningFormat("Increasing pool size for {0}", _prefab.name);
                    if (_stack.Count == 0) return null;
                }

                var poolable = _stack.Pop();
                poolable?.Unpark();
                
                return poolable.gameObject;
            }
        }

        /// <summary>
        /// Nothing stops the same object from being pushed twice; if it is, two later Unpark calls
        /// return it.
        /// </summary>
        public void Park(IPoolable poolable)
        {
            poolable.Park();
            _stack.Push(poolable);
        }

        private void increaseStackSize()
        {
            if (PhotonNetwork.offlineMode)
            {
                _stack.Push(spawnObject());
            }
            else
            {
                // Non-master clients add nothing here. The master creates the object from "Final
                // Prefabs/" plus the prefab name, at (1000,1000,1000), named prefab|stack count,
                // and a null result is skipped.
                if (!NetworkMethods.IsMaster()) return;

                // Only the master should spawn objects
                var gameObject = NetworkInstantiate.Instance.InstantiateAtNet("Final Prefabs/" + _prefab.name, new Vector3(1000f, 1000f, 1000f), Quaternion.identity, _prefab.name + "|" + _stack.Count, 1f);

                if (gameObject == null) return;

                var poolable = gameObject.GetComponent<IPoolable>();
                poolable.Park();
                _stack.Push(poolable);
            }
        }

        private void fillPool()
        {
            for (int i = 0; i < _preallocationSize; i++)
            {
                increaseStackSize();
            }
        }

        private IPoolable spawnObject()
        {
            // A null parent puts the copy at the scene root.
            var obj = UnityEngine.Object.Instantiate(_prefab, _parent);
            obj.name = $"Pooled {_prefab.name} #{++_counter}";
            var poolable = obj.GetComponent<IPoolable>();
            poolable.Park();
            return poolable;
        }
    }
}
