/*
 * At Start, sets this particle renderer's sorting layer to layerName and its material texture to
 * sprite.
 */
using UnityEngine;

public class SpriteParticle : MonoBehaviour {

	public string layerName;

	public Texture2D sprite;
	
	private void Start()
	{
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = layerName;
		
		GetComponent<ParticleSystem>().GetComponent<Renderer>().material.mainTexture = sprite;
	}
}
