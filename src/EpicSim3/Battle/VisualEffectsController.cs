/*
 * Plays and stops a unit's particle effects and keeps them in step across the network. Each Play
 * or Stop method first, on the master client, queues an RPC through RPCManager naming this
 * object's transform and the same method for the other clients, then acts on the local particle
 * systems. Most send the RPC only when the first system in the list is not already in the
 * requested state, so repeated calls are not rebroadcast. Remote clients are not master, so
 * running the RPC there does not echo back. Ability effects also message an audio receiver on the
 * same object.
 */
using System;
using System.Collections.Generic;
using My_General;
using My_Network;
using UnityEngine;

namespace EpicSim3.Battle
{
    public class VisualEffectsController : MonoBehaviour
    {
        public List<ParticleSystem> attack;

        [SerializeField] private List<ParticleSystem> feat_attack;
        [SerializeField] private List<GameObject> FeatAttackObj = new List<GameObject>();
        [SerializeField] private List<ParticleSystem> abilityPassive;
        [SerializeField] private List<ParticleSystem> abilityCast;
        [SerializeField] private List<ParticleSystem> abilityCasting;
        [SerializeField] private List<ParticleSystem> healReceived;
        [SerializeField] private List<ParticleSystem> stunReceived;
        [SerializeField] private List<ParticleSystemsWithId> buffReceived;

        /// <summary>
        /// Stops the passive and casting ability effects and every buff entry; attack, feat, cast,
        /// heal and stun effects are left untouched.
        /// </summary>
        public void StopAllParticles()
        {
            StopAbilityPassive();
            StopAbilityCasting();

            for (int i = 0; i < buffReceived.Count; i++)
            {
                StopBuffReceived(buffReceived[i].Id);
            }
        }

        public void PlayAttack()
        {
            // No isPlaying guard here, so the master broadcasts on every attack.
            if (NetworkMethods.IsMaster())
            {
                RPCManager.Instance.AddCall(transform.name, "PlayAttack", "Others");
            }

            attack.ForEach(x => x.Play());
        }

        public void PlayFeatAttack()
        {
            if (NetworkMethods.IsMaster() && transform != null &&
                feat_attack.Count > 0 && !feat_attack[0].isPlaying)
            {
                RPCManager.Instance.AddCall(transform.name, "PlayFeatAttack", "Others");
            }

            // Feat objects are activated and unparented while keeping their world pose, so they
            // stay where they appeared instead of following the unit.
            FeatAttackObj.ForEach(x => GeneralCalls.ActivateItem(x));
            FeatAttackObj.ForEach(x => x.transform.SetParent(null, true));
            feat_attack.ForEach(x => x.Play());
        }

        public void PlayAbilityCast()
        {
            if (NetworkMethods.IsMaster() && transform != null && abilityCast.Count > 0 && !abilityCast[0].isPlaying)
            {
                RPCManager.Instance.AddCall(transform.name, "PlayAbilityCast", "Others");
            }

            abilityCast.ForEach(x => x.Play());

            // Audio is requested only when the unit has cast effects; no error if no component
            // handles PlayAbilityAudio.
            if (abilityCast.Count > 0)
            {
                gameObject.SendMessage("PlayAbilityAudio", SendMessageOptions.DontRequireReceiver);
            }
        }

        public void PlayAbilityPassive()
        {
            if (NetworkMethods.IsMaster() && transform != null && abilityPassive.Count > 0 && !abilityPassive[0].isPlaying)
            {
                RPCManager.Instance.AddCall(transform.name, "PlayAbilityPassive", "Others");
            }

            abilityPassive.ForEach(x => x.Play());

            if (abilityPassive.Count > 0)
            {
                gameObject.SendMessage("PlayAbilityAudio", SendMessageOptions.DontRequireReceiver);
            }
        }

        public void PlayAbilityCasting()
        {
            if (NetworkMethods.IsMaster() && transform != null && abilityCasting.Count > 0 && !abilityCasting[0].isPlaying)
            {
                RPCManager.Instance.AddCall(transform.name, "PlayAbilityCasting", "Others");
            }

            abilityCasting.ForEach(x => x.Play());
        }

