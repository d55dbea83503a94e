/*
 * Tracks an entity's armor, whether it is alive and how it stands toward the player, and reports
 * deaths to the scene's GameState. Damage lowers armor and recolors the armor readout, and Expire
 * ends the entity, scores the death by whether it was authorized, then either destroys it or
 * leaves it as a loose physics wreck. Authorization follows lenience, which CameraControl and
 * Attacker lower, and once granted it spreads to nearby entities on the same layer. Awake must
 * find an object named GameState before Start or FixedUpdate use it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Damagable : MonoBehaviour {
    public float armor = 10;
    public float targetPriority = 1.0f;
    public Text armorIndicator;
    public GameObject fofIndicatorType;

    private GameObject fofIndicator;
    private Image fofImage;
    private bool friend;

    public bool alive = true;
    public bool authorized;
    public GameObject damageEffectType;
    public GameObject destructionEffectType;
    public Vector3 effectOffset;
    public GameObject[] activateOnDestruction;
    public bool autoDestroy = true;
    public bool insurgent;
    public int innocentInhabitants;
    /// <summary>
    /// Counts down toward authorization, and a living entity at 0 or below is authorized on its
    /// next physics step.
    /// </summary>
    public float lenience = 100.0f;

    public GameState gameState;

    public void Awake() {
        gameState = GameObject.Find("GameState").GetComponent<GameState>();
    }

    public void Start() {
        if (armorIndicator) {
            armorIndicator.text = armor.ToString();
            armorIndicator.color = Colors.GOOD;
        }

        // Only entities on the GoodEntity layer count as friends, and Expire scores no death for a
        // friend.
        if (gameObject.layer == (int) Layers.GoodEntity) {
            friend = true;
        }

        if (fofIndicatorType) {
            fofIndicator = Instantiate(fofIndicatorType);
            fofIndicator.transform.SetParent(transform, false);
            // Offsets the indicator by effectOffset, the same offset used to place damage and
            // destruction effects.
            fofIndicator.transform.Translate(effectOffset);
            fofImage = fofIndicator.GetComponentInChildren<Image>();
            if (friend) {
                fofImage.color = Colors.GOOD;
            } else {
                fofImage.color = Colors.NORMAL;
            }
        }

        if (insurgent) {
            // Counted in Start, so each insurgent adds one to the potential total once.
            gameState.AddPotentialInsurgent(gameObject);
        }
    }

    void FixedUpdate() {
        // Authorization happens once and only while alive: it is counted as found, turns the
        // indicator red and spreads to neighbours on the same layer.
        if (alive && !authorized && lenience <= 0.0f) {
            authorized = true;
            gameState.AddInsurgent(gameObject);
            
            if (fofImage) {
                fofImage.color = Colors.BAD;
            }

            MakeFriendsComplicit();
        }
    }

    public void Damage(float damage, Vector3 source) {
        if (alive) {
            armor -= damage;

            if (armorIndicator) {
                armorIndicator.text = armor.ToString();
                // With the default armor of 10, any hit leaves armor below 200, so the readout
                // turns from green to red on the first hit.
                if (armor > 400.0f) {
                    armorIndicator.color = Colors.GOOD;
                } else if (armor < 200.0f) {
                    armorIndicator.color = Colors.BAD;
                } else {
                    armorIndicator.color = Colors.NORMAL;
                }
            }
            
            if (damageEffectType) {
                Instantiate(damageEffectType, transform.position + effectOffset, transform.rotation);
            }
            
            // Damage does nothing once alive is false, and Expire clears it, so this branch runs
            // once per entity.
            if (armor <= 0.0f) {
                if (fofIndicator) {
                    Destroy(fofIndicator);
                }
                Expire(damage, source);
            }
        }
    }

    public void Expire(float damage, Vector3 source) {
        alive = false;
        // An authorized insurgent counts as an insurgent kill and its inhabitants as collateral,
        // while without authorization both count as unauthorized. An unauthorized insurgent with 3
        // inhabitants adds 1 and then 3, for 4 unauthorized kills.
        if (!friend) {
            if (insurgent) {
                if (authorized) {
                    gameState.KillInsurgent(gameObject);
                } else {
                    gameState.UnauthorizedKills(1);
                }
            }
            if (innocentInhabitants > 0) {
                if (authorized) {
                    gameState.CollateralKills(innocentInhabitants);
                } else {
                    gameState.UnauthorizedKills(innocentInhabitants);
                }
            }
        }
        if (destructionEffectType) {
            Instantiate(destructionEffectType, transform.position + effectOffset, transform.rotation);
            // Objects in activateOnDestruction are switched on only when a destruction effect is
            // set, and FuelControl clears that effect before a fuel death.
            foreach (GameObject toActivate in activateOnDestruction) {
                toActivate.SetActive(true);
            }
        }
        if (autoDestroy) {
            Destroy(gameObject);
        } else {
            // Without autoDestroy the body stays as a wreck: navigation stops and the rigidbodies
            // turn dynamic so the blast can throw them.
            NavMeshAgent navMeshAgent = GetComponent<NavMeshAgent>();
            if (navMeshAgent) {
                navMeshAgent.enabled = false;
            }
            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb) {
                rb.isKinematic = false;
                rb.drag = 0;
                // Bodies with a mass of 500 or more also get a large spin about the vertical axis.
                if (rb.mass >= 500.0f) {
                    rb.AddTorque(Vector3.up * 10000000.0f);
                }
                foreach (Rigidbody childrb in GetComponentsInChildren<Rigidbody> () ) {
                    childrb.isKinematic = false;
                    // Children get a tenth of the body's blast force, both with radius 30 and
                    // upward modifier 2, and a damage of 0, as from fuel loss, applies no force.
                    childrb.AddExplosionForce(damage * 10.0f, source, 30.0f, 2.0f);
                }
                rb.AddExplosionForce(damage * 100.0f, source, 30.0f, 2.0f);
            }
        }
    }

    /// <summary>
    /// Within 20 units, every unauthorized entity on the same layer is set to authorize on its next
    /// step if it is alive, so the spread carries on through them.
    /// </summary>
    void MakeFriendsComplicit() {
        // The mask 1 << gameObject.layer matches only this entity's own layer.
        Collider[] colliders = Physics.OverlapSphere(transform.position, 20.0f, 1 << gameObject.layer);
        foreach(Collider collider in colliders) {
            Damagable damagable = collider.gameObject.GetComponentInParent<Damagable>();
            if (damagable && !damagable.authorized) {
                damagable.lenience = 0.0f;
            }
        }
    }
}
