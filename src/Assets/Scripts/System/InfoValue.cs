using UnityEngine;

/// <summary>
/// The abstract base for integer nodes; composites such as InfoOperation hold other InfoValue
/// components.
/// </summary>
public abstract class InfoValue : MonoBehaviour{
    public abstract int computeValue(ObjectViewerInfo info);
}
