/*
 * Gives an entity a weapon by chance when it starts, then on each physics step, while it is alive
 * and has ammunition, searches a sphere for the living good entity with the highest target
 * priority. It turns the body and arm toward that entity and holds the weapon's trigger while one
 * is found. FixedUpdate reads the Damagable and weapon that Start stores, so Start must run first.
 * After death the weapon is unparented so it stays in the world, and its trigger is released.
 */
using UnityEngine;

public class Attacker : MonoBehaviour {
    public Transform arm;
    public Transform hand;
    public GameObject weaponType;
    public float weaponChance;
    public bool haveWeapon;

    private GameObject weapon;
    private Weapon weaponScript;
    private Transform target;
    private Damagable damagable;

    private float attackRadius = 30.0f;
    private int layerMask = (int) Layers.GoodEntityMask;

    void Start () {
        // Random.value falls in 0 to 1, so a weaponChance of 0.3 arms about three entities in ten,
        // and a value of 1 or more arms every entity.
        if (Random.value <= weaponChance) {
            weapon = Instantiate(weaponType, hand.position, hand.rotation) as GameObject;
            weapon.transform.SetParent(hand);
            weaponScript = weapon.GetComponent<Weapon>();
            haveWeapon = true;
        }
        damagable = GetComponent<Damagable>();
    }

    void FixedUpdate() {
        if (damagable.alive) {
            if (weapon && weaponScript.ammunitionAmount > 0) {
                /* Apparently we have a weapon, make sure it's enabled. */
                
                FindGunningTarget();
                if (target) {
                    // Aiming at an entity drops this entity's own lenience to zero, and Damagable
                    // treats that as authorization on its next physics step.
                    damagable.lenience = 0.0f;
                    transform.LookAt(target);
                    Vector3 eulerAngles = transform.eulerAngles;
                    // Only the yaw is kept, so the body turns level while the arm alone tilts
                    // toward the target.
                    transform.eulerAngles = new Vector3(0.0f, eulerAngles.y, 0.0f);
                    arm.LookAt(target);
                } else {
                    arm.localEulerAngles = Vector3.zero;
                }

                weaponScript.trigger = target != null;
            } else if (weaponScript) {
                /* Still need to disable the weapon, because this entity may have used
                 * to have a weapon when the authority's attention was focused on them
                 * and they're only taking control of it now.
                 */

                weaponScript.trigger = false;
            }
        } else {
            /* Dead.  Detach our weapon (if any) and disable it. */

            if (weapon) {
                weapon.transform.SetParent(null, true);
            }

            if (weaponScript) {
                weaponScript.trigger = false;
            }
        }
    }


    void FindGunningTarget() {
        Collider[] colliders = Physics.OverlapSphere(transform.position, attackRadius, layerMask);
        float targetPriority = 0.0f;
        Collider best = null;
        for (int i = 0; i < colliders.Length; i++) {
            Damagable entity = colliders[i].gameObject.GetComponentInParent<Damagable>();
            // A priority must beat the running best, which starts at 0, so entities with zero or
            // negative priority are never picked and ties keep the first collider found.
            if (entity && entity.alive && entity.targetPriority > targetPriority) {
                best = colliders[i];
                targetPriority = entity.targetPriority;
            }
        }
        if (best) {
            target = best.transform;
        } else {
            target = null;
        }
    }
}
