/*
 * Applies a single-operand operation, currently only Not, to another boolean node.
 */
using UnityEngine;

public class InfoBoolUnaryOperation : InfoBoolValue {
    public enum Operation {
        Not
    }
    public Operation operation;
    public InfoBoolValue value;

    public override bool computeValue(ObjectViewerInfo info) {
        bool v = value.computeValue(info);
        switch (operation) {
            case Operation.Not:
                return !v;
        }
        // A value outside the enum gives false.
        return false;
    }
}
