/*
 * Drives a unit's single ability. Init, which must run after Awake, copies timing and flags from
 * the unit's ability data, creates the matching IAbility from ClassMaps.AbilitiesMap and starts
 * the activateAbility coroutine. That coroutine waits the activation delay. A passive ability then
 * casts once; an active one polls every frame for a target, an elapsed cooldown and CanBeCast
 * before running a timed cast. cast() resets the cooldown only when the ability reports success,
 * and plays the Ability animation locally when offline or on all clients through RPCManager when
 * online.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EpicSim3.Battle
{
    [RequireComponent(typeof(Unit))]
    public class AbilitiesController : MonoBehaviour
    {
        public float CooldownTime { get; private set; }
        public float ActivationTime { get; private set; }
        public float CastingTime { get; private set; }
        public bool IsPassive { get; private set; }

        /// <summary>
        /// Stays false when Init skipped creating an ability because the type is Nothing.
        /// </summary>
        public bool IsCasting { get { return _ability != null && _ability.IsBeingCast; } }

        private Unit _unit;
        private IAbility _ability;
        private Animator _animator;
        private VisualEffectsController _vfxController;
        private float _previousCast;
        private readonly int AnimatorAbilityHash = Animator.StringToHash("Ability");

        void Awake()
        {
            _unit = GetComponent<Unit>();
            _animator = GetComponent<Animator>();
            _vfxController = GetComponent<VisualEffectsController>();
        }

        public void Init()
        {
            if (!gameObject) return;
            // With type Nothing, _ability stays null and no coroutine starts; a type missing from
            // AbilitiesMap throws at the dictionary lookup below.
            if (_unit.Data.Ability.Type == AbilityTypes.Nothing) return;
            ActivationTime = _unit.Data.Ability.ActivationTime;
            CastingTime = _unit.Data.Ability.CastingTime;
            IsPassive = _unit.Data.Ability.Passive;
            CooldownTime = _unit.Data.Ability.CooldownTime;
            // float.MinValue lets the first cooldown check pass at once: Time.time minus
            // float.MinValue is about 3.4e38, above any CooldownTime.
            _previousCast = float.MinValue;
            _ability = (IAbility)Activator.CreateInstance(ClassMaps.AbilitiesMap[_unit.Data.Ability.Type]);
            _ability.Caster = _unit;
            _ability.ExtraData = _unit.Data.Ability.ExtraData;

            StartCoroutine(activateAbility());
        }

        void resetCooldown()
        {
            _previousCast = Time.time;
        }

        void OnDestroy()
        {
            StopAllCoroutines();
        }

        IEnumerator activateAbility()
        {
            yield return new WaitForSeconds(ActivationTime);
            if (IsPassive)
            {
                // A passive ability casts exactly once, at whatever the unit targets at that
                // moment, even null.
                yield return new WaitForSeconds(CastingTime);
                _ability.Cast(_unit.Target);
                yield break;
            }
            while (true)
            {
                // Cooldown counts from the last successful cast: with CooldownTime 5 and a cast at
                // 12 s, the check passes from 17 s on.
                var hasCooledDown = Time.time - _previousCast >= CooldownTime;
                if (_unit.Target != null)
                {
                    if (hasCooledDown && _ability.CanBeCast(_unit.Target))
                    {
                        _vfxController.PlayAbilityCasting();
                        // cast() reads _unit.Target again after this wait, and the target may have
                        // changed since CanBeCast approved it.
                        yield return new WaitForSeconds(CastingTime);
                        _vfxController.StopAbilityCasting();
                        cast();
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }

        void cast()
        {
            var castAttempt = _ability.Cast(_unit.Target);
            // A failed cast leaves _previousCast unchanged, so a later frame retries, going
            // through the casting delay again.
            if (!castAttempt) return;

            // Set the last cast time to now.
            resetCooldown();
            if (!PhotonNetwork.offlineMode)
            {
                // let all clients play the Ability animation
                var messageValue = new My_General.MessageValues();
                messageValue.Strings.Add("Ability");
                My_Network.RPCManager.Instance.AddCall(_animator.gameObject.name, "SetAnimTrigger", messageValue, "All");
            }
            else
            {
                // Play the ability animation
                _animator.SetTrigger(AnimatorAbilityHash);

            }
            _vfxController.PlayAbilityCast();

        }
    }
}
