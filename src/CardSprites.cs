/*
 * Serializable record pairing a card's ID and name with the sprite shown for it.
 */
using UnityEngine;

[System.Serializable]
public class CardSprites
{
    public string cardName;
    public string cardID;
    public Sprite cardSprite;   
}
