/*
 * Burns fuel on each physics step, kills the entity when the fuel runs out and keeps the readout's
 * value and color current.
 */
using UnityEngine;
using UnityEngine.UI;

public class FuelControl : MonoBehaviour {
    public Text fuelIndicator;
    public float fuelAmount = 100;
    public float fuelSeconds = 120.0f;

    private Damagable damagable;

    void Awake() {
        damagable = GetComponent<Damagable>();
    }

    void FixedUpdate () {
        if (fuelAmount > 0.0f) {
            // 100 / 120 / 50 is about 0.0167 per step, so at 50 steps per second a full 100 lasts
            // fuelSeconds.
            fuelAmount = fuelAmount - (100.0f / fuelSeconds / 50.0f);
        } else if (damagable.alive) {
            fuelAmount = 0.0f;
            // Clearing the effect means a fuel death spawns no explosion and switches nothing on.
            damagable.destructionEffectType = null;
            damagable.Expire(0.0f, transform.position);
        }
        fuelIndicator.text = fuelAmount.ToString("0");
        if (fuelAmount > 80) {
            fuelIndicator.color = Colors.GOOD;
        } else if (fuelAmount < 30) {
            fuelIndicator.color = Colors.BAD;
        } else {
            fuelIndicator.color = Colors.NORMAL;
        }
    }
}
