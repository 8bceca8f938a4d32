/*
 * Runs the gift-opening sequence and keeps the saved gift data in sync.
 * secondaryExpansionObject(true) spawns the first pending gift, or forceGift, under place, plays
 * the gift animation and schedules endExpansion for when the clip ends. endExpansion marks the
 * gift owned and, unless it was forced, removes it from the list and calls updateObjects. Passing
 * false restores the components and destroys the spawned object. updateObjects writes gift indices
 * into ObjectsData and picks the button icon for the number of pending gifts.
 */
using UnityEngine;
using System.Linq;

public class GiftAction: MonoBehaviour {
    public Animation gift;
    public Transform place;
    public GenerateChildren generateChildren;
    public GUIInfo guiInfo;
    public MyButton button;
    public Texture[] normalImages;
    public Texture[] pressedImages;
    public ObjectViewerInput input;
    public int objectLayer=18;
    public MonoBehaviour[] disabling;
    public MonoBehaviour[] enabling;
    public string objectiveSceneString="objectives";
    public GameObject[] hat;
    public SwapScene scene;
    public string objectsDataString="objects";
    public ObjectViewerInfo refGift;
    public ObjectViewerInfo forceGift;
    protected ObjectsData objectsData;

    public void Start() {
        objectsData=scene.data[objectsDataString].data as ObjectsData;
    }

    /// <summary>
    /// Recurses through all descendants so every part of the spawned gift renders on objectLayer.
    /// </summary>
    public static void changeLayer(GameObject go, int layer) {
        go.layer=layer;
        foreach(Transform t in go.transform)
            changeLayer(t.gameObject, layer);
    }

    protected void secondaryExpansionObject(bool expanded) {
        if(expanded) {
            if(generateChildren.giftList.Count == 0 && forceGift == null)
                return;
            ObjectViewerInfo giftObject=generateChildren.giftList.Count != 0?
                generateChildren.giftList[0] : null;

            if(forceGift != null)
                giftObject=forceGift;

            // giftTransform is a Resources path, and a missing prefab skips spawning while the
            // animation still plays.
            GameObject prefab= Resources.Load(giftObject.giftTransform) as GameObject;
            if(prefab != null) {
                GameObject instance=Instantiate(prefab);
                Transform newObject=instance.transform;
                newObject.parent=place;
                // Unless transformGift is set, the gift is snapped onto place at zero local
                // position, identity rotation and unit scale.
                if(!giftObject.transformGift) {
                    newObject.localPosition = Vector3.zero;
                    newObject.localScale = Vector3.one;
                    newObject.localRotation = Quaternion.identity;
                }
                changeLayer(instance, objectLayer);
            }
            gift.Rewind();
            gift.Play();
            foreach(GameObject go in hat)
                go.SetActive(true);
            Invoke("endExpansion", gift.clip.length);
        }
        else {
            // Collapsing reverses endExpansion: the disabling components are turned back on and
            // the enabling ones off.
            foreach(MonoBehaviour m in disabling)
                m.enabled = true;
            foreach(MonoBehaviour m in enabling)
                m.enabled = false;
            input.blocked=false;
            // Destroy is deferred to the end of the frame, so destroying place's children while
            // iterating over them is allowed.
            foreach(Transform t in place)
                Destroy(t.gameObject);

        }
    }

    protected void endExpansion() {
        foreach(MonoBehaviour m in disabling)
            m.enabled = false;
        foreach(MonoBehaviour m in enabling)
            m.enabled = true;
        input.blocked=false;
        ObjectViewerInfo giftObject=generateChildren.giftList.Count != 0?
            generateChildren.giftList[0] : null;
        if(forceGift != null)
            giftObject=forceGift;

        giftObject.owned=true;
        if(forceGift == null) {
            generateChildren.giftList.RemoveAt(0);
            updateObjects();
            foreach(GameObject go in hat)
                go.SetActive(false);
        }
    }

    public void updateObjects (bool enable=false) {
        if(enable)
            enabled=true;
        // Public, so it may run before Start, which is why the data is fetched here as well.
        if(objectsData == null)
            objectsData=scene.data[objectsDataString].data as ObjectsData;
        if(refGift == null) {
            objectsData.gifts=generateChildren.giftList
                .Where(x=>x!=null)
                .Select(x=>x.index)
                .ToList();
        }
        else {
            // When refGift is set, only its index is saved.
            objectsData.gifts=new ObjectViewerInfo[]{refGift}
                .Select(x=>x.index).ToList();
        }
        // The icon index is the gift count capped at the last image: 5 gifts with 4 images gives
        // 3, and 0 gifts clears guiInfo.gifts.
        int numIcon=Mathf.Min(generateChildren.giftList.Count,normalImages.Length-1);
        guiInfo.gifts=numIcon != 0;
        if(refGift == null) {
            button.normalImage=normalImages[numIcon];
            button.pressedImage=pressedImages[numIcon];
        
            button.pressIcon(false);
        }
        guiInfo.change();
        objectsData.change();
    }
}
