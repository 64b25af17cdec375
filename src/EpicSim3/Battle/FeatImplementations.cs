/*
 * Implements the on-hit feats that HealthController.applyFeats rolls for an attacker. Each Apply
 * gets the attacker, the receiver and that feat's FeatData. Modifier acts as a damage factor,
 * impulse strength or stun seconds, depending on the feat. Charge and Suicide post UnitFeatAttack
 * with a FeatAttackData, which HealthController turns into damage. Knockback pushes the receiver's
 * Rigidbody, and Stun pauses its behaviour tree through a coroutine running on the receiver.
 */
using System.Collections;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;
using Random = UnityEngine.Random;

namespace EpicSim3.Battle
{
    public class ChargeFeat: IFeat
    {
        private bool hasBeenTriggered;

        public void Apply(Unit attacker, Unit receiver, FeatData data)
        {
            // Damage and Modifier are read before nullifyFeat zeroes the stored modifier: Damage
            // 10 with Modifier 3 posts 30, and later Charge rolls from this attacker post 0.
            float damage = attacker.Damage;
            float modifier = data.Modifier;
            nullifyFeat(attacker);
            this.Post(Events.UnitFeatAttack, new FeatAttackData {Attacker = attacker, Damage = damage * modifier,Defender = receiver});

            // Without a Knockback feat, the Charge modifier becomes the impulse strength.
            var knockbackData = attacker.Data.Feats.Find(x => x.Type == FeatTypes.Knockback);
            if(knockbackData == null) 
                Debug.LogWarning("No knockback feat defined, using Charge Modifier");
            else
                modifier = knockbackData.Modifier;

            new KnockbackFeat().Apply(attacker, receiver, new FeatData{Modifier = modifier});
        }

        private void nullifyFeat(Unit attacker)
        {
            var chargeFeat = attacker.Data.Feats.Find(x => x.Type == FeatTypes.Charge);
            // Writes into the attacker's own feat list, so the zero persists in that data object.
            chargeFeat.Modifier = 0;
        }
    }

    public class FeatAttackData
    {
        public Unit Attacker;
        public Unit Defender;
        public float Damage;

        public override string ToString()
        {
            return string.Format("FeatData: {0}->{1}:{2}", Attacker.name, Defender.name, Damage);
        }
    }

    public class KnockbackFeat: IFeat
    {
        public void Apply(Unit attacker, Unit receiver, FeatData data)
        {
            var direction = receiver.transform.position - attacker.transform.position;
            // Direction runs from attacker to receiver; Modifier sets the impulse size regardless
            // of distance.
            receiver.GetComponent<Rigidbody>().AddForce(direction.normalized*data.Modifier, ForceMode.Impulse);
        }
    }

    public class StunFeat : IFeat
    {
        public void Apply(Unit attacker, Unit receiver, FeatData data)
        {
            // StartCoroutine cannot run on an inactive object, so inactive receivers are skipped.
            if (receiver.gameObject == null || receiver.gameObject.activeSelf == false)
            {
                return;
            }
            // Runs on the receiver, so Die's StopAllCoroutines on that unit ends the stun early
            // and the tree is not restarted.
            receiver.StartCoroutine(stun(receiver, data.Modifier));
        }

        IEnumerator stun(Unit unit, float modifier)
        {
            var treeOwner = unit.GetComponent<BehaviourTreeOwner>();

            treeOwner.StopBehaviour(true);

            // The animator flags are cleared only after the current frame ends, once the tree has
            // stopped.
            yield return new WaitForEndOfFrame();

            unit.GetComponent<Animator>().SetBool("Run", false);
            unit.GetComponent<Animator>().SetBool("Charge", false);
            unit.GetComponent<Animator>().SetBool("AttackBool", false);

            unit.SendMessage("PlayStunReceived", SendMessageOptions.DontRequireReceiver);

            yield return new WaitForSeconds(modifier);

            // A unit that died while stunned keeps its tree stopped.
            if (unit.Health > 0)
            {
                treeOwner.StartBehaviour();
            }

            unit.SendMessage("StopStunReceived", SendMessageOptions.DontRequireReceiver);

        }
    }

    public class SuicideFeat:IFeat
    {
        public void Apply(Unit attacker, Unit receiver, FeatData data)
        {
            // Defender equals attacker, which HealthController counts as self-inflicted; with
            // Defense below 100 the huge damage clamps Health to 0.
            this.Post(Events.UnitFeatAttack, new FeatAttackData
            {
                Attacker = attacker,
                Defender = attacker,
                Damage = float.MaxValue
            });
        }
    }
}
