/*
 * Makes its object lethal to the carts and, unless passable, to the train. A Player contact by
 * trigger or collision marks and kills that player, shakes the main camera and the Control
 * object's hierarchy, and throws every player's rider. A Train contact kills and throws every
 * player without marking them touched, and sends Explode to the train.
 */
using UnityEngine;

public class KillOnTrigger : MonoBehaviour {

	/// <summary>
	/// When true, train contacts are ignored and only players are affected.
	/// </summary>
	public bool passable = true;

	private Vector2 shake = new Vector2(0.7f,0.7f);

	private bool fromPrefab = true;
	
	private void Start()
	{
		if(!fromPrefab){
			GameObject g = (GameObject) Instantiate(Resources.Load(gameObject.name, typeof(GameObject)));
            g.transform.parent = this.transform.parent;
            g.transform.localPosition = this.transform.localPosition;

			g.GetComponent<KillOnTrigger>().fromPrefab = true;
			Destroy(gameObject);
		}
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if(col.gameObject.tag == "Player")
		{
			// Touched must come before Die, because Die reads the touched flag to push the train
			// and spawn an explosion.
			col.gameObject.SendMessage("Touched");
			col.gameObject.SendMessage("Die",true);
			Camera.main.SendMessage("Shake",shake);
			GameObject.FindGameObjectWithTag("Control").BroadcastMessage("Shake",shake);

			GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
			foreach(GameObject p in players){
				p.SendMessage("ThrowPlayer");
			}
		}
		else if(!passable && col.gameObject.tag == "Train")
		{
			GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
			foreach(GameObject p in players){
				p.SendMessage("Die",true);
				p.SendMessage("ThrowPlayer");
			}
			Camera.main.SendMessage("Shake",shake);
			col.gameObject.SendMessage("Explode");	
			GameObject.FindGameObjectWithTag("Control").BroadcastMessage("Shake",shake);
		}
	}

	/// <summary>
	/// Same handling as the trigger path, for non-trigger colliders.
	/// </summary>
	void OnCollisionEnter2D(Collision2D col)
	{
		if(col.gameObject.tag == "Player")
		{
			col.gameObject.SendMessage("Touched");
			col.gameObject.SendMessage("Die",true);
			Camera.main.SendMessage("Shake",shake);
			GameObject.FindGameObjectWithTag("Control").BroadcastMessage("Shake",shake);

			GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
			foreach(GameObject p in players){
				p.SendMessage("ThrowPlayer");
			}
		}
		else if(!passable && col.gameObject.tag == "Train")
		{
			GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
			foreach(GameObject p in players){
				p.SendMessage("Die",true);
				p.SendMessage("ThrowPlayer");
			}
			Camera.main.SendMessage("Shake",shake);
			col.gameObject.SendMessage("Explode");	
			GameObject.FindGameObjectWithTag("Control").BroadcastMessage("Shake",shake);
		}
	}
}
