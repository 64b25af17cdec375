/*
 * Spawns minions from one pool per prefab id when MessageKit events ask for them, and parks them
 * back in their pool when they die. In local mode, Awake forces Photon offline and builds the
 * pools at once. Otherwise pools are built half a second after a room is joined, rebuilt on a
 * master switch unless the game is over, and dropped on leaving the room. SpawnMinionOnDeath
 * requests wait in a list keyed by their owner unit and fire when a UnitDeath event for that unit
 * carries false. Online, a spawn first sends stats from the summon card, scaled by the owner's
 * level, through RPCManager calls, and then places, initialises and starts the minion.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using My_General;
using My_Network;
using NodeCanvas.BehaviourTrees;
using Prime31.MessageKitLite;
using UnityEngine;
using UnityEngine.AI;
using System.Globalization;

namespace EpicSim3.Battle
{
    public class MinionManager : MonoBehaviour, IMessageReceiver<MinionData>, IMessageReceiver<Unit, bool>, IMessageReceiver<Minion>
    {
        /// <summary>
        /// Parent for pooled local instances; Awake falls back to this object's transform when it
        /// is left empty.
        /// </summary>
        [SerializeField] private Transform _parent;
        /// <summary>
        /// Each Id must be unique, because Dictionary.Add throws on a repeated key whenever the
        /// pools are built.
        /// </summary>
        [SerializeField] private MinionPrefabWithId[] _minionMap;
        /// <summary>
        /// Set in the inspector; Awake reads it once to choose between offline pools built
        /// immediately and online pools built after joining a room.
        /// </summary>
        public bool isLocal;

        [Serializable]
        public struct MinionPrefabWithId
        {
            public int           Id;
            public GameObject Prefab;
        }


        /// <summary>
        /// Passed to every Pool as the number of objects it tries to create up front.
        /// </summary>
        [SerializeField]
        private int _preallocationSize = 10;

        /// <summary>
        /// Filled by MinionData.PrefabId when spawning and read by Minion.Id on death, so the two
        /// ids must agree for a minion to return to the pool it came from.
        /// </summary>
        private Dictionary<int, Pool> _poolMap = new Dictionary<int, Pool>();
        /// <summary>
        /// A list of pairs rather than a dictionary, so one owner can queue several on-death
        /// spawns.
        /// </summary>
        private readonly List<KeyValuePair<Unit, MinionData>> _spawnOnDeathMap = 
            new List<KeyValuePair<Unit, MinionData>>();


        private void Awake()
        {
            if (_parent == null)
            {
                _parent = transform;
            }
            
            // One observer covers both MinionData events; onMessageReceived tells them apart by
            // message type.
            this.AddObserver<MinionData>(Events.SpawnMinion, Events.SpawnMinionOnDeath);
            this.AddObserver<Unit, bool>(Events.UnitDeath);
            this.AddObserver<Minion>(Events.MinionDeath);

            // Only local mode builds pools here; online managers leave the map empty until
            // JoinedRoom or MasterSwitch fills it.
            if (isLocal)
            {
                PhotonNetwork.offlineMode = true;

                for (int i = 0, count = _minionMap.Length; i < count; i++)
                {
                    _poolMap.Add(_minionMap[i].Id, new Pool(_minionMap[i].Prefab, _preallocationSize, _parent));
                }
            }
            else
            {
                PhotonNetwork.offlineMode = false;
            }
        }
        
        private void JoinRoom()
        {
            // Invoke finds JoinedRoom by name and calls it 0.5 s later.
            Invoke(nameof(JoinedRoom), 0.5f);
        }

        private void JoinedRoom()
        {
            // Builds a new map instead of clearing the old one; objects the old pools created are
            // not destroyed here.
            _poolMap = new Dictionary<int, Pool>();
            
            for (int i = 0, count = _minionMap.Length; i < count; i++)
            {
                _poolMap.Add(_minionMap[i].Id, new Pool(_minionMap[i].Prefab, _preallocationSize, _parent));
            }
        }

        private void LeftRoom()
        {
            // Until the next join or master switch, any pool lookup for a spawn or a minion death
            // throws KeyNotFoundException.
            _poolMap = new Dictionary<int, Pool>();
        }

        private void OnEnable()
        {
            NetworkManager.OnRoomJoined += JoinRoom;
            NetworkManager.OnMasterClientSwitch += MasterSwitch;
            NetworkManager.OnRoomLeft += LeftRoom;
        }

        private void OnDisable()
        {
            // Removing a delegate that is not subscribed does nothing in C#, so OnDestroy
            // repeating these removals after OnDisable has no effect.
            NetworkManager.OnRoomJoined -= JoinRoom;
            NetworkManager.OnMasterClientSwitch -= MasterSwitch;
            NetworkManager.OnRoomLeft -= LeftRoom;
        }

        private void OnDestroy()
        {
            NetworkManager.OnRoomJoined -= JoinRoom;
            NetworkManager.OnMasterClientSwitch -= MasterSwitch;
            NetworkManager.OnRoomLeft -= LeftRoom;
            
            this.RemoveObserver<MinionData>(Events.SpawnMinion, Events.SpawnMinionOnDeath);
            this.RemoveObserver<Unit, bool>(Events.UnitDeath);
            this.RemoveObserver<Minion>(Events.MinionDeath);
        }
        
        private void MasterSwitch(PhotonPlayer newMaster)
        {
            // After game over, the existing pools are kept as they are.
            if (Timer.Instance.ThisGameState == PublicEnums.GameState.GameOver) return;
            
            // A new master gets fresh pools that can grow, since Pool creates network objects only
            // while NetworkMethods.IsMaster is true.
            _poolMap = new Dictionary<int, Pool>();
            
            for (int i = 0, count = _minionMap.Length; i < count; i++)
            {
                _poolMap.Add(_minionMap[i].Id, new Pool(_minionMap[i].Prefab, _preallocationSize, _parent));
            }
        }
        
        private void spawnMinion([NotNull] MinionData minionData)
        {
            // Throws if no pool exists for the prefab id, which is the case online before a room
            // is joined. A non-master client's empty pool hands out nothing.
            var minion = _poolMap[minionData.PrefabId].Unpark?.GetComponent<Minion>();
            if (minion == null) return;

            // A reused minion may still carry AttackBool from its last life, so it is cleared
            // before the minion is spawned again.
            if (minion.GetComponent<Animator>())
            {
                minion.GetComponent<Animator>().SetAnimBool("AttackBool", false);
            }
            
            
            // Offline spawns skip this whole block and go straight to placement with the minion's
            // current stats.
            if (PlayerInfos.Instance && !PhotonNetwork.offlineMode)
            {   
                // Online, nothing is spawned before the battle starts; the unparked minion goes
                // back to its pool.
                if (!Timer.battleStarted) {Debug.Log("Battle didn't begin"); _poolMap[minionData.PrefabId].Park(minion); return;}
                // The master client is made owner of the minion's PhotonView if it is not already.
                if (minion.GetComponent<PhotonView>() && minion.GetComponent<PhotonView>().owner != PhotonNetwork.masterClient) minion.GetComponent<PhotonView>().TransferOwnership(PhotonNetwork.masterClient);
                // Matches the card whose itemId equals the minion's Data.Id as a string; with no
                // match (-1) no stats are sent, but the minion is still placed and started.
                int summonIndex = PlayerInfos.Instance.AllCards.AllSummons.FindIndex((Summon summon) => {
                    return summon.itemId == minion.Data.Id.ToString();
                });

                if (summonIndex != -1) {
                    Summon thisSummon = PlayerInfos.Instance.AllCards.AllSummons[summonIndex];
                    MessageValues newMess = new MessageValues();

                    // Parsing uses the invariant culture, so card values must use '.' as the
                    // decimal point on every client.
                    float newHealth = float.Parse(thisSummon.DataValue("Health", string.Empty), CultureInfo.InvariantCulture);
                    float newDamage = float.Parse(thisSummon.DataValue("Damage", string.Empty), CultureInfo.InvariantCulture);

                    // Both health and damage are scaled by the LevelUpDamageMod value raised to
                    // the owner's level, then rounded. For example, damage 20 with a modifier of
                    // 1.1 at level 2 gives 20 × 1.21 = 24.2, which rounds to 24.
                    newDamage *= Mathf.Pow(PlayerInfos.Instance.MyGeneralStats.RetValueNum("LevelUpDamageMod", 1.1f), minionData.Owner.gameObject.GetComponent<AiSpawnController>().Level);
                    newHealth *= Mathf.Pow(PlayerInfos.Instance.MyGeneralStats.RetValueNum("LevelUpDamageMod", 1.1f), minionData.Owner.gameObject.GetComponent<AiSpawnController>().Level);
                    newHealth = Mathf.Round(newHealth);
                    newDamage = Mathf.Round(newDamage);

                    // The Floats list ends up as Health, Speed, Range, Defence, Delay, Damage,
                    // AoeRange, DeathParticleScale, Projectile_TravelTime, Mass; anything that
                    // decodes it by index depends on that order.
                    newMess.Floats.Add(newHealth);
                    newMess.Floats.Add(float.Parse(thisSummon.DataValue("Speed", string.Empty), CultureInfo.InvariantCulture));
                    newMess.Floats.Add(float.Parse(thisSummon.DataValue("Range", string.Empty), CultureInfo.InvariantCulture));
                    newMess.Floats.Add(float.Parse(thisSummon.DataValue("Defence", string.Empty), CultureInfo.InvariantCulture));
                    newMess.Floats.Add(float.Parse(thisSummon.DataValue("Delay", string.Empty), CultureInfo.InvariantCulture));
                    newMess.Floats.Add(newDamage);
                    
                    newMess.Strings.Add(thisSummon.DataValue("DeathParticle", string.Empty));
                    newMess.Strings.Add(thisSummon.DataValue("AbilityId", string.Empty));
                    newMess.Strings.Add(thisSummon.DataValue("FeatIds", string.Empty));
                    // Only the exact lowercase string "true" counts; any other value gives false.
                    if (thisSummon.DataValue("isAoe", string.Empty) == "true"){
                        newMess.Booleans.Add(true);
                    } else {
                        newMess.Booleans.Add(false);
                    }

                    // These keys fall back to the written defaults: 1, 1, 0, 0, 0 and 10.
                    newMess.Floats.Add(float.Parse(thisSummon.DataValue("AoeRange", "1"), CultureInfo.InvariantCulture));
                    newMess.Floats.Add(float.Parse(thisSummon.DataValue("DeathParticleScale", "1"), CultureInfo.InvariantCulture));
                    newMess.Integers.Add(int.Parse(thisSummon.DataValue("Projectile_Type", "0")));
                    newMess.Integers.Add(int.Parse(thisSummon.DataValue("Projectile_Details", "0")));
                    newMess.Floats.Add(float.Parse(thisSummon.DataValue("Projectile_TravelTime", "0"), CultureInfo.InvariantCulture));
                    newMess.Floats.Add(float.Parse(thisSummon.DataValue("Mass", "10"), CultureInfo.InvariantCulture));

                    // Calls are addressed by the minion's GameObject name.
                    RPCManager.Instance.AddCall(minion.gameObject.name, "AssignStats", newMess, "All");

                    // Each call gets its own MessageValues instead of reusing the one holding the
                    // stats.
                    newMess = new MessageValues();
                    newMess.Integers.Add(minionData.Owner.GetComponent<AiSpawnController>().Level);
                    RPCManager.Instance.AddCall(minion.gameObject.name, "AssignLevel", newMess, "All");

                    // Any alliance other than Player1 is assigned to player 2.
                    if (minionData.Owner.Data.Alliance == Alliances.Player1) {
                        newMess = new MessageValues();
                        RPCManager.Instance.AddCall(minion.gameObject.name, "AssignItToPlayer1", newMess, "All");
                    } else {
                        newMess = new MessageValues();
                        RPCManager.Instance.AddCall(minion.gameObject.name, "AssignItToPlayer2", newMess, "All");
                    }
                }

            }

            // Warp moves the agent without pathing. Because forward is normalized, an owner at
            // (0,0,0) facing +z puts the minion at (0,0,1).
            minion.GetComponent<NavMeshAgent>().Warp(minionData.Owner.transform.position + minionData.Owner.transform.forward.normalized);

            // Runs for offline spawns and for online ones, whether or not a summon card matched.
            minion.minionData = minionData;
            minion.Init();

            // The minion is posted as a Unit, first AttackAnimationEnded and then UnitSummoned,
            // before its behaviour tree starts.
            this.Post<Unit>(Events.AttackAnimationEnded, minion);
            this.Post<Unit>(Events.UnitSummoned, minion);
            
            minion.GetComponent<BehaviourTreeOwner>().StartBehaviour();
        }

        private void spawnMinionOnDeath(Unit unit)
        {
            // FindAll returns a separate list, so removing entries from _spawnOnDeathMap inside
            // the loop does not break the enumeration.
            var filtered = _spawnOnDeathMap.FindAll(x => (x.Key == unit));

            foreach (var filteredObj in filtered)
            {
                var minionData = filteredObj.Value;
                // The queued spawn takes the dying unit's current position.
                minionData.Position = unit.gameObject.transform.position;
                spawnMinion(minionData);
                _spawnOnDeathMap.Remove(filteredObj);
            }
        }

        public void onMessageReceived(int messageType, [NotNull] MinionData payload)
        {
            switch ((Events) messageType)
            {
                case Events.SpawnMinion:
                    spawnMinion(payload);
                    break;
                case Events.SpawnMinionOnDeath:
                    // The owner is the key that a later UnitDeath event has to match.
                    _spawnOnDeathMap.Add(new KeyValuePair<Unit, MinionData>(payload.Owner, payload));
                    break;
            }
        }

        public void onMessageReceived(int messageType, [NotNull] Unit payload1, bool payload2)
        {
            switch ((Events) messageType)
            {
                case Events.UnitDeath:
                    // Queued spawns fire only when the boolean is false; with true they stay
                    // queued.
                    if (!payload2) spawnMinionOnDeath(payload1);
                    break;
            }
        }

        public void onMessageReceived(int messageType, [NotNull] Minion payload)
        {
            if ((Events) messageType == Events.MinionDeath)
            {
                // Throws KeyNotFoundException if no pool exists for the minion's Id, for example
                // after leaving a room.
                _poolMap[payload.Id].Park(payload);
            }
        }
    }
}
