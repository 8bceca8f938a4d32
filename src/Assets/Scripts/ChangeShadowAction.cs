/*
 * Option item shown as enabled when the saved shadow setting equals its own shadows flag; when
 * selected, it asks the scene manager to switch shadows to that value.
 */
using UnityEngine;

[RequireComponent(typeof(SelectableText))]
public class ChangeShadowAction : MonoBehaviour
{
    public string gameDataString = "game";
    public bool shadows;

    protected SelectableText selectableText;
    protected SwapScene scene;


    protected void Start()
    {
        scene = SwapScene.GetScene(transform);
        selectableText = GetComponent<SelectableText>();
        GameData game = SwapScene.GetScene(transform).data[gameDataString].data as GameData;
        selectableText.enable(game.withShadows == shadows);
    }

    protected void ActionSelected()
    {
        MySceneManager manager = SwapScene.GetScene(transform).manager;
        // Nothing happens when the scene has no manager.
        if (manager != null)
        {
            manager.setupShadows(shadows);
        }
    }
}
