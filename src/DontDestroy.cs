/*
 * Keeps this object alive across scene loads from its Start onward.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour {

	private void Start()
	{
		DontDestroyOnLoad(gameObject);
	}
}
