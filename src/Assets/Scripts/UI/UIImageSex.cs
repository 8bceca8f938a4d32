/*
 * Picks the male or female sprite for this Image once, in Start, from the baby data stored in the
 * scene under babyDataString.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Image))]
public class UIImageSex : MonoBehaviour {
	public string babyDataString = "baby";

	public Sprite maleSprite;
	public Sprite femaleSprite;

	void Start () {
		Image img = GetComponent <Image>();
		SwapScene scene = SwapScene.GetScene (this.transform);
		BabyData data = scene.data [babyDataString].data as BabyData;
		img.sprite = data.male ? maleSprite : femaleSprite;
	}

	
}
