/*
 * Runs the menu's start sequence as a three-step state machine. A click or Return hides this
 * object, sends both players walking to the train and locks the menu through Logic. Once neither
 * player is moving, the chosen train is unparented and pushed to the right. After more than
 * startTime seconds, Logic.StartLevel gets the selected world and train.
 */
using UnityEngine;

public class ClickToStart : MonoBehaviour {
    private Logic l;
    public MenuBackground worlds;
    public MenuRails trains;
    private float startTime = 2;
    /// <summary>
    /// 0 waits for input, 1 waits for both players to arrive, 2 counts down to the level start.
    /// </summary>
    private int state = 0;
    private MoveToPoint[] players;
    private float time = 0;

    // Use this for initialization
    void Start () {
        l = GameObject.FindGameObjectWithTag ("Logic").GetComponent<Logic>();
        players = new MoveToPoint[2];
        // At least two objects tagged Player must exist, each with a MoveToPoint; only the first
        // two found are used.
        GameObject[] playerObjects = GameObject.FindGameObjectsWithTag("Player");
        for (int i = 0; i < 2; ++i) {
            players [i] = playerObjects [i].GetComponent<MoveToPoint>();
        }
    }

    void OnMouseDown() {
        if (state == 0) {
            state = 1;
            GetComponent<Renderer>().enabled = false;
            for (int i = 0; i < players.Length; ++i) {

                players [i].SetState (MoveToPoint.PlayerMenuState.train);
            }
            l.SetState(Logic.GameState.MenuLocked);
        }
    }

    void Update () {
        if (state == 0 && Input.GetKeyDown (KeyCode.Return)) {
            OnMouseDown ();
        }
        // When the players are at the train
        else if (state == 1) {
            // n counts players whose walk has ended, so n == 2 means both reached the train point.
            int n = 0;
            for (int i = 0; i < players.Length; ++i) {
                if (!players [i].moving) {
                    ++n;
                }
            }

            if (n == 2) {
                StartGame ();
                state = 2;
            }
        }
        else if(state == 2) {
            time += Time.deltaTime;
            if (time > startTime) {
                l.StartLevel (worlds.world, trains.train);
            }
        }
    }

    // Launches the players on the train they have chosen
    private void StartGame() {
        GameObject train;
        // Any index other than 1 or 2 falls back to the cart, the same as 0.
        switch (trains.train) {
            case 0: train = GameObject.Find ("cart"); break;
            case 1: train = GameObject.Find ("steam"); break;
            case 2: train = GameObject.Find ("high_speed"); break;
            default: train = GameObject.Find ("cart"); break;
        }
        // Unparenting lets the train move in world space on its own; with zero gravity and drag it
        // keeps 5 units per second to the right.
        train.transform.parent = null;
        train.AddComponent<Rigidbody2D>();
        train.GetComponent<Rigidbody2D>().gravityScale = 0;
        train.GetComponent<Rigidbody2D>().drag = 0;
        train.GetComponent<Rigidbody2D>().velocity = new Vector2(5, 0);
    }
}
