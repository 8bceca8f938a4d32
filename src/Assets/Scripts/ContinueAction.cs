/*
 * When selected, loads the configured scene, stanzetta by default, through the scene manager;
 * without a manager nothing happens.
 */
using UnityEngine;

public class ContinueAction : MonoBehaviour
{
    public string scene = "stanzetta";
    public SwapScene swapScene;

    public void Start()
    {
        
    }

    public void ActionSelected()
    {
        if(swapScene.manager != null)
        {
            swapScene.manager.loadScene(scene);
        }
        
    }
}
