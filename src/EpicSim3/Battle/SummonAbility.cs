/*
 * Cast posts a single SpawnMinion message carrying the prefab id, the caster as owner, the given
 * target and the caster's position at that moment.
 */
using System;
using Prime31.MessageKitLite;

namespace EpicSim3.Battle
{
    public class SummonAbility : IAbility
    {
        private int _minionCount;
        private int _prefabId;

        private bool canBeCast;

        public Unit Caster { private get; set; }

        public string ExtraData
        {
            set
            {
                // Expects "count|prefabId". A field that fails TryParse becomes 0.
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
            // Position is a Vector3 struct copied at cast time, so later caster movement does not
            // change it.
            this.Post(Events.SpawnMinion, new MinionData
            {
                PrefabId = _prefabId,
                LinkToOwner = false,
                Owner = Caster,
                Target = target,
                Position = Caster.transform.position
            });
            return true;
        }
    }
}
