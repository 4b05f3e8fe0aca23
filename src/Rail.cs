using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class Rail : MonoBehaviour {

    public enum RailType { straight, up, down, three, open, just_up = -1, just_down = -2 } //Negative values are only for rendering purposes, it's either up or down
    //0 - Straight, 1 - Up, 2 - Down, 3 - Three way, -1 - Just up, -2 - Just down
    public RailType type;
    public bool onePass; //Is it a one-pass? Only impacts whether it changes the state randomly or not (and which renderer it uses)
    public GameObject directionLight;
    public int passState; //for 3-pass: 0 - middle, -1 - bottom, 1 - top; for 2-way: -1 - bottom, 0 - middle, 1 - top

    public bool fixedState; //Is the state from the engine?
    bool fromPrefab = true;

    Animator anim;

    /// <summary>
    /// A rail not marked fromPrefab replaces itself with a copy loaded from Resources under its own
    /// object name. The original object stays, hidden and without a collider.
    /// </summary>
    void Start () {
        if(!fromPrefab) {
            GameObject rail = (GameObject)Instantiate(Resources.Load(gameObject.name, typeof(GameObject)));
            rail.transform.parent = transform.parent;
            rail.transform.localPosition = transform.localPosition;
            Rail r = rail.GetComponent<Rail>();
            r.type = type;
            r.onePass = onePass;
            r.directionLight = directionLight;
            r.passState = passState;
            r.fromPrefab = true; //Must be the last line
            Destroy(this);
            gameObject.GetComponent<Renderer>().enabled = false;
            Destroy(gameObject.GetComponent<Collider2D>());
        } else {
            if(!fixedState) {
                // Integer Range excludes the max, so this draws -1, 0 or 1.
                passState = Random.Range(-1, 2);
                // Open rails and one-pass three-ways never rest at 0. A drawn 0 becomes 1 or -1 at
                // even odds.
                if(type == RailType.open || (onePass && type == RailType.three)) {
                    if(passState == 0)
                        passState = Random.Range(0, 2) == 1 ? 1 : -1;
                } else
                    if(onePass) {
                    // One-pass up rails cannot take -1, nor down rails 1. The blocked draw becomes
                    // 0, so 0 comes up two times in three.
                    if((type == RailType.up && passState == -1) || (type == RailType.down && passState == 1))
                        passState = 0;
                }
            } //Fixed state handle in engine, in EditBoard
            if(onePass) {
                if(directionLight)
                    directionLight.SendMessage("SetState", passState);
                // The animator is cached only for one-pass rails, so SetState on other rails never
                // drives an animator.
                anim = GetComponent<Animator>();
                if(anim)
                    anim.SetInteger("state", passState);
            }
        }
    }

    public void SetState(int state) {
        passState = state;
        if(anim)
            anim.SetInteger("state", passState);
        if(directionLight)
            directionLight.SendMessage("SetState", passState);
    }

    void OnDrawGizmos() {
        if(directionLight) {
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position, directionLight.transform.position);
        }
    }
}
