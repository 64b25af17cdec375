/*
 * Manages a unit's NavMeshAgent avoidance priority, where lower values are more important. Awake
 * draws a stored priority from 1 to 79, and SetBattlePriority reapplies it. AttackPriority sets
 * the agent to 99 so it gives way to other agents, then restores the stored value once AttackBool
 * turns false.
 */
using UnityEngine;
using System.Collections;

public class UnitNavMeshObstacle : MonoBehaviour
{
    private UnityEngine.AI.NavMeshAgent agent;
    private Animator _anim;
    private UnityEngine.AI.NavMeshObstacle obstacle;

    public static UnitNavMeshObstacle Instance;

    public int priority;

    void Awake()
    {
        agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        _anim = GetComponent<Animator>();
        priority = Random.Range(1, 80);
        agent.avoidancePriority = priority;
        Instance = this;
    }

    public void SetBattlePriority()
    {
        agent.avoidancePriority = priority;
    }

    /// <summary>
    /// Heavy units store the priority plus 50 for later restores. The agent receives newPriority
    /// itself.
    /// </summary>
    public void SetBattlePriorityInt(int newPriority)
    {
        priority = newPriority;
        // Example: newPriority 30 on a Heavy unit gives the agent 30 now and 80 on the next
        // restore.
        priority += gameObject.GetComponent<EpicSim3.Battle.Unit>().Data.Size.Equals(EpicSim3.Battle.UnitData.Sizes.Heavy)?50:0;
        agent.avoidancePriority = newPriority;
    }

    void CallAttackPriority()
    {
        // Stopping it by name first keeps only one AttackPriority running.
        StopCoroutine("AttackPriority");
        StartCoroutine("AttackPriority");
    }

    public IEnumerator AttackPriority()
    {
        agent.avoidancePriority = 99;
        yield return new WaitUntil (() => _anim.GetBool("AttackBool") == false);
        agent.avoidancePriority = priority;
    }
}
