/*
 * On Awake, reads the baby data from the current scene and gives the MyButton the male or female
 * pair of normal and pressed textures. unpressIcon then shows the chosen normal image.
 */
using UnityEngine;

[RequireComponent(typeof(MyButton))]
public class MaleFemaleButton : MonoBehaviour {
    public string babyDataString = "baby";

    public Texture maleNormal, malePressed, femaleNormal, femalePressed;
    private void Awake() {
        SwapScene currentScene = MySceneManager.getCurrent();
        // The data is looked up under the babyDataString key.
        BabyData baby = currentScene.data[babyDataString].data as BabyData;

        MyButton myButton = this.GetComponent<MyButton>();
        myButton.normalImage = baby.male ? this.maleNormal : this.femaleNormal;
        myButton.pressedImage = baby.male ? this.malePressed : this.femalePressed;
        myButton.unpressIcon();
    }
}
