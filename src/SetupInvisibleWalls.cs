/*
 * Places four wall transforms at the corners of a square whose half-width is size, turned to 45 or
 * 135 degrees so their lines form a diamond; ExecuteInEditMode makes this happen in the editor
 * too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetupInvisibleWalls : MonoBehaviour {
    public Transform nw;
    public Transform sw;
    public Transform se;
    public Transform ne;
    public float size = 100.0f;
    public float height = 25.0f;
    public float thickness = 5.0f;

	void Start () {
        // For a size of 100 each wall is 300 long, a little more than the 283 edge between the
        // diamond's tips at ±200 on each axis, so the corners close.
        float width = size * 3.0f;
        nw.position = new Vector3(size, 0.0f, size);
        nw.eulerAngles = new Vector3(0.0f, 45.0f, 0.0f);
        nw.localScale = new Vector3(width, height, thickness);
        sw.position = new Vector3(-size, 0.0f, size);
        sw.eulerAngles = new Vector3(0.0f, 135.0f, 0.0f);
        sw.localScale = new Vector3(width, height, thickness);
        se.position = new Vector3(-size, 0.0f, -size);
        se.eulerAngles = new Vector3(0.0f, 45.0f, 0.0f);
        se.localScale = new Vector3(width, height, thickness);
        ne.position = new Vector3(size, 0.0f, -size);
        ne.eulerAngles = new Vector3(0.0f, 135.0f, 0.0f);
        ne.localScale = new Vector3(width, height, thickness);
    }
}