        public void PlayHealReceived()
        {
            if (NetworkMethods.IsMaster() && transform != null && healReceived.Count > 0 && !healReceived[0].isPlaying)
            {
                RPCManager.Instance.AddCall(transform.name, "PlayHealReceived", "Others");
            }

            healReceived.ForEach(x => x.Play());
        }

        public void PlayStunReceived()
        {
            if (NetworkMethods.IsMaster() && transform != null && stunReceived.Count > 0 && !stunReceived[0].isPlaying)
            {
                RPCManager.Instance.AddCall(transform.name, "PlayStunReceived", "Others");
            }

            stunReceived.ForEach(x => x.Play());
        }

        /// <summary>
        /// Broadcasts only if the stun effect is currently playing, mirroring the guard on the play
        /// side.
        /// </summary>
        public void StopStunReceived()
        {
            if (NetworkMethods.IsMaster() && transform != null && stunReceived.Count > 0 && stunReceived[0].isPlaying)
            {
                RPCManager.Instance.AddCall(transform.name, "StopStunReceived", "Others");
            }

            stunReceived.ForEach(x => x.Stop());
        }

        /// <summary>
        /// PunRPC lets Photon invoke this directly; the buff id travels as an extra RPC argument.
        /// </summary>
        [PunRPC]
        public void PlayBuffReceived(int unitId)
        {
            // First entry whose Id matches; with no match nothing plays and nothing is sent.
            var particleSystems = buffReceived.Find(x => x.Id == unitId);

            if (NetworkMethods.IsMaster() && transform != null && particleSystems != null && particleSystems.ParticleSystems.Count > 0 && !particleSystems.ParticleSystems[0].isPlaying)
            {
                RPCManager.Instance.AddCall(transform.name, "PlayBuffReceived", unitId, "Others");
            }

            if (particleSystems != null)
            {
                particleSystems.ParticleSystems.ForEach(x => x.Play());
            }
        }

        [PunRPC]
        public void StopBuffReceived(int unitId)
        {
            var particleSystems = buffReceived.Find(x => x.Id == unitId);

            if (NetworkMethods.IsMaster() && transform != null && particleSystems != null && particleSystems.ParticleSystems.Count > 0 && particleSystems.ParticleSystems[0].isPlaying)
            {
                RPCManager.Instance.AddCall(transform.name, "StopBuffReceived", unitId, "Others");
            }

            if (particleSystems != null)
            {
                particleSystems.ParticleSystems.ForEach(x => x.Stop());
            }
        }

        public void StopAttack()
        {
            if (NetworkMethods.IsMaster() && attack.Count > 0 && attack[0].isPlaying)
            {
                RPCManager.Instance.AddCall(transform.name, "StopAttack", "Others");
            }

            attack.ForEach(x => x.Stop());
        }

        public void StopAbilityPassive()
        {
            if (NetworkMethods.IsMaster() && abilityPassive.Count > 0 && abilityPassive[0].isPlaying)
            {
                RPCManager.Instance.AddCall(transform.name, "StopAbilityPassive", "Others");
            }

            abilityPassive.ForEach(x => x.Stop());
            // Sent even when the list is empty, unlike the two ability play methods, which request
            // audio only for non-empty lists.
            gameObject.SendMessage("StopAbilityAudio", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Unit.Init calls this, so a reinitialised unit does not keep showing a cast in progress.
        /// </summary>
        public void StopAbilityCasting()
        {
            if (NetworkMethods.IsMaster() && abilityCasting.Count > 0 && abilityCasting[0].isPlaying)
            {
                RPCManager.Instance.AddCall(transform.name, "StopAbilityCasting", "Others");
            }

            abilityCasting.ForEach(x => x.Stop());
            gameObject.SendMessage("StopAbilityAudio", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Groups the particle systems for one buff under the id that PlayBuffReceived and
        /// StopBuffReceived look up.
        /// </summary>
        [Serializable]
        public class ParticleSystemsWithId
        {
            public int Id;
            public List<ParticleSystem> ParticleSystems;
        }
    }
}
