/*
 * Keeps a scene-wide list of live units for AI queries. Awake publishes this component as
 * Instance, seeds AllUnits with every Unit present at load, and subscribes to UnitDeath and
 * UnitSummoned. onMessageReceived then removes dead units and appends summoned ones.
 */
using System.Collections.Generic;
using System.Linq;
using Prime31.MessageKitLite;
using UnityEngine;

namespace EpicSim3.Battle.Ai
{
    [RequireComponent(typeof(NodeCanvas.Framework.GlobalBlackboard))]
    public class AiManager : MonoBehaviour, IMessageReceiver<Unit>
    {
        public static AiManager Instance;

        [UnityEngine.Serialization.FormerlySerializedAs("prefab")] [SerializeField] GameObject             _prefab;
        [UnityEngine.Serialization.FormerlySerializedAs("position")] [SerializeField] Transform             _position;
        [SerializeField]                KeyCode                _spawnKey          = KeyCode.D;
        [SerializeField]                KeyCode                _startBehaviourKey = KeyCode.S;

        public List<Unit> AllUnits
        {
            get; set;
        }

        public bool ArmyStarted;
        private int _counter;

        void Awake()
        {
            Instance = this;
            // Only units that exist when Awake runs are found; later arrivals enter solely through
            // UnitSummoned.
            AllUnits = FindObjectsOfType<Unit>().ToList();
            this.AddObserver(Events.UnitDeath, Events.UnitSummoned);
        }

        void OnDestroy()
        {
            this.RemoveObserver(Events.UnitDeath, Events.UnitSummoned);
        }

        void Update()
        {
        }


        public void onMessageReceived(int messageType, Unit payload)
        {
            switch ((Events)messageType)
            {
                // Add does not check for duplicates and Remove drops only the first match, so a
                // unit summoned twice stays listed after one death.
                case Events.UnitDeath:
                    AllUnits.Remove(payload);
                    break;
                case Events.UnitSummoned:
                    AllUnits.Add(payload);
                    break;
            }
        }
    }
}
