/*
 * Steers one player cart along rails through a SliderJoint2D whose connected body is this cart.
 * Rail triggers ahead pick a candidate nextRail, and FixedUpdate commits it once the cart is past
 * that rail's height in its vertical direction, or nearly level. Committing reconfigures the
 * slider's angle, anchor and limits from the rail type and this side's Control state. A late state
 * change on a switchable rail re-aims the slider and raises almostMissed briefly, which
 * TrainMaxSpeed reads. Die and ThrowPlayer, sent by obstacles and the train, end the run, push the
 * train and fling the rider.
 */
using UnityEngine;

public class Movement : MonoBehaviour {

	public float impulsePeriod = 1;

	public float maxSpeed = 5;

	private bool dead = false;

	private GameObject otherPlayer;

	private bool touched = false;

	private Logic l;

	public bool front;

	public Rail currentRail;

	private Rail nextRail;

	private TrailRenderer trail;

	public SliderJoint2D slider;

	/// <summary>
	/// Smoothed velocity, updated each physics step as 0.9 old plus 0.1 new, later used as the
	/// rider's throw velocity.
	/// </summary>
	private Vector2 meanVel;

	private bool thrown;

	public GameObject explosion;

	private int lastState;

	/// <summary>
	/// Direction last set by UpdateSlider: 1 up, -1 down, 0 level.
	/// </summary>
	private int currentDirection;

	public bool almostMissed;

	private bool missedReceived;

	private bool exploded;

	private GameObject child;

	private void Start()
	{
		foreach(GameObject g in GameObject.FindGameObjectsWithTag("Player"))
		{
			if(g != gameObject)
			{
				otherPlayer = g;
			}
		}

		l = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();
	
		trail = GetComponent<TrailRenderer>();

		if(slider != null){
			slider.connectedBody = gameObject.GetComponent<Rigidbody2D>();
		}

		// Seeded with the current state so the first Update does not see a change.
		lastState = front ? Control.frontState : Control.backState;

		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Sparklez";
	}
	
	void Update () {
		Vector2 velocity = GetComponent<Rigidbody2D>().velocity;

		if(velocity.magnitude > 0.2f){
			// Vector3.Angle is unsigned, so the sign comes from velocity.y; below speed 0.2 the
			// last rotation is kept.
			transform.rotation = Quaternion.Euler(new Vector3(0,0,(velocity.y < 0 ? -1 : 1)*Vector3.Angle(Vector3.right,velocity.normalized)));
		}

		if(!dead){
			trail.time = -1;
		}else{
			return;
		}

		int curState = front ? Control.frontState : Control.backState;
		// Only a change to a nonzero state counts, once per change, since lastState is stored at
		// the end.
		if(lastState != curState && curState != 0){
			Rail r = currentRail;
			if(r && !r.onePass){
				// Going up needs a rail type above zero other than down; going down needs type
				// three or later; either must differ from the current direction.
				if(curState == 1 && currentDirection != 1 && r.type > 0 && r.type != Rail.RailType.down || curState == -1 && currentDirection != -1 && r.type >= Rail.RailType.three){
					// The cart must lie between 1.125 left and 0.125 right of the rail's x.
					if(currentRail.transform.position.x - 1.125f < transform.position.x &&
					   currentRail.transform.position.x + 0.125f > transform.position.x)
					{					
						GetComponent<ParticleSystem>().Play();

						GameObject.FindGameObjectWithTag("Control").BroadcastMessage("Shake",new Vector2(0.1f,0.1f));
						Camera.main.BroadcastMessage("Shake",new Vector2(0.1f,0.1f));


						GetComponent<AudioSource>().Play();

						UpdateSlider(r);

						almostMissed = true;
					}
				}
			}
		}

		lastState = curState;
	}

	private void FixedUpdate()
	{
		meanVel = meanVel * 0.9f + GetComponent<Rigidbody2D>().velocity * 0.1f;

		if(nextRail && nextRail != currentRail){
			// Commits when moving up and already above the rail, moving down and already below it,
			// or vertical speed is under 0.1.
			if(GetComponent<Rigidbody2D>().velocity.y > 0.1f && nextRail.transform.position.y < transform.position.y
			   || GetComponent<Rigidbody2D>().velocity.y < -0.1f && nextRail.transform.position.y > transform.position.y
			   || Mathf.Abs(GetComponent<Rigidbody2D>().velocity.y) < 0.1f)
			{
				SetRail(nextRail);
			}
		}

		// almostMissed stays set through one physics step and is cleared on the second.
		if(almostMissed && !missedReceived){
			missedReceived = true;
		}else if(almostMissed && missedReceived){
			missedReceived = almostMissed = false;
		}
	}

	private void Touched()
	{
		touched = true;
	}

