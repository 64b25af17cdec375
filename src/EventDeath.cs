/*
 * Hides skinned meshes and plays death particles when the death event fires, and shows the meshes
 * again on the restore event.
 */
using UnityEngine;
using System.Collections;

public class EventDeath : MonoBehaviour {

	/// <summary>
	/// Objeto que recebe o efeito
	/// </summary>
	public GameObject [] mesh;

	/// <summary>
	///Particle´s efeito
	/// </summary>
	public GameObject [] ParticleSystem;

	/// <summary>
	/// Animação do Efeito!
	/// </summary>
	public Animator Animator;

	public void DeathEvent () {
		// Entries of mesh are not null-checked, unlike the particle entries, so each must be set
		// and carry a SkinnedMeshRenderer.
		foreach (GameObject ObjAux in mesh)
		{
			ObjAux.GetComponent<SkinnedMeshRenderer>().enabled = false;
		}
        foreach (GameObject ObjAux in ParticleSystem)
        {
            if (ObjAux != null) ObjAux.GetComponent<ParticleSystem>().Play();
        }
	}

	public void RestoreRenderEvent(){
        foreach (GameObject ObjAux in mesh)
        {
            ObjAux.GetComponent<SkinnedMeshRenderer>().enabled = true;
        }
    }
    IEnumerator FadeIn(GameObject id)
    {
        for (float i = 1f; i >= 0; i -= Time.deltaTime)
        {
            yield return new WaitForSeconds(2.7f);
            id.GetComponent<SkinnedMeshRenderer>().enabled = true;
        }
    }

    IEnumerator FadeOut(GameObject id)
    {
        // i counts down from 1 to 0 by frame time, so the fade lasts about one second:
        // transparency goes from 1 to 0 and the dissolve level from 0 to 1.
        for (float i = 1f; i >= 0; i -= Time.deltaTime)
        {
            if (id.GetComponent<Renderer>().material.shader.ToString() == "Unlit/Transparent_HB2 (UnityEngine.Shader)")
                id.GetComponent<Renderer>().material.SetFloat("_Transparency", i);
            if (id.GetComponent<Renderer>().material.shader.ToString() == "Unlit/Unlit_Dissolve_HB (UnityEngine.Shader)")
                id.GetComponent<Renderer>().material.SetFloat("_Level", 1 - i);
            yield return null;
        }
    }

}
