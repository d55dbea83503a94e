/*
 * On the first collision, spawns an impact effect at the first contact point facing along the
 * surface normal and removes the projectile.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
    public GameObject impactEffectType;

	void OnCollisionEnter (Collision collision) {
        ContactPoint contact = collision.contacts[0];
        Instantiate(impactEffectType, contact.point, Quaternion.LookRotation(contact.normal));
        Destroy(gameObject);
    }
}
