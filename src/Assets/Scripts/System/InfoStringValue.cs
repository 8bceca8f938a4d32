using UnityEngine;

/// <summary>
/// The abstract base for nodes that compute a string from an ObjectViewerInfo.
/// </summary>
public abstract class InfoStringValue : MonoBehaviour{
    public abstract string computeValue(ObjectViewerInfo info);
}
