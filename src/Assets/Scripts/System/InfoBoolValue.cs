/*
 * The abstract base for boolean nodes that compute their result from an ObjectViewerInfo.
 */
using UnityEngine;

public abstract class InfoBoolValue : MonoBehaviour {
    public abstract bool computeValue(ObjectViewerInfo info);
}
