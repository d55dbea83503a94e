/*
 * Deals damage on collision or trigger contact, but only across sides: good projectiles hurt bad
 * entities and bad projectiles hurt good entities.
 */
using UnityEngine;

public class Damager : MonoBehaviour {
    public float damage = 10.0f;

	void OnCollisionEnter (Collision collision) {
        MaybeDamage(collision.gameObject);
    }

    void OnTriggerEnter (Collider other) {
        MaybeDamage(other.gameObject);
    }

    void MaybeDamage(GameObject other) {
        // The Damagable is looked up on the touched object itself, so a child collider without its
        // own Damagable takes no damage.
        Damagable target = other.GetComponent<Damagable>();
        if (target) {
            if (gameObject.layer == (int) Layers.GoodProjectile && other.layer == (int) Layers.BadEntity) {
                target.Damage(damage, transform.position);
            }
            if (gameObject.layer == (int) Layers.BadProjectile && other.layer == (int) Layers.GoodEntity) {
                target.Damage(damage, transform.position);
            }
        }
    }
}
