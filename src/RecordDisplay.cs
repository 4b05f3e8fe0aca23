/*
 * Fills three text fields with Logic's record times in whole seconds, so 42.7 shows as "43 s", and
 * shows "--" when a record is negative.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordDisplay : MonoBehaviour {
    public Text[] records;

	// Use this for initialization
	void Awake () {
        Logic l = GameObject.FindGameObjectWithTag ("Logic").GetComponent<Logic> ();
        for (int i = 0; i < 3; ++i) {
            records[i].text = l.recordTime[i] >= 0 ? l.recordTime [i].ToString ("#") + " s" : "--";
        }
	}
}
