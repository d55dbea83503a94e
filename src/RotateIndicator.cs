/*
 * Holds this object at a fixed world yaw of 45 degrees every frame, whatever its parent does.
 */
using UnityEngine;

public class RotateIndicator : MonoBehaviour {
    void Update () {
        transform.eulerAngles = new Vector3(0.0f, 45.0f, 0.0f);
    }
}
