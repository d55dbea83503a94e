/*
 * Aims the player's cannon and gun camera at the gunning target on every physics step and fires at
 * a fixed rate while trigger is set, spending ammunition and updating the ammo readout. The gun
 * camera zooms in when the gunning target has moved off the camera target, which CameraControl
 * does when it finds an enemy. Fire runs as a coroutine guarded by fireDelayed, so a held trigger
 * gives one shot per interval, or a dry click when the ammunition is gone.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CannonControl : MonoBehaviour {
    public Transform cannon;
    public Transform muzzle;
    public Camera gunCamera;
    public Transform gunCameraPointer;
    public Transform cameraTarget;
    public Transform gunningTarget;
    public GameObject projectileType;
    public GameObject dischargeEffectType;
    public GameObject clickEffectType;
    public Text indicator;
    public bool trigger;
    public int ammunitionAmount = 1200;

    private bool fireDelayed;

    private float roundsPerMinute = 625.0f;
    private float projectileForce = 6000.0f;
    private float targetCannonPitch = 12.5f;

    void FixedUpdate () {
        gunCameraPointer.LookAt(gunningTarget);
        gunCamera.transform.rotation = Quaternion.Slerp(gunCamera.transform.rotation, gunCameraPointer.transform.rotation, 0.1f);

        // CameraControl parks the gunning target on the camera target when no enemy is in range,
        // and in that case the view widens toward 45 degrees; otherwise it narrows toward 30.
        if ((gunningTarget.position - cameraTarget.position).magnitude < 0.1) {
            gunCamera.fieldOfView = Mathf.Lerp(gunCamera.fieldOfView, 45.0f, 0.02f);
        } else {
            gunCamera.fieldOfView = Mathf.Lerp(gunCamera.fieldOfView, 30.0f, 0.02f);
        }

        Quaternion rotation = cannon.rotation;
        cannon.LookAt(gunningTarget);
        cannon.rotation = Quaternion.Slerp(rotation, cannon.rotation, 0.05f);
        Vector3 cannonEuler = cannon.eulerAngles;
        Vector3 eulerAngles = transform.eulerAngles;
        // Unity reports x rotation in 0 to 360, so a body tilted back reads above 90 (for example
        // 350) and the cannon falls back to targetCannonPitch. Otherwise the pitch is the largest
        // of targetCannonPitch, the slerped aim and the body's pitch, so values of 5 and 20 give
        // 20.
        float pitch = eulerAngles.x > 90.0f
            ? targetCannonPitch
            : Mathf.Max(targetCannonPitch, Mathf.Max(cannonEuler.x, transform.eulerAngles.x));
        cannon.eulerAngles = new Vector3(pitch, cannonEuler.y, transform.eulerAngles.z);
        if (trigger && !fireDelayed) {
            StartCoroutine("Fire");
        }
    }

    IEnumerator Fire() {
        fireDelayed = true;
        if (ammunitionAmount > 0) {
            ammunitionAmount -= 1;
            indicator.text = ammunitionAmount.ToString();
            if (ammunitionAmount > 800) {
                indicator.color = Colors.GOOD;
            } else if (ammunitionAmount < 200) {
                indicator.color = Colors.BAD;
            } else {
                indicator.color = Colors.NORMAL;
            }
            GameObject effect = Instantiate(dischargeEffectType, muzzle.position, muzzle.rotation) as GameObject;
            effect.GetComponent<AudioSource>().pitch = Random.Range(0.95f, 1.05f);
            GameObject projectile = Instantiate(projectileType, muzzle.position, muzzle.rotation) as GameObject;
            projectile.GetComponent<Rigidbody>().AddForce(cannon.forward * projectileForce);
        } else {
            GameObject effect = Instantiate(clickEffectType, muzzle.position, muzzle.rotation) as GameObject;
            effect.GetComponent<AudioSource>().pitch = Random.Range(0.95f, 1.05f);
        }
        // 60 / 625 gives 0.096 seconds between rounds.
        yield return new WaitForSeconds(60.0f / roundsPerMinute);
        fireDelayed = false;
    }
}
