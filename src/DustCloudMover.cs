/*
 * On each physics step, keeps the dust cloud level with this object horizontally at a fixed height
 * of 1.
 */
using UnityEngine;

public class DustCloudMover : MonoBehaviour {
    public Transform dustCloud;

    private float targetHeight = 1.0f;

    void FixedUpdate () {
        Vector3 position = transform.position;
        dustCloud.position = new Vector3(position.x, targetHeight, position.z);
    }
}
