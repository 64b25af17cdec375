using System.Linq;
using EpicSim3.Battle;
using EpicSim3.Battle.Ai;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.AI;

// A unit's behaviour tree: choose the nearest enemy, walk up to attack range, strike, wait the attack delay.
public static class Trees
{
    public const string Global = "AiManager", Units = Global + "/AllUnits";

    public static void Build(GameObject g)
    {
        var unit = g.GetComponent<Unit>();
        var d = unit.Data;
        var seq = new Sequencer(
            new ActionNode(new ChooseNearestUnitTask { UnitList = new BBParameter<System.Collections.Generic.List<Unit>> { name = Units } }),
            new ActionNode(new AnimateRunStateTask { setTo = true }),
            new ActionNode(new Approach()),
            new ActionNode(new AnimateRunStateTask { setTo = false }),
            new ActionNode(new SendAttackMessageTask { AttackMessage = d.Attack.Range > 3 ? Events.UnitRangedAttack : Events.UnitMeleeAttack, UseSelf = true, IsAoe = false, Target = new BBParameter<Unit> { name = "target" } }),
            new ActionNode(new CustomWaitTask { WaitTime = Mathf.Max(0.2f, d.Attack.Delay) }));
        g.GetComponent<BehaviourTreeOwner>().behaviour = BehaviourTree.Create(g.name + " behaviour", seq);
    }

    // The arena's global blackboard: every living unit, read when a unit chooses its target.
    public static void Bind(GlobalBlackboard bb) =>
        bb.AddVariable("AllUnits", () => Object.FindObjectsOfType<Unit>().Where(u => u.Data != null && u.Health > 0).ToList());

    // Walks to the target with the NavMeshAgent until it is within attack range.
    public class Approach : ActionTask
    {
        protected override void OnExecute() { if (agent.GetComponent<Unit>().Target == null) EndAction(false); }

        protected override void OnUpdate()
        {
            var u = agent.GetComponent<Unit>(); var t = u.Target; var nav = agent.GetComponent<NavMeshAgent>();
            if (t == null || t.Health <= 0) { EndAction(false); return; }
            float reach = u.AttackRange + 0.5f * (t.transform.localScale.x + u.transform.localScale.x);
            if (Vector3.Distance(u.transform.position, t.transform.position) <= reach)
            {
                if (nav != null && nav.enabled) nav.isStopped = true;
                EndAction(true);
                return;
            }
            if (nav != null && nav.enabled) { nav.isStopped = false; nav.SetDestination(t.transform.position); }
        }

        protected override void OnStop() { var nav = agent.GetComponent<NavMeshAgent>(); if (nav != null && nav.enabled) nav.isStopped = true; }
    }
}
