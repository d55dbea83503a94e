/*
 * While the player is alive, each frame places a camera target a fixed distance ahead of the body
 * at a fixed height, eases the camera toward a point behind it and puts the gunning target on the
 * highest priority bad entity near the camera target. After death the camera drifts slowly back
 * toward the body. The scan also wears down the lenience of unauthorized entities it sees, so
 * keeping them in view leads to their authorization in Damagable.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {
    public Transform myCamera;
    public Transform cameraTarget;
    public Transform gunningTarget;

    private Damagable damagable;

    private float cameraDistance = 150.0f;
    private float targetDistance = 45.0f;
    private float targetHeight = 1.0f;
    private float gunningRadius = 15.0f;
    private int layerMask = (int)Layers.BadEntityMask;

    void Awake() {
        damagable = GetComponent<Damagable>();
    }

    void LateUpdate () {
        if(damagable.alive) {
            Vector3 forward = transform.forward;
            // Dropping the vertical part keeps a pitched body from tilting the target point up or
            // down.
            Vector3 flatForward = new Vector3(forward.x, 0.0f, forward.z).normalized;
            Vector3 position = transform.position;
            Vector3 target = new Vector3(position.x, targetHeight, position.z) + flatForward * targetDistance;
            cameraTarget.position = target;
            FindGunningTarget();
            Vector3 cameraPosition = target - myCamera.forward * cameraDistance;
            // A lerp factor of 0.1 closes a tenth of the remaining gap each frame, and the dead
            // branch uses 0.01 for a much slower drift.
            myCamera.position = Vector3.Lerp(myCamera.position, cameraPosition, 0.1f);
        } else {
            Vector3 cameraPosition = transform.position - myCamera.forward * cameraDistance;
            myCamera.position = Vector3.Lerp(myCamera.position, cameraPosition, 0.01f);
        }
    }

    void FindGunningTarget() {
        Collider[] colliders = Physics.OverlapSphere(cameraTarget.position, gunningRadius, layerMask);
        float targetPriority = 0.0f;
        Collider best = null;
        for (int i = 0; i < colliders.Length; i++) {
            Damagable entity = colliders[i].gameObject.GetComponent<Damagable>();
            if (entity && entity.alive) {
                if (!entity.authorized) {
                    Attacker attacker = colliders[i].gameObject.GetComponent<Attacker>();
                    if (attacker && attacker.haveWeapon) {
                        // An armed Attacker loses 1 per scan and any other entity loses 0.1, so
                        // from the default 100 an armed one is authorized after about 100 frames
                        // in view and an unarmed one after about 1000.
                        entity.lenience -= 1.0f;
                    } else {
                        entity.lenience -= 0.1f;
                    }
                }

                if (entity.targetPriority > targetPriority) {
                    best = colliders[i];
                    targetPriority = entity.targetPriority;
                }
            }
        }
        if (best) {
            gunningTarget.position = best.transform.position;
        } else {
            gunningTarget.position = cameraTarget.position;
        }
    }
}
