/*
 * On click, loads buggyScene through the scene's manager if the objective allows running;
 * otherwise it shows the optional text box and stays in the current scene.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(MyButton))]
[RequireComponent(typeof(AudioSource))]
public class ButtonBuggy : MonoBehaviour
{
    public ObjectiveBuggy objective;
    public string buggyScene;
    public TextBoxShower box;

    protected void clickAction()
    {
        if(!objective.canRun)
        {
            if(box != null)
            {
                box.show();
            }

            return;
        }

        SwapScene.GetScene(transform).manager.loadScene(buggyScene);
    }
}
