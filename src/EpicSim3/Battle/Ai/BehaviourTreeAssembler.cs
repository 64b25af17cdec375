/*
 * Builds a runtime tree whose root Sequencer runs copies of the given trees as subtrees, in
 * argument order, all bound to one blackboard.
 */
using System;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using ParadoxNotion;
using UnityEngine;

namespace EpicSim3.Battle.Ai
{
    public class BehaviourTreeAssembler
    {
        public static BehaviourTree Assemble(string name, Blackboard blackboard, params BehaviourTree[] trees)
        {
            var btree = ScriptableObject.CreateInstance<BehaviourTree>();
            btree.name = $"{name} behaviour";
            var seq = btree.AddNode<Sequencer>();
            btree.primeNode = seq;

            foreach (var tree in trees)
            {
                // Null trees are skipped, and the remaining trees keep their order.
                if (tree == null) continue;
                var node = seq.AddChild<SubTree>();
                // Instantiating a copy keeps the source asset's parameters from being rebound to
                // this blackboard.
                node.subTree = UnityEngine.Object.Instantiate(tree);

                node.subTree.GetDefinedParameters().ForEach((x) => x.bb = blackboard);
            }

            return btree;
        }
    }
}
