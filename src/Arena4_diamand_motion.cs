/*
 * Bobs the object up and down along a sine wave around its start position while spinning it about
 * the vertical axis.
 */
using UnityEngine;

public class Arena4_diamand_motion : MonoBehaviour {

    private Vector3 _startPosition;
    private float _randomPosition;

    public float Speed = 1f;
    public float Amplitude = 1f;
    public float RotationSpeed = 10f;

    void Start () {
        _startPosition = transform.position;
        // A random offset between -10 and 10 shifts both the wave and the spin, so instances don't
        // move in step.
        _randomPosition = Random.Range(-10f, 10f);
    }

    void Update () {
        transform.position = _startPosition + new Vector3(0,Amplitude*Mathf.Sin(Speed*Time.time + _randomPosition),0);
        transform.eulerAngles = new Vector3(0, RotationSpeed * Time.time + _randomPosition, 0);
    }
}
