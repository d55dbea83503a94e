/*
 * Shared readout colors: green for good, yellow for normal and red for bad.
 */
using UnityEngine;

public class Colors : MonoBehaviour {
    static public Color GOOD = Color.green;
    static public Color NORMAL = Color.yellow;
    static public Color BAD = Color.red;

    void Update () {
    }
}
