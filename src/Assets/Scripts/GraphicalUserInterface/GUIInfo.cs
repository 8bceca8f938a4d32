/*
 * Holds flags that describe the current interface place and its state. change broadcasts
 * updateSync to this object and its children so they sync again, then asks the rescan area to
 * rescan.
 */
using UnityEngine;

public class GUIInfo: MonoBehaviour {
    //**Useful information related to the part of interface.
    public GUIState.Place place;
    public bool feed;
    public bool wash;
    public bool drLive;
    public bool gifts;

    protected CharacterBase characterBase;
    public bool lighted;
    public bool quiltUp;
    public bool turnableLight=true;

    public bool cameraReseted=true;

    public bool sleeping;
    public bool awake;
    public bool inHugAction;

    public CharacterBase baby {
        get {
            // Found once among the children and then cached.
            if(characterBase==null)
                characterBase=GetComponentInChildren<CharacterBase>();
            return characterBase;
        }
    }

    public GUIState.Place getPlace() {
        // feed turns Hug into Feed and wash turns Dress into Wash, and every other place comes
        // back unchanged.
        if(feed && place==GUIState.Place.Hug)
            return GUIState.Place.Feed;
        if(wash && place==GUIState.Place.Dress)
            return GUIState.Place.Wash;
        return place;
    }

    public bool washActived;
    public bool cameraActived;
    public bool subCamera;
    public bool withPhotos;
    
    public DropArea rescan;

    protected void Start() {
        change();
    }
    protected void updateGUIInfo () {
        change();
    }

    protected void rescanAllAreas() {
        BroadcastMessage("rescanAreas", SendMessageOptions.DontRequireReceiver);
    }

    public void change() {
        // DontRequireReceiver keeps objects without an updateSync handler from raising an error.
        BroadcastMessage("updateSync", SendMessageOptions.DontRequireReceiver);
        if(rescan!=null)
            rescan.rescan();
    }
}
