/*
 * Holds the selected train (0 to 2) and keeps the animators, arrow buttons and leaderboard
 * colliders in step with it. Awake greys out rails for trains whose first world is locked, marks
 * every child rail animator empty and loads the starting train from Logic. Change, driven by W/S
 * or DragToChangeTrain, moves between unlocked trains. It then refreshes its own buttons and
 * MenuBackground's, because world availability depends on the train.
 */
using UnityEngine;

public class MenuRails : MonoBehaviour {

    private Animator anim;
    public int train = 0; // 0 = mining cart, 1 = steam train, 2 = high-speed train
    public Animator blueprints;
    public AudioClip changeSound;
    public Animator upRails;
    public Animator downRails;
    public GameObject upLock;
    public GameObject downLock;
    public MenuBackground menuBackground;
    Logic l;

    public Collider2D[] leaderboardsColliders;

    void Awake() {

        // Logic
        l = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();
        // Child i is treated as the rail of train i, and a train counts as unlocked when its world
        // 0 is.
        for (int i = 0; i < 3; ++i) {
            if (!l.unlocked[i, 0]) {
                // Disable rail for this train level
                foreach (SpriteRenderer child in transform.GetChild (i).GetComponentsInChildren<SpriteRenderer> ()) {
                    child.color = Values.disabled;
                }
            }
        }

        anim = gameObject.GetComponent<Animator>();

        // Set all rail animations to empty
        Animator[] anims = gameObject.GetComponentsInChildren<Animator>();
        for(int i = 0; i < anims.Length; ++i) {
            // GetComponentsInChildren also returns this object's own Animator, so that one is
            // skipped.
            if (anims[i] != anim) {
                anims[i].SetBool ("empty", true);
                anims[i].SetBool ("menu", true);
            }
        }
        train = l.GetMode();
        anim.SetInteger ("train", train);
        blueprints.SetInteger ("train", train);

        CheckButtons ();
    }

    void Update() {
        if (Input.GetKeyDown (KeyCode.W)) {
            Change (true);
        }
        else if (Input.GetKeyDown (KeyCode.S)) {
            Change (false);
        }
    }

    public void Change(bool up) {
        if (l.GetState () != Logic.GameState.MenuLocked) {
            // Going up requires the next train's first world to be unlocked; going down is allowed
            // from any train above 0.
            if (up && train < 2 && l.unlocked [train + 1, 0]) {
                train++;
                Camera.main.GetComponent<AudioSource> ().PlayOneShot (changeSound);
                upRails.SetBool ("down", true);
            } else if (!up && train > 0) {
                train--;
                Camera.main.GetComponent<AudioSource> ().PlayOneShot (changeSound);
                downRails.SetBool ("down", true);
            }
            // These refreshes run whenever the menu isn't locked, even if no move happened.
            anim.SetInteger ("train", train);
            blueprints.SetInteger ("train", train);
            menuBackground.CheckButtons ();
            CheckButtons ();
        }
    }

    void CheckButtons() {
        if (train == 2 || !l.unlocked [train + 1, 0]) {
            upRails.SetBool ("enabled", false);
            upLock.SetActive (train != 2);
        } else {
            upRails.SetBool ("enabled", true);
            upLock.SetActive (false);
        }

        if (train == 0) {
            downRails.SetBool ("enabled", false);
        } else {
            downRails.SetBool ("enabled", true);
        }

        // Only the collider whose index equals train stays enabled.
        for (int i = 0; i < leaderboardsColliders.Length; ++i) {
            leaderboardsColliders [i].enabled = train == i;
        }
    }
}
