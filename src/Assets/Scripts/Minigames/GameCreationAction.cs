/*
 * Turns the new-game form into saved data. The chosen skin, eye and hair indices, names and
 * tutorial choice go into BabyData and GameData, and both are marked changed. startGame then loads
 * the tutorial or main scene by the stored withTutorial flag.
 */
using UnityEngine;

public class GameCreationAction : MonoBehaviour {
    public SwapScene scene;
    public TextBox parentName;
    public TextBox lastName;
    public TextBox babyMaleName;
    public TextBox babyFemaleName;
    public SelectableText[] skin;
    public SelectableText[] eye;
    public SelectableText[] hair;
    public SelectableText[] tutorial;
    public string gameData = "game";
    public string babyData = "baby";
    public string tutorialScene = "nursery";
    public string gameScene = "stanzetta";

    /// <summary>
    /// Index of the first activated option, or -1 when none is active.
    /// </summary>
    protected int getInt(SelectableText[] group) {
        for (int i = 0; i < group.Length; i++) {
            if (group[i].activated) {
                return i;
            }
        }
        return -1;
    }

    protected string getString(TextBox box) {
        return box.text;
    }

    public void ActionSelected() {
        BabyData baby = (BabyData)scene.data[babyData].data;
        GameData game = (GameData)scene.data[gameData].data;
        baby.generateChildren(
            getInt(this.skin),
            getInt(this.eye),
            getInt(this.hair)
        );
        // The first name comes from the male or female box according to baby.male, read after
        // generateChildren.
        baby.name = getString(baby.male ? babyMaleName : babyFemaleName);
        baby.lastName = getString(lastName);
        baby.parentName = getString(parentName);
        game.withAccount = true;
        // Only the first tutorial option turns the tutorial on; no selection (-1) leaves it off.
        game.withTutorial = getInt(tutorial) == 0;
        baby.change();
        game.change();
        startGame();
    }

    /// <summary>
    /// Reads the stored flag, so it also works without ActionSelected once withTutorial is saved.
    /// </summary>
    public void startGame() {
        GameData game = (GameData)scene.data[gameData].data;
        string sceneName = gameScene;
        if (game.withTutorial) {
            sceneName = tutorialScene;
        }
        this.scene.manager.loadScene(sceneName);
    }
}
