/*
 * Swaps an Image's sprite to sprites[position] whenever position changes; oldPosition starts at
 * -1, so the first Update always applies a sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class DrLiveChange : MonoBehaviour
{

    public Sprite[] sprites;
    protected Image image;
    public int position;
    protected int oldPosition = -1;

    protected void Start()
    {
        image = GetComponent<Image>();
    }

    private void Update()
    {
        if (oldPosition != position)
        {
            image.sprite = sprites[position];
            oldPosition = position;
        }
    }
}
