/*
 * Every half second, copies the Animator bool named by AnimatorValue onto ObjectToCheck,
 * activating it when true and deactivating it otherwise; polling starts only if this object has an
 * Animator.
 */
using UnityEngine;
using System.Collections;

public class AnimatorEnabledObject : MonoBehaviour
{
    public GameObject ObjectToCheck;
    public string AnimatorValue;
    private Animator _anim;

    // Start is called before the first frame update.
    void Start()
    {
        _anim = GetComponent<Animator>();
        if (_anim != null)
        {
            StartCoroutine("Check");
        }
    }
    
    public IEnumerator Check()
    {
        while(true)
        {
            yield return new WaitForSeconds(0.5f);
            if(_anim.GetBool(AnimatorValue))
            {
                ObjectToCheck.ActivateItem();
            }
            else
            {
                ObjectToCheck.DeactivateItem();
            }
        }
    }
}
