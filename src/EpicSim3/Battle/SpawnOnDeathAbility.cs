/*
 * Cast posts one SpawnMinionOnDeath message per configured minion, each with the caster as owner
 * and the configured prefab id. The spawning happens whenever Cast is called.
 */
using Prime31.MessageKitLite;
using UnityEngine;

namespace EpicSim3.Battle
{
    /// <summary>
    /// Spawns a certain amount of minions with a certain prefab on hero death.
    /// </summary>
    public class SpawnOnDeathAbility : IAbility
    {
        public Unit Caster { private get; set; }

        private int _minionCount;
        private int _prefabId;

        public string ExtraData
        {
            set
            {
                // Expects "count|prefabId". A field that fails TryParse becomes 0, and a count of
                // 0 or less posts nothing.
                var data = value.Split('|');

                int.TryParse(data[0], out _minionCount);
                int.TryParse(data[1], out _prefabId);
            }
        }

        public bool IsBeingCast
        {
            get { return false; }
        }

        public bool CanBeCast(Unit target)
        {
            return true;
        }

        public bool Cast(Unit target)
        {
            // One SpawnMinionOnDeath message per minion.
            for (int i = 0; i < _minionCount; i++)
            {
                this.Post(Events.SpawnMinionOnDeath, new MinionData {Owner = Caster, PrefabId = _prefabId});
            }

            return true;
        }
    }
}
