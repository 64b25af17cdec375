/*
 * Deactivates its GameObject once lifetime seconds of scaled frame time have passed since each
 * enable; re-enabling restarts the countdown.
 */
using UnityEngine;

public class DisableByTime : MonoBehaviour
{
    public float lifetime;
    public float curLifeTime;
    private void OnEnable()
    {
        curLifeTime = lifetime;
    }

    // Update is called once per frame
    void Update()
    {
        curLifeTime -= Time.deltaTime;
        if (curLifeTime <= 0)
            gameObject.SetActive(false);
    }
}
