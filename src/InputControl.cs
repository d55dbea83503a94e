/*
 * While alive, turns player input into forces on the craft and into the cannon trigger. After
 * death or on reaching the exit, it waits five seconds and then lets Fire1 reload the level.
 */
using UnityEngine;
using System.Collections;

public class InputControl : MonoBehaviour {
    public Rigidbody self;
    public CannonControl cannon;
    public GameObject exit;
    public GameState gameState;

    private Damagable damagable;

    private bool deathWait;
    private bool deathControls;
    private float yawForce = 150000.0f;
    private float strafeForce = 25000.0f;
    private float pitchForce = 150000.0f;

    void Awake() {
        damagable = GetComponent<Damagable>();
    }

    void FixedUpdate() {
        if (deathControls) {
            if (Input.GetButton("Fire1")) {
                Application.LoadLevel("OperationIlaaj");
            }
        } else if (!deathWait && damagable.alive) {
            float yaw = Input.GetAxis("Horizontal");
            float pitch = Input.GetAxis("Vertical");
            // Pushing forward past 0.1 halves the turning torque, so full yaw at full forward
            // gives 75000.
            bool slowRotation = pitch > 0.1f;
            float rotationModifier = slowRotation ? 0.5f : 1.0f;
            self.AddTorque(Vector3.up * yaw * yawForce * rotationModifier);
            // Yaw input also pushes the craft sideways in local space, so turning makes it drift.
            self.AddRelativeForce(Vector3.right * yaw * strafeForce);
            self.AddRelativeForce(Vector3.forward * pitch * pitchForce);
            cannon.trigger = Input.GetButton("Fire1");
        } else {
            if (!deathWait) {
                // Once the wait is running, deathWait stops further starts and keeps flight input
                // blocked.
                StartCoroutine("EnableGameEndControls");
            }
            cannon.trigger = false;
        }
    }

    IEnumerator EnableGameEndControls() {
        deathWait = true;
        yield return new WaitForSeconds(5.0f);
        deathControls = true;
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject == exit) {
            StartCoroutine("EnableGameEndControls");
            gameState.Success();
        }
    }
}
