/*
 * At Start, puts this particle renderer on the Smoke sorting layer and textures it with smokeTex.
 */
using UnityEngine;

public class Smoke : MonoBehaviour {

	public Texture2D smokeTex;

	private void Start()
	{
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Smoke";
		
		GetComponent<ParticleSystem>().GetComponent<Renderer>().material.mainTexture = smokeTex;
	}
}
