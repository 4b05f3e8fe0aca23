/*
 * Walks a menu player in a straight line to a target point at movingSpeed units per second, facing
 * the direction of travel. SetState picks the target, and once the state is train, later calls are
 * ignored. When the walk to the train ends, the player hides and the selected train's animator
 * leaves its empty state. ClickToStart watches the moving flag.
 */
using UnityEngine;

public class MoveToPoint : MonoBehaviour {
    private float movingSpeed = 5.0f;
    public Transform idlePoint;
    public Transform workingPoint;
    public Transform trainPoint;
    public MenuRails trains;

    public bool moving;
    private Transform to;
    private Vector3 from;
    private float factor;
    private float speedFactor;
    private Animator anim;
    public Animator[] trainAnims;

    private PlayerMenuState state;

    public enum PlayerMenuState {
        idle, working, train
    };

    // Use this for initialization
    void Start () {
        anim = gameObject.GetComponent<Animator>();
        state = PlayerMenuState.idle;
        SetState (state);
    }

    // Update is called once per frame
    void Update () {
        if (moving) {
            // factor runs from 0 to 1 at speed / distance per second, so a 10-unit walk takes 2
            // seconds.
            factor += Time.deltaTime * speedFactor;

            if (factor > 1) {
                factor = 1;
                moving = false;
                anim.SetBool ("walk", false);
                transform.rotation = to.rotation;
                if (state == PlayerMenuState.train) {
                    GetComponent<Renderer>().enabled = false;
                    trainAnims [trains.train].SetBool ("empty", false);
                }
            }

            // Keeping z preserves the player's depth when the target point sits at another depth.
            float z = transform.position.z;
            transform.position = Vector3.Lerp(from, to.position, factor);
            transform.position = new Vector3 (transform.position.x, transform.position.y, z);
        }
    }

    private void MoveTo(Transform where) {
        to = where;
        moving = true;
        from = transform.position;
        factor = 0;
        // Vector3.Angle is unsigned (0 to 180), so the sign comes from whether the target is
        // lower.
        float angle = Vector3.Angle (Vector3.right, to.position - from);
        if (to.position.y < from.y) {
            angle *= -1;
        }
        transform.rotation = Quaternion.AngleAxis (angle, Vector3.forward);
        float distance = Vector3.Distance (from, to.position);
        speedFactor = movingSpeed / distance;
        anim.SetBool ("walk", true);
    }

    public void SetState(PlayerMenuState newState) {
        // The working state is stored but starts no movement.
        if (state != PlayerMenuState.train) {
            state = newState;
            switch (newState) {
                case PlayerMenuState.idle: MoveTo (idlePoint); break;
                case PlayerMenuState.train: MoveTo (trainPoint); break;
                default: break;
            }
        }
    }
}
