/*
 * On ActionSelected, goes back to the shower when no scene name is set. Otherwise it loads that
 * scene, or the intro scene instead when one is set and the intro has not played yet.
 */
using UnityEngine;

[RequireComponent(typeof(SelectableText))]
public class GoBackAction : MonoBehaviour
{
    public TextBoxShower shower;
    public string sceneName = string.Empty;
    public string introSceneName = string.Empty;

    protected void ActionSelected()
    {
        if (sceneName == string.Empty)
            BackStack.getBackStack().goBack(shower);
        else
        {
            string newSceneName = sceneName;
            if (introSceneName != string.Empty && !IntroPlayed.played)
                newSceneName = introSceneName;
            SwapScene.GetScene(transform).manager.loadScene(newSceneName);
        }
    }
}
