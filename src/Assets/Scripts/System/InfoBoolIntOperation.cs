/*
 * Compares two integer nodes evaluated on the same info; for example, 3 LesserThan 5 gives true.
 */
using UnityEngine;

public class InfoBoolIntOperation : InfoBoolValue {
    public enum Operation {
        EqualTo,
        DifferentTo,
        GreaterThan,
        GreaterOrEqualThan,
        LesserThan,
        LesserOrEqualThan
    }
    public InfoValue value1;
    public Operation operation;
    public InfoValue value2;

    public override bool computeValue(ObjectViewerInfo info) {
        // Both operands are always evaluated, left first, before the comparison.
        int v1 = value1.computeValue(info);
        int v2 = value2.computeValue(info);
        switch (operation) {
            case Operation.EqualTo:
                return v1 == v2;
            case Operation.DifferentTo:
                return !(v1 == v2);
            case Operation.GreaterThan:
                return v1 > v2;
            case Operation.GreaterOrEqualThan:
                return v1 >= v2;
            case Operation.LesserThan:
                return v1 < v2;
            case Operation.LesserOrEqualThan:
                return v1 <= v2;
        }
        // Reached only for a value outside the enum, giving false.
        return false;
    }
}
