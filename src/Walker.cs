/*
 * Drives a NavMeshAgent through a list of destinations, pausing at each one for its delay, and
 * after the last one carries on from loopDestination. With no destinations the agent is disabled
 * and the walker stays put.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Destination {
    public Transform transform;
    public float delay;
}

public class Walker : MonoBehaviour {
    public Destination[] destinations;
    public int currentDestination;
    public int loopDestination;

    private NavMeshAgent agent;
    private bool waiting;

    private float maxDistance = 5.0f;

    void Awake() {
        agent = GetComponent<NavMeshAgent>();
    }

    Destination CurrentDestination() {
        return destinations[currentDestination];
    }

    void Start () {
        if (destinations.Length > 0) {
            agent.destination = CurrentDestination().transform.position;
        } else {
            agent.enabled = false;
        }
    }

    void FixedUpdate() {
        if (agent.enabled && !waiting) {
            // Coming within 5 units counts as arrival, and waiting stops a new coroutine from
            // starting on every step of the pause.
            float distance = (transform.position - CurrentDestination().transform.position).magnitude;
            if (distance < maxDistance) {
                /* Close enough, retarget. */
                StartCoroutine("SetNextDestination");
            }
        }
    }

    IEnumerator SetNextDestination() {
        waiting = true;
        yield return new WaitForSeconds(CurrentDestination().delay);
        waiting = false;
        // With four destinations and a loopDestination of 1, the order is 0, 1, 2, 3, 1, 2, 3 and
        // so on.
        if (currentDestination < destinations.Length - 1) {
            currentDestination++;
        } else {
            currentDestination = loopDestination;
        }
        agent.destination = CurrentDestination().transform.position;
    }
}
