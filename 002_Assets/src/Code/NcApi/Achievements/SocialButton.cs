/*
 * Sets the button's sprite to the game-service icon on wake.
 */
using UnityEngine;

public class SocialButton : MonoBehaviour
{
    public GameObject target;
    public UISprite sprite;

    void Awake()
    {
        sprite.spriteName = "game-service";
    }
}
