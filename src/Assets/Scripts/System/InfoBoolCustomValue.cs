/*
 * A boolean leaf that returns its configured value and ignores info.
 */
using UnityEngine;

public class InfoBoolCustomValue : InfoBoolValue {
    public bool value;

    public override bool computeValue(ObjectViewerInfo info) {
        return value;
    }
}
