/*
 * Shows the sprite at index 0, 1 or 2, chosen at random.
 */
using UnityEngine;

public class GameOverScreen : MonoBehaviour
{
    public Sprite[] sprites;

    void Start()
    {
        int random = (int) (Random.Range(0.1f,3f)-0.1f);
        GetComponent<SpriteRenderer>().sprite = sprites[random];
    }

}
