/*
 * At Start, puts this particle renderer on the Sparklez sorting layer and textures it with sprite.
 */
using UnityEngine;

public class Sparklez : MonoBehaviour {

	public Texture2D sprite;
	
	private void Start()
	{
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Sparklez";

		GetComponent<ParticleSystem>().GetComponent<Renderer>().material.mainTexture = sprite;
	}
}
