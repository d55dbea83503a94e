/*
 * Holds the mission counters that Damagable reports into and shows them on a canvas while Fire3 is
 * held, or without pause once Success has run. Each kill category also adds a random number of
 * created insurgents, which Success reports along with a rank.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameState : MonoBehaviour {
    public int potentialInsurgents;
    public int insurgents;
    public int killedInsurgents;
    public int innocentInsurgents;
    public int createdInsurgents;
    public int collateralKills;
    public int unauthorizedKills;
    public Canvas canvas;
    public Text statusIndicator;
    public Text potentialIndicator;
    public Text foundIndicator;
    public Text killedIndicator;
    public Text collateralIndicator;
    public Text unauthorizedIndicator;
    public Text notesIndicator;
    public Text rankIndicator;

    private bool alwaysShow;

    public void AddPotentialInsurgent(GameObject obj) {
        potentialInsurgents += 1;
    }

    public void AddInsurgent(GameObject obj) {
        insurgents += 1;
    }

    public void KillInsurgent(GameObject obj) {
        // The object must carry an Attacker: armed insurgents count as kills, and unarmed ones are
        // scored as one collateral casualty.
        Attacker attacker = obj.GetComponent<Attacker>();
        if (attacker.haveWeapon) {
            killedInsurgents += 1;
            // Random.value times 2.5 floors to 0, 1 or 2 new insurgents.
            createdInsurgents += (int) Mathf.Floor(Random.value * 2.5f);
        } else {
            CollateralKills(1);
        }
    }

    public void CollateralKills(int count) {
        collateralKills += count;
        // For a count of 2 the product runs from 0 to 7, so 0 to 7 insurgents are added.
        createdInsurgents += (int) Mathf.Floor(Random.value * count * 3.5f);
    }

    public void UnauthorizedKills(int count) {
        unauthorizedKills += count;
        createdInsurgents += (int) Mathf.Floor(Random.value * count * 3.5f);
    }

    public void Update () {
        if (alwaysShow || Input.GetButton("Fire3")) {
            canvas.gameObject.SetActive(true);
            potentialIndicator.text = string.Format("{0}", potentialInsurgents);
            foundIndicator.text = string.Format("{0}", insurgents);
            killedIndicator.text = string.Format("{0}", killedInsurgents);
            // The count picks between singular, plural and none texts.
            if (collateralKills == 1) {
                collateralIndicator.text = "1 casualty";
            } else if (collateralKills > 0) {
                collateralIndicator.text = string.Format("{0} casualties", collateralKills);
            } else {
                collateralIndicator.text = "None";
            }
            if (unauthorizedKills == 1) {
                unauthorizedIndicator.text = "1 casualty";
            } else if (unauthorizedKills > 0) {
                unauthorizedIndicator.text = string.Format("{0} casualties", unauthorizedKills);
            } else {
                unauthorizedIndicator.text = "No incident";
            }
        } else {
            canvas.gameObject.SetActive(false);
        }
    }

    public void Success() {
        alwaysShow = true;
        statusIndicator.text = "Mission Successful!";
        if (createdInsurgents == 1) {
            notesIndicator.text = string.Format("1 more person joined the insurgency today", createdInsurgents);
        } else if (createdInsurgents > 1) {
            notesIndicator.text = string.Format("{0} more people joined the insurgency today", createdInsurgents);
        }
        // Any unauthorized kill caps the rank at B; otherwise more than 10 kills gives A+ and 2 to
        // 10 kills give A.
        if (unauthorizedKills > 0) {
            rankIndicator.text = "B";
        } else if (killedInsurgents > 10) {
            rankIndicator.text = "A+";
        } else if (killedInsurgents > 1) {
            rankIndicator.text = "A";
        } else {
            rankIndicator.text = "-";
        }
    }
}
