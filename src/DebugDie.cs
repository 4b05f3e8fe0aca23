/*
 * Slows the body to rest over 1.5 seconds by lerping its starting velocity toward zero each
 * physics step.
 */
using UnityEngine;

public class DebugDie : MonoBehaviour {

	private Rigidbody2D rb;
	private Vector2 vel;
	private float time;

	void Start () {
		rb = GetComponent<Rigidbody2D>();

		vel = rb.velocity;
	}

	void FixedUpdate () {
		time += Time.fixedDeltaTime;
		rb.velocity = Vector2.Lerp(vel,Vector2.zero,Mathf.Min(1,time/1.5f));
	}
}
