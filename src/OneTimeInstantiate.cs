/*
 * On Awake, instantiates each prefab unless an object with its name exists; copies keep the prefab
 * name so later checks find them.
 */
using UnityEngine;

public class OneTimeInstantiate : MonoBehaviour {

	public GameObject[] toInstantiate;

	private void Awake()
	{
		for(int i = 0; i < toInstantiate.Length; i++){
			if(GameObject.Find(toInstantiate[i].name) == null){
				Instantiate(toInstantiate[i]).name =toInstantiate[i].name;  
			}
		}
	}
}
