/*
 * Shows the male or female texture, chosen once at Start from the scene's baby data, on this
 * object's renderer material or on its GUITexture.
 */
using UnityEngine;

public class GUITextureSex : MonoBehaviour
{
    public Texture maleTexture;
    public Texture femaleTexture;
    public bool applyToMesh;
    public string babyDataString = "baby";

    // Use this for initialization
    private void Start()
    {
        var swapScene = SwapScene.GetScene(transform);
        var baby = swapScene.data[babyDataString].data as BabyData;
        var chosenTexture = baby.male ? maleTexture : femaleTexture;
        // applyToMesh selects which component is written; only that component has to exist.
        if (applyToMesh)
        {
            var renderer = GetComponent<Renderer>();
            renderer.material.mainTexture = chosenTexture;
        }
        else
        {
            var guiTexture = GetComponent<GUITexture>();
            guiTexture.texture = (baby.male) ? maleTexture : femaleTexture;
        }
    }
}
