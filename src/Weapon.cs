/*
 * Fires projectiles from the muzzle at a fixed rate while trigger is set, each shot spending one
 * round, and plays a click instead once the rounds run out. Attacker sets trigger and reads
 * ammunitionAmount.
 */
using UnityEngine;
using System.Collections;

public class Weapon : MonoBehaviour {
    public Transform muzzle;
    public GameObject projectileType;
    public GameObject dischargeEffectType;
    public GameObject clickEffectType;
    public bool trigger;
    public int ammunitionAmount = 30;

    private bool fireDelayed;

    private float roundsPerMinute = 600.0f;
    private float projectileForce = 6000.0f;
    
    void FixedUpdate () {
        if (trigger && !fireDelayed) {
            StartCoroutine("Fire");
        }
    }

    IEnumerator Fire() {
        // fireDelayed is set before the wait, so FixedUpdate cannot start a second shot within the
        // interval.
        fireDelayed = true;
        if (ammunitionAmount > 0) {
            ammunitionAmount -= 1;
            GameObject effect = Instantiate(dischargeEffectType, muzzle.position, muzzle.rotation) as GameObject;
            effect.GetComponent<AudioSource>().pitch = Random.Range(0.95f, 1.05f);
            GameObject projectile = Instantiate(projectileType, muzzle.position, muzzle.rotation) as GameObject;
            projectile.GetComponent<Rigidbody>().AddForce(muzzle.forward * projectileForce);
        } else {
            GameObject effect = Instantiate(clickEffectType, muzzle.position, muzzle.rotation) as GameObject;
            effect.GetComponent<AudioSource>().pitch = Random.Range(0.95f, 1.05f);
        }
        // 60 / 600 gives 0.1 seconds between shots, so the default 30 rounds last three seconds of
        // fire.
        yield return new WaitForSeconds(60.0f / roundsPerMinute);
        fireDelayed = false;
    }
}
