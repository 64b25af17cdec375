/*
 * Plays particle effects when attack events fire. It also keeps a set of trigger particle systems
 * playing while the EffectTrigger flag is on and stops them once it turns off. Update polls the
 * flag every frame, and EffectTriggerActiv records whether the trigger systems were started, so
 * they are played or stopped only when the flag changes.
 */
using UnityEngine;
using System.Collections;

public class EventAttack : MonoBehaviour {

	/// <summary>
    /// Particle's Lighting
    /// </summary>
	public GameObject [] ParticleSystemEvent1;
	public GameObject [] ParticleSystemEvent2;

    /// <summary>
    /// Ligações de efeitos na arma!
    /// </summary>
    public bool EffectTrigger;
    private bool EffectTriggerActiv;
    public GameObject[] TriggerParticleSystem;



	 public void AttackEvent1 () {

        foreach (GameObject ObjAux in ParticleSystemEvent1)
        {
            if (ObjAux != null) ObjAux.GetComponent <ParticleSystem>().Play();
        }

	 }

	 public void AttackEvent2 () {

        foreach (GameObject ObjAux in ParticleSystemEvent2)
        {
            if (ObjAux != null) ObjAux.GetComponent<ParticleSystem>().Play();
        }
    }


    void Update()
    {
        if (EffectTrigger)
        {
            if (!EffectTriggerActiv){
                // The coroutine sets EffectTriggerActiv before its first yield, so it starts only
                // once per activation rather than on every frame.
                StartCoroutine("ReactivatorPS");
            }
        }
        else
        {
            if (EffectTriggerActiv)
            {
                foreach (GameObject ObjAux in TriggerParticleSystem)
                {
                    if (ObjAux != null) ObjAux.GetComponent<ParticleSystem>().Stop();
                }
            }
            EffectTriggerActiv = false;
        }
    }

    IEnumerator ReactivatorPS()
    {
        foreach (GameObject ObjAux in TriggerParticleSystem)
        {
            if (ObjAux != null) ObjAux.GetComponent<ParticleSystem>().Play();
        }
        EffectTriggerActiv = true;
        yield return new WaitForSeconds(1);
    }

}
