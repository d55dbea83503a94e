/*
 * Places a dust cloud where a ray along this object's forward axis first hits scenery or any
 * entity, and hides it when nothing is hit or the owning entity is dead.
 */
using UnityEngine;

public class DustCloudCaster : MonoBehaviour {
    public GameObject dustCloudType;

    private GameObject dustCloud;
    private Damagable damagable;

    private int layerMask = ((int)Layers.SceneryMask | (int)Layers.GoodEntityMask | (int)Layers.BadEntityMask);

    void Awake() {
        damagable = GetComponentInParent<Damagable>();
    }

    void Start () {
        // Each caster creates one cloud here and reuses it on every frame.
        dustCloud = Instantiate(dustCloudType);
    }

    void Update () {
        RaycastHit hit;
        if (damagable.alive && Physics.Raycast(transform.position, transform.forward, out hit, Mathf.Infinity, layerMask)) {
            dustCloud.transform.position = hit.point;
            dustCloud.SetActive(true);
        } else {
            dustCloud.SetActive(false);
        }
    }
}
