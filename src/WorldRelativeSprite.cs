/*
 * At start, shows the sprite whose index is the world number from the Logic component on the
 * object tagged Logic.
 */
using UnityEngine;

public class WorldRelativeSprite : MonoBehaviour {

    public Sprite[] sprites;

    void Start() {
        int world = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>().world;
        gameObject.GetComponent<SpriteRenderer>().sprite = sprites[world];
    }
}
