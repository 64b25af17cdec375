using System.Collections.Generic;
using EpicSim3.Battle;
using EpicSim3.Battle.Ai;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.AI;

// A unit's behaviour tree from the tasks in src/EpicSim3/Battle/Ai: choose the nearest enemy, run up to attack
// range, strike (melee message, or the delayed ranged shot through AttackController), wait the attack delay.
public static class Trees
{
    public const string Global = "AiManager", Units = Global + "/AllUnits";
    const float ShotDelay = 0.3f;

    public static void Build(GameObject g)
    {
        var d = g.GetComponent<Unit>().Data;
        var target = new BBParameter<Unit> { name = "target" };
        BTNode strike, wait;
        if (d.Attack.Projectile.Type != 0)
        {
            strike = new ActionNode(new SendDelayedMessageActionTask { delay = ShotDelay });
            wait = new ActionNode(new RangedDelayTask { TotalWaitTime = Mathf.Max(ShotDelay + 0.1f, d.Attack.Delay), waitTime = ShotDelay });
        }
        else
        {
            strike = new ActionNode(new SendAttackMessageTask { AttackMessage = Events.UnitMeleeAttack, UseSelf = true, IsAoe = d.Attack.IsAoe, AoeRange = d.Attack.AoeRange, Target = target });
            wait = new ActionNode(new CustomWaitTask { WaitTime = Mathf.Max(0.2f, d.Attack.Delay) });
        }
        var seq = new Sequencer(
            new ActionNode(new ChooseNearestUnitTask { UnitList = new BBParameter<List<Unit>> { name = Units } }),
            new ActionNode(new AnimateRunStateTask { setTo = true }),
            new ActionNode(new Approach()),
            new ActionNode(new AnimateRunStateTask { setTo = false }),
            new ActionNode(new PlayAttackParticleTask()),
            strike, wait);
        g.GetComponent<BehaviourTreeOwner>().behaviour = BehaviourTree.Create(g.name + " behaviour", seq);
    }

    // The arena's global blackboard variable bound to AiManager.AllUnits (as a property-bound variable of the asset).
    public static void Bind(GlobalBlackboard bb)
    {
        var am = bb.GetComponent<AiManager>();
        bb.AddVariable("AllUnits", () => am.AllUnits, v => am.AllUnits = (List<Unit>)v);
    }

    // Nothing in src moves a unit during the battle (the asset used NodeCanvas's own move task): walks to the
    // target with the NavMeshAgent until it is within attack range.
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
                if (nav.enabled) nav.isStopped = true;
                u.transform.LookAt(new Vector3(t.transform.position.x, u.transform.position.y, t.transform.position.z));
                EndAction(true);
                return;
            }
            if (nav.enabled) { nav.isStopped = false; nav.SetDestination(t.transform.position); }
        }

        protected override void OnStop() { var nav = agent.GetComponent<NavMeshAgent>(); if (nav.enabled) nav.isStopped = true; }
    }
}