	/// <summary>
	/// disjoint detaches the slider from this cart; the touched flag decides whether the train is
	/// knocked and an explosion spawns.
	/// </summary>
	public void Die(bool disjoint){
		 
		dead = true;

		Rigidbody2D rb1 = GameObject.FindGameObjectWithTag("Train").GetComponent<Rigidbody2D>();

		GetComponent<Rigidbody2D>().drag = 2;
		GetComponent<Rigidbody2D>().angularDrag = 1.5f;

		rb1.drag = 2;
		rb1.angularDrag = 1.5f;

		if(disjoint && slider){
			slider.connectedBody = null;
		}

		currentRail = null;

		if(touched){
			// Example: at speed 3 the force is 30 backward on the train at the cart position, with
			// a sideways part of 7.5 in size.
			float force = GetComponent<Rigidbody2D>().velocity.magnitude*10;
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;

			float side;
			// Carts more than 0.5 apart in height get a sideways sign from which one is higher and
			// this side; otherwise the sideways part is random.
			if(Mathf.Abs(otherPlayer.transform.position.y - transform.position.y) > 0.5){
				if(otherPlayer.transform.position.y > transform.position.y){
					side = ((front ? -1 : 1)*force)/4;
				}else{
					side = ((front ? 1 : -1)*force)/4;
				}
			}else{
				side = Random.Range(-force/4,force/4);
			}

			rb1.AddForceAtPosition(new Vector2(-force,side),new Vector2(transform.position.x,transform.position.y));
		}
		
		trail.time = 5;
		trail.enabled = true;
		// Both carts can die, but Lose is called only while the state is not yet Lost.
		if(l.GetState() != Logic.GameState.Lost)
			l.Lose();

		if(!exploded && touched){
			Instantiate(explosion,transform.position,Quaternion.identity);
			exploded = true;
		}
	}

	public void ThrowPlayer()
	{
		// Throws only the first child, only in modes below 2, and only once.
		if(transform.childCount > 0 && l.GetMode() < 2 && !thrown){
			child = transform.GetChild(0).gameObject;

			child.transform.parent = null;

			child.SetActive(true);

			// In mode 1 the front rider starts from the train's position.
			if(front && l.GetMode() == 1){
				child.transform.position = GameObject.FindGameObjectWithTag("Train").transform.position;
			}

			Vector2 vel = meanVel;
			vel.y += Random.Range(-1f,1f);
			child.GetComponent<Rigidbody2D>().velocity = vel;

			thrown = true;
		}
	}

	//Is trigerred to know to with Rail should be used for sliders pos
	public void SetRail(Rail r)
	{
		// Setting the current rail again does nothing, so a onePass rail is not switched twice.
		if(r != currentRail){
			UpdateSlider(r);
			currentRail = r;
			nextRail = null;
		}
	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		if(slider != null && slider.connectedBody != null && col.gameObject.layer == gameObject.layer){
			// Candidates must lie ahead and within 1 unit of height; between the old and the new
			// candidate the nearer one is kept.
			if(col.gameObject.transform.position.x > transform.position.x && Mathf.Abs(col.gameObject.transform.position.y - transform.position.y) < 1){
				Rail tmpRail = nextRail;

				nextRail = col.gameObject.GetComponent<Rail>();

				if(!nextRail || nextRail == tmpRail || (tmpRail && Vector3.Distance(nextRail.gameObject.transform.position,transform.position) > Vector3.Distance(tmpRail.gameObject.transform.position,transform.position))){
					nextRail = tmpRail;
				}
			}
		}
	}

	private void UpdateSlider(Rail r)
	{

		int state = front ? Control.frontState : Control.backState;

		//Updates slider
		if(r.type == Rail.RailType.just_up || 
		   (r.onePass && r.passState == 1) || 
		   (!r.onePass && ((r.type == Rail.RailType.three || r.type == Rail.RailType.up) && state == 1) || 
		   (r.type == Rail.RailType.open && (state == 1 || (state == 0 && 1 == r.passState)))))
		{
			// Up: tilted 25 degrees, anchored 0.3 right and 0.5 above the rail, travel from -1.5
			// to 3.3.
			slider.angle = 25;
			slider.anchor = new Vector2(r.transform.position.x+0.3f,r.transform.position.y+0.5f);
			
			JointTranslationLimits2D lim = slider.limits;
			lim.max = 3.3f;
			lim.min = -1.5f;			
			slider.limits = lim;

			currentDirection = 1;
		}
		else if(r.type == Rail.RailType.just_down || 
		        (r.onePass && r.passState == -1) || 
		        (!r.onePass && ((r.type == Rail.RailType.three || r.type == Rail.RailType.down) && state == -1) || 
		        (r.type == Rail.RailType.open && (state == -1 || (state == 0 && -1 == r.passState)))))
		{
			slider.angle = -25;
			slider.anchor = new Vector2(r.transform.position.x+0.3f,r.transform.position.y-0.5f);

			JointTranslationLimits2D lim = slider.limits;
			lim.max = 3.3f;
			lim.min = -1.5f;			
			slider.limits = lim;

			currentDirection = -1;
		}else{
			// Level: anchored on the rail with travel of ±7.5.
			slider.anchor = new Vector2(r.transform.position.x,r.transform.position.y);

			JointTranslationLimits2D lim = slider.limits;
			lim.max = 7.5f;
			lim.min = -7.5f;			
			slider.limits = lim;
			
			slider.angle = 0;

			currentDirection = 0;
		}

		if(r.onePass)
		{
			// passState 1 turns an up rail to 0 and others to -1; passState -1 turns a down rail
			// to 0 and others to 1; any other state turns up to 1 and others to -1.
			int newState = r.passState == 1 ? 
				(r.type == Rail.RailType.up ? 0 : -1)
					: (r.passState == -1 ? 
				   (r.type == Rail.RailType.down ? 0 : 1)
				   	: (r.type == Rail.RailType.up ? 1 : -1));

			r.SetState(newState);

			if(l.GetState() == Logic.GameState.Playing){
				l.PlayChangeRailSound();
			}
		}
	}
}
