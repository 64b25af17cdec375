/*
 * Fires pooled projectiles in answer to FireProjectile events, with one Pool per projectile type.
 * Pools are built and dropped on the same schedule as the minion pools. Each fired projectile gets
 * two OnTargetReached handlers. The first posts UnitRangedAttack for the defender, or for every
 * foe within the attacker's AoE radius. The second parks the projectile after its DestroyAfter
 * delay. Trigger then starts the flight with the shot data.
 */
using JetBrains.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using My_Network;
using Prime31.MessageKitLite;
using UnityEngine;

namespace EpicSim3.Battle
{
    public class ProjectileManager : MonoBehaviour, IMessageReceiver<ProjectileAttackData>
    {
        [SerializeField] private Transform _parent;
        /// <summary>
        /// Each Type must be unique, because Dictionary.Add throws on a repeated key.
        /// </summary>
        [SerializeField] private TypedProjectilePrefab[] _projectileMap;
        public bool isLocal;

        [Serializable]
        public struct TypedProjectilePrefab
        {
            public ProjectileTypes Type;
            public GameObject      Prefab;
        }

        /// <summary>
        /// Default of 20 objects per projectile type.
        /// </summary>
        [SerializeField]
        private int _preallocationSize = 20;

        private Dictionary<ProjectileTypes, Pool> _poolMap = new Dictionary<ProjectileTypes, Pool>();

        private void Awake()
        {
            if (_parent == null)
            {
                _parent = transform;
            }

            this.AddObserver<ProjectileAttackData>(Events.FireProjectile);

            if (isLocal)
            {
                PhotonNetwork.offlineMode = true;
                for (int i = 0, count = _projectileMap.Length; i < count; i++)
                {
                    _poolMap.Add(_projectileMap[i].Type,
                        new Pool(_projectileMap[i].Prefab, _preallocationSize, _parent));
                }
            }
            else
            {
                PhotonNetwork.offlineMode = false;
            }
        }

        private void JoinRoom()
        {
            Invoke(nameof(JoinedRoom), 0.5f);
        }

        private void JoinedRoom()
        {
            _poolMap = new Dictionary<ProjectileTypes, Pool>();

            for (int i = 0, count = _projectileMap.Length; i < count; i++)
            {
                _poolMap.Add(_projectileMap[i].Type,
                    new Pool(_projectileMap[i].Prefab, _preallocationSize, _parent));
            }
        }

        private void LeftRoom()
        {
            // After this, FireProjectile throws KeyNotFoundException until pools are rebuilt, and
            // pending delayed parks find no pool and do nothing.
            _poolMap = new Dictionary<ProjectileTypes, Pool>();
        }

        private void OnEnable()
        {
            NetworkManager.OnRoomJoined += JoinRoom;
            NetworkManager.OnRoomLeft += LeftRoom;
            NetworkManager.OnMasterClientSwitch += MasterSwitch;
        }

        private void OnDisable()
        {
            NetworkManager.OnRoomJoined -= JoinRoom;
            NetworkManager.OnRoomLeft -= LeftRoom;
            NetworkManager.OnMasterClientSwitch -= MasterSwitch;
        }

        private void OnDestroy()
        {
            NetworkManager.OnRoomJoined -= JoinRoom;
            NetworkManager.OnRoomLeft -= LeftRoom;
            NetworkManager.OnMasterClientSwitch -= MasterSwitch;

            this.RemoveObserver<ProjectileAttackData>(Events.FireProjectile);
        }
        
        private void MasterSwitch(PhotonPlayer newMaster)
        {
            // After game over, the current pools are kept.
            if (Timer.Instance.ThisGameState == PublicEnums.GameState.GameOver) return;
            
            _poolMap = new Dictionary<ProjectileTypes, Pool>();
            
            for (int i = 0, count = _projectileMap.Length; i < count; i++)
            {
                _poolMap.Add(_projectileMap[i].Type, new Pool(_projectileMap[i].Prefab, _preallocationSize, _parent));
            }
        }


        private void sendAttackMessage(IProjectile projectile, ProjectileAttackData payload)
        {
            // Returning here only skips the damage; the separate park handler still returns the
            // projectile to its pool.
            if (payload.Attacker == null) return;
            if (payload.Defender == null) return;
            
            // Sticky projectiles are reparented to the defender, so they move with it until they
            // are parked.
            if (payload.Details.HasFlag(ProjectileDetails.Sticky))
            {
                projectile.Transform.SetParent(payload.Defender.transform);
            }
            
            if (payload.Details.HasFlag(ProjectileDetails.Aoe))
            {
                // The sphere is centred where the projectile is at impact, with the attacker's
                // AoeRange as its radius.
                var colliders = Physics.OverlapSphere(projectile.Transform.position, payload.Attacker.Data.Attack.AoeRange);

                foreach (var col in colliders)
                {
                    var unit = col.gameObject.GetComponent<Unit>();
                    
                    // The check runs once per collider, so a foe with several colliders in range
                    // is posted once for each of them.
                    if (unit != null && unit != payload.Attacker && unit.IsFoeOf(payload.Attacker))
                    {
                        this.Post(Events.UnitRangedAttack, payload.Attacker, unit);
                    }
                }
            }
            else
            {
                this.Post(Events.UnitRangedAttack, payload.Attacker, payload.Defender);
            }
        }

        private void parkAfter(IPoolable poolable, float time, ProjectileTypes projectileType)
        {
            // The coroutine runs on this component, so it stops if this object is destroyed or
            // deactivated, and the projectile is then not parked.
            StartCoroutine(parkAfterImpl(poolable, time, projectileType));
        }

        private IEnumerator parkAfterImpl(IPoolable poolable, float delay, ProjectileTypes projectileType)
        {
            yield return new WaitForSeconds(delay);
            
            // The map may have been replaced or cleared during the delay; if a pool of this type
            // still exists, the projectile is parked into that current pool.
            if (poolable != null && _poolMap.ContainsKey(projectileType))
            {
                _poolMap[projectileType].Park(poolable);
            }
        }

        public void onMessageReceived(int messageType, [NotNull] ProjectileAttackData payload)
        {
            switch ((Events)messageType)
            {
                case Events.FireProjectile:
                {
                    var go = _poolMap[payload.ProjectileType].Unpark;
                    // Online non-master clients get null from Unpark, so nothing is fired there.
                    if (go == null) break;
                    var projectile = go.GetComponent<IProjectile>();
                    // Multicast handlers run in the order they were added, so the attack is posted
                    // before the park delay starts.
                    projectile.OnTargetReached += () => sendAttackMessage(projectile, payload);
                    var poolable = go.GetComponent<IPoolable>();
                    projectile.OnTargetReached += () => parkAfter(poolable, projectile.DestroyAfter, payload.ProjectileType);

                    // Both handlers are subscribed before Trigger, so they are in place whenever
                    // OnTargetReached is raised.
                    projectile.Trigger(payload);
                    break;
                }
            }
        }
    }
}
