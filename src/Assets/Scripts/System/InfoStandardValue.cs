using UnityEngine;

/// <summary>
/// An integer leaf that picks an ObjectViewerInfo field by valueType. It also derives the feed
/// range from centre and half size, and reads an objective parameter from the named parameters.
/// </summary>
public class InfoStandardValue : InfoValue {
    public enum Value {
        Total,
        Max,
        Selected,
        Owned,
        Buyed,
        HungryGiven,
        HungryHalfSize,
        HungryMin,
        HungryMax,
        BuyQuantity,
        ObjectiveParameter
    }
    public Value valueType;
    public int defaultValue = -1;

    public override int computeValue(ObjectViewerInfo info) {
        switch (this.valueType) {
            case Value.Total:
                return info.totalObjects;
            case Value.Max:
                return info.maximumObjects;
            case Value.Owned:
                return info.ownedObjects;
            case Value.Selected:
                return info.selectedObjects;
            case Value.Buyed:
                return info.buyedObjects;
            case Value.HungryGiven:
                // The feed fields are cast to int, truncating toward zero, so 2.7 gives 2.
                return (int) info.feedCenter;
            case Value.HungryHalfSize:
                return (int) info.feedHalfSize;
            case Value.HungryMin:
                // The sum is formed before truncation: centre 5.5 and half size 1.2 give a minimum
                // of (int)4.3 = 4 and a maximum of (int)6.7 = 6.
                return (int) (info.feedCenter - info.feedHalfSize);
            case Value.HungryMax:
                return (int) (info.feedCenter + info.feedHalfSize);
            case Value.BuyQuantity:
                return info.buyQuantity;
            case Value.ObjectiveParameter:
                int result;
                // The parameter name comes from info; text that cannot be parsed yields
                // defaultValue.
                return int.TryParse(InternationalizationNamedParameter.getValue(info.connectedObjectiveParameter), out result) ? result : this.defaultValue;
            default:
                return 0;
        }
    }
}
