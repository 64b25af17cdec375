using UnityEngine;

public class PSCircleMove : MonoBehaviour {

    public Vector3 speed;

    // Use this for initialization
    void Start () {
        
    }

    // Update is called per frame
    void Update () {
        // speed is in degrees per second per axis. Scaling by deltaTime keeps the turn rate
        // independent of frame rate.
        transform.Rotate( speed * Time.deltaTime);
    }
}
