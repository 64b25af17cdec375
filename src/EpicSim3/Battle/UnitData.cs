/*
 * Serializable per-unit configuration: identity, size, type, alliance, base stats, attack, ability
 * and feats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EpicSim3.Battle
{
    [Serializable]
    public class UnitData
    {
        public int Id;
        public Sizes Size;
        public UnitTypes Type;
        public Alliances Alliance;
        public float Health;
        public float MovementSpeed;
        public float Defense;
        public AttackData Attack;
        public AbilityData Ability;
        public List<FeatData> Feats;

        /// <summary>
        /// Units are targetable unless this is cleared.
        /// </summary>
        public bool CanBeTargeted = true;

        /// <summary>
        /// Range and damage forward to Attack, so Attack must be set before they are read; attack
        /// speed is fixed at 1.
        /// </summary>
        public float AttackRange => Attack.Range;
        public float AttackSpeed => 1f;
        public float Damage => Attack.Damage;

        public enum Sizes
        {
            Light,
            Heavy
        }

        public enum UnitTypes
        {
            None,
            Melee,
            Ranged,
            Healer,
            Tank,
            Shield
        }
    }
}
