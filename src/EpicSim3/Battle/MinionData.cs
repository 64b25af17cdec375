/*
 * Spawn settings for a minion; its minionData setter reads Owner, Target and LinkToOwner.
 */
using UnityEngine;

namespace EpicSim3.Battle
{
    public class MinionData
    {
        public int PrefabId;
        public Vector3 Position;
        public Unit Target;
        public Unit Owner;
        public bool LinkToOwner;
    }
}
