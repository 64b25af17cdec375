/*
 * Picks the closest eligible unit from a blackboard list and stores it as the agent's Target,
 * succeeding only if one was found. A unit is eligible if it has CanBeTargeted, has the wanted
 * alliance (same in ally mode, different otherwise) and passes the EnemyType filter. It can also
 * be made to exclude self and the agent's own type.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace EpicSim3.Battle.Ai
{
    public class ChooseNearestUnitTask : ActionTask
    {
        [BlackboardOnly]
        public BBParameter<List<Unit>> UnitList;
        public bool                    ShouldChooseAlly;
        [ShowIf("ShouldChooseAlly", 1)] public bool ShouldExcludeSelf;
        [ShowIf("ShouldChooseAlly", 1)] public bool ShouldExcludeSameType;

        public UnitData.UnitTypes EnemyType;

        protected override string info
        {
            get
            {
                return $"Choose Nearest {(ShouldChooseAlly ? "Ally" : "Enemy")} {(EnemyType != UnitData.UnitTypes.None ? EnemyType.ToString() : string.Empty)}";
            }
        }

        protected override void OnExecute()
        {
            var self = agent.GetComponent<Unit>();

            var list       = UnitList.value;
            // Starting at float.MaxValue lets the first eligible unit always win; if none
            // qualifies, Target is set to null and the action fails.
            var best       = float.MaxValue;
            Unit nextTarget = null;

            for (int i = 0; i < list.Count; i++)
            {
                var target = list[i];
                if (!target.Data.CanBeTargeted) continue;
                // These exclusions are read whatever ShouldChooseAlly is; the inspector only hides
                // them in enemy mode.
                if (ShouldExcludeSelf && self == target) continue;
                if (!checkAlliance(self.Data.Alliance, target.Data.Alliance)) continue;
                if (!checkType(self.Data.Type, target.Data.Type)) continue;

                var distance = Vector3.Distance(agent.transform.position, target.transform.position);

                // Ties keep the earlier unit: for distances 5, 3, 3 the second entry is chosen,
                // because the third's 3 is not below 3.
                if (distance >= best) continue;
                best       = distance;
                nextTarget = target;
            }

            self.Target = nextTarget;
            EndAction(nextTarget != null);
        }

        private bool checkAlliance(Alliances selfAlliance, Alliances targetAlliance)
        {
            return ShouldChooseAlly ? selfAlliance == targetAlliance : selfAlliance != targetAlliance;
        }

        private bool checkType(UnitData.UnitTypes selfType, UnitData.UnitTypes unitType)
        {
            if (ShouldExcludeSameType && unitType == selfType) return false;
            // None means any type. EnemyType None accepts every type, and any other value
            // accepts only that type.
            return EnemyType == UnitData.UnitTypes.None || unitType == EnemyType;
        }
    }
}
