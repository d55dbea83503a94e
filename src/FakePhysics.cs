/*
 * Fakes flight attitude: while the entity is alive, the body tilts from its local velocity and
 * turn rate, rotor sound pitch rises with forward speed and height is pinned to cruise altitude.
 * After death the sound stops and height is released.
 */
using UnityEngine;

public class FakePhysics : MonoBehaviour {
    public AudioSource rotorSound;

    private Rigidbody rb;
    private Damagable damagable;

    private float rotationFactor = 0.2f;
    private float yawToRollFactor = -10.0f;
    private float cruiseHeight = 15.0f;

    void Awake() {
        rb = GetComponent<Rigidbody>();
        damagable = GetComponent<Damagable>();
    }

    void Start() {
        rb.AddForce(transform.forward * 20000.0f);
    }

    void Update () {
        if (damagable.alive) {
            float pitchDegree = transform.InverseTransformDirection(rb.velocity).z;
            float rollDegree = transform.InverseTransformDirection(rb.velocity).x;
            float turnRate = rb.angularVelocity.y;
            float pitch = pitchDegree * rotationFactor;
            // Turning adds roll against the turn rate, so 0.5 radians per second gives -5 degrees.
            float roll = rollDegree * rotationFactor + turnRate * yawToRollFactor;
            // A forward speed of 30 raises the sound pitch to 1.1.
            rotorSound.pitch = 1.0f + Mathf.Abs(pitchDegree / 300.0f);
            Vector3 eulerAngles = transform.eulerAngles;
            transform.eulerAngles = new Vector3(pitch, eulerAngles.y, roll);
        } else {
            rotorSound.Stop();
        }
    }

    void FixedUpdate() {
        if (damagable.alive) {
            Vector3 position = transform.position;
            transform.position = new Vector3(position.x, cruiseHeight, position.z);
        }
    }
}
