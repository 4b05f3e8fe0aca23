/*
 * Places a bogie sprite on the train at the hinge anchor joining the train to the matching player.
 * Each frame it copies the Control state for its side into two animators, and after Update it
 * copies that player's rotation.
 */
using UnityEngine;

public class BoggieRendering : MonoBehaviour {

	public bool front;

	private Animator anim;

	public Animator otherAnimator;

	private Logic l;

	public GameObject player;

	public GameObject train;

	private void Start()
	{
		anim = GetComponent<Animator>();
		l = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();

		if(player == null){
			foreach(GameObject g in GameObject.FindGameObjectsWithTag("Player"))
			{
				if(g.GetComponent<Movement>().front == front)
				{
					player = g;
					break;
				}
			}
		}

		if(train == null){
			train = GameObject.FindGameObjectWithTag("Train");
		}

		HingeJoint2D hj = null;

		// The anchor x used below comes from the train joint whose connected body is this player's
		// rigidbody.
		HingeJoint2D[] hjs = train.GetComponents<HingeJoint2D>();
		foreach(HingeJoint2D h in hjs){
			if(h.connectedBody == player.GetComponent<Rigidbody2D>()){
				hj = h;
				break;
			}
		}

		transform.localPosition = new Vector3(hj.anchor.x,0,transform.localPosition.z);
	}

	void Update () {
		if(l.GetState() == Logic.GameState.Playing){
			// front picks which Control state drives both animators; on Lost the own animator gets
			// 0 and the other is flagged empty.
			int curState = front ? Control.frontState : Control.backState;

			anim.SetInteger("state",curState);
			otherAnimator.SetInteger("state",curState);
		}else if(l.GetState() == Logic.GameState.Lost){
			anim.SetInteger("state",0);
			otherAnimator.SetBool("empty",true);
		}
	}

	private void LateUpdate()
	{
		transform.rotation = player.transform.rotation;
	}
}
