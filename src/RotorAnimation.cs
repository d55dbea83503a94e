/*
 * Spins the main and tail rotors from rpm while the entity lives, and on the first frame after
 * death hands their spin over to their rigidbodies.
 */
using UnityEngine;

public class RotorAnimation : MonoBehaviour {
    public Transform rotor;
    public Transform tailRotor;
    public float rpm = 120.0f;

    private Damagable damagable;

    private bool wasAlive = true;

    void Awake() {
        damagable = GetComponent<Damagable>();
    }

    void Update () {
        // An rpm of 120 gives 720 degrees per second, and the tail rotor turns three times as
        // fast.
        float rotation = rpm * 360.0f / 60.0f;
        if (damagable.alive) {
            rotor.Rotate(Vector3.up * rotation * Time.deltaTime);
            tailRotor.Rotate(Vector3.up * rotation * Time.deltaTime * 3.0f);
        } else if (wasAlive) {
            wasAlive = false;
            // Angular velocity is in radians, hence the Deg2Rad conversion.
            rotor.GetComponent<Rigidbody>().angularVelocity = Vector3.up * rotation * Mathf.Deg2Rad;
            tailRotor.GetComponent<Rigidbody>().angularVelocity = Vector3.up * rotation * Mathf.Deg2Rad;
        }
    }
}
