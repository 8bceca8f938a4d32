using UnityEngine;

/// <summary>
/// A boolean leaf that reads a flag from info; the only option, Consumable, returns
/// info.consumable.
/// </summary>
public class InfoStandardBoolValue : InfoBoolValue {
    public enum Value {
        Consumable
    }
    public Value valueType;
    public override bool computeValue(ObjectViewerInfo info) {
        switch (valueType) {
            case Value.Consumable:
                return info.consumable;
        }
        // A value outside the enum gives false.
        return false;
    }
}
