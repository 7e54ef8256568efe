/*
 * Picks one of eight card sprites at random when the object starts.
 */
using UnityEngine;

public class CardSprite : MonoBehaviour {

    public UIAtlas collection;
    public UIAtlas collection_01;

    public UISprite cardSprite;

    string[] cardSpriteName = { "card_ace", "card_jack", "card_king", "card_Joker", "card_queen", "card_spade-4", "card_heart-3", "card_clover-6" };


	// Use this for initialization
	void Start () {
        InitCard();
	}

    public void InitCard() {
        // The integer Random.Range excludes its upper bound, so the index is 0 to 7; indices 5 to
        // 7 use collection and 0 to 4 use collection_01.
        int tempIndex = UnityEngine.Random.Range(0, 8);

        if (tempIndex >= 5) {
            cardSprite.atlas = collection;
        }
        else {
            cardSprite.atlas = collection_01;
        }
         cardSprite.spriteName =  cardSpriteName[tempIndex];
    }
}
