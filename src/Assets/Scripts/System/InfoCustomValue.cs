using UnityEngine;

/// <summary>
/// An integer leaf that returns its configured constant and ignores info.
/// </summary>
public class InfoCustomValue : InfoValue {
    public int value;

    public override int computeValue(ObjectViewerInfo info) {
        return value;
    }
}
