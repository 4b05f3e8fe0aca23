/*
 * Drives the train. Awake shows the model for the Logic mode, starts at maxSpeed, picks the mode's
 * sound and finds both players. While not Lost, FixedUpdate holds speed at maxSpeed times the
 * Logic speed factor. During play it breaks the train apart when the hinged bodies drift over 0.3
 * beyond their anchor spacing and no cart reports almostMissed, or when l.b's x passes l.f's x.
 * Disjoint moves each bogie under l.f or l.b, sends them Die and ThrowPlayer, and explodes once.
 */
using UnityEngine;

public class TrainMaxSpeed : MonoBehaviour {

	public float maxSpeed = 6;

	private float speed;

	private Logic l;

	private HingeJoint2D[] joints;

	public GameObject[] trains;

	public GameObject explosion;

	public AudioClip[] trainSounds;

	private AudioSource aS;

	private Movement m1;
	private Movement m2;

	private bool exploded = false;
	
	private void Awake()
	{
		speed = maxSpeed;

		l = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();

		int mode = l.GetMode();
		for(int i = 0; i < trains.Length; i++){
			// Only the train whose index equals the mode stays active, and trainSounds is indexed
			// the same way.
			trains[i].SetActive(mode == i);
		}

		GetComponent<Rigidbody2D>().velocity = new Vector3(speed,0);

		joints = gameObject.GetComponents<HingeJoint2D>();

		aS = GetComponent<AudioSource>();
		aS.clip = trainSounds[mode];

		if(mode != 2)//No sound for mode 3
			aS.Play();

		foreach(GameObject g in GameObject.FindGameObjectsWithTag("Player")){
			// The first player found fills m1, any later one m2.
			if(!m1){
				m1 = g.GetComponent<Movement>();
			}else{
				m2 = g.GetComponent<Movement>();
			}
		}
	}

	private void Update()
	{
		// Each frame the train moves backward faster than 0.1, every player gets Die without
		// detaching, then ThrowPlayer.
		if(GetComponent<Rigidbody2D>().velocity.x < -0.1){
			foreach(GameObject g in GameObject.FindGameObjectsWithTag("Player")){
				g.SendMessage("Die",false);
				g.SendMessage("ThrowPlayer");
			}
		}

		if(l.GetState() == Logic.GameState.Lost && aS.isPlaying){
			aS.Stop();
		}
	}

	void FixedUpdate () {

		speed = maxSpeed*l.GetSpeedFactor();

		if(l.GetState() == Logic.GameState.Playing)
		{
			// Example: anchors 2 apart and bodies 2.4 apart give 0.4 over 0.3, so the train
			// disjoints.
			float dist = (joints[0].connectedBody.transform.position - joints[1].connectedBody.transform.position).magnitude;
			float expectedDist = (joints[0].anchor - joints[1].anchor).magnitude;

			if(dist - expectedDist > 0.3f && !m1.almostMissed && !m2.almostMissed){
				Disjoint();
			}
			else if(l.b.transform.position.x > l.f.transform.position.x){
				Disjoint();
			}
			else{
				GetComponent<Rigidbody2D>().velocity = GetComponent<Rigidbody2D>().velocity.normalized * speed;
			}
		}
		else if(l.GetState() != Logic.GameState.Lost){
			// Outside play, speed is still held until the state is Lost, after which physics is
			// left to slow the train.
			GetComponent<Rigidbody2D>().velocity = GetComponent<Rigidbody2D>().velocity.normalized * speed;
		}
	}

	public void Disjoint()
	{
		joints[0].enabled = false;
		joints[1].enabled = false;

		if(l.f != null && l.b != null){
			BoggieRendering[] b = GetComponentsInChildren<BoggieRendering>();
			foreach(BoggieRendering r in b){
				r.transform.parent = (r.front ? l.f : l.b).transform;
				r.transform.localPosition = Vector3.zero;
			}
			
			l.f.SendMessage("Die",false);
			l.b.SendMessage("Die",false);
			
			l.f.SendMessage("ThrowPlayer");
			l.b.SendMessage("ThrowPlayer");
		}

		aS.Stop();

		Explode();
	}

	public void Explode()
	{
		// Guards against a second explosion when Disjoint and obstacles both call this.
		if(!exploded){
			Instantiate(explosion,transform.position,Quaternion.identity);
			exploded = true;
		}
	}
}
