/*
 * Loads a preview model from Resources on demand and parents it under this object, then destroys
 * it again on unload. init works out the resource path from the ConnectedPrefab names and the path
 * fields, and picks the parent. loadPreview instantiates the model, resets its local transform,
 * copies this object's layer down its hierarchy and lets an optional viewer set up materials.
 */
using UnityEngine;

[RequireComponent(typeof(ConnectedPrefab))]
public class ObjectViewerShower : MonoBehaviour {
    public string dirPath = string.Empty;
    public string extraPath;
    public string completePath = string.Empty;
    public bool transformEredity = true;
    protected GameObject obj;
    protected bool initialized = false;
    protected string path;
    protected Transform parent;
    protected ObjectViewerInfo info;

    /// <summary>
    /// completePath, when set, replaces the whole path. Otherwise the path is dirPath + "/" +
    /// (baseName, or prefabName when baseName is empty) + extraPath. Example: dirPath "prev",
    /// baseName "chair", extraPath "_p" → "prev/chair_p".
    /// </summary>
    protected void init() {
        if (initialized) {
            return;
        }
        ConnectedPrefab prefab = GetComponent<ConnectedPrefab>();
        if (prefab.baseName != string.Empty) {
            path = prefab.baseName + extraPath;
        }else {
            path = prefab.prefabName + extraPath;
        }
        if (dirPath != string.Empty) {
            path = dirPath + "/" + path;
        }
        if (completePath != string.Empty) {
            path = completePath;
        }
        if (transformEredity) {
            // With transformEredity the preview hangs under the first child, so this object must
            // have at least one child.
            parent = transform.GetChild(0);
        }else {
            parent = transform;
        }
        info = GetComponent<ObjectViewerInfo>();
    }

    /// <summary>
    /// Recurses through every descendant so the whole preview renders on this object's layer.
    /// </summary>
    protected void changeLayer(Transform t) {
        t.gameObject.layer = gameObject.layer;
        foreach (Transform tr in t) {
            changeLayer(tr);
        }
    }

    public bool isLoaded() {
        return obj != null;
    }

    /// <summary>
    /// Returns early when a preview already exists, so repeated calls never create duplicates.
    /// </summary>
    public void loadPreview(ObjectViewer viewer = null) {
        if (obj != null) {
            return;
        }
        init();
        obj = Instantiate(Resources.Load(path)) as GameObject;
        obj.transform.parent = parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        changeLayer(obj.transform);
        if (viewer != null) {
            viewer.setupMaterial(info);
        }
    }

    public void unloadPreview() {
        if (obj == null) {
            return;
        }
        init();
        Destroy(obj);
        obj = null;
    }
}
