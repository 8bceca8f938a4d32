/*
 * Rescales this object's GUITexture pixel inset once on Awake, in proportion to the screen against
 * an 800x600 design size. With fixedRatio both axes use the height factor: at 1600x900, factors 2
 * and 1.5 both become 1.5, so a 100-wide inset becomes 150.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class GuiTextureScale : MonoBehaviour {
    public float baseWidth = 800;
    public float baseHeight = 600;
    public bool fixedRatio = true;

    private void Awake () {
        var scaleX = Screen.width / baseWidth;
        var scaleY = Screen.height / baseHeight;

        var scaleWidth = scaleX;
        var scaleHeight = scaleY;

        var inset = GetComponent<GUITexture>().pixelInset;

        if ( fixedRatio ){
            scaleWidth = scaleHeight;        
        }

        inset.x = Mathf.Round(inset.x * scaleWidth);
        inset.y = Mathf.Round(inset.y * scaleHeight);
        inset.width = Mathf.Round(inset.width * scaleWidth);
        inset.height = Mathf.Round(inset.height * scaleHeight);

        GetComponent<GUITexture>().pixelInset = inset;
    }
}
