/*
 * Combines two boolean nodes with And or Or.
 */
using UnityEngine;

public class InfoBoolOperation : InfoBoolValue {
    public enum Operation {
        And,
        Or
    }
    public InfoBoolValue value1;
    public Operation operation;
    public InfoBoolValue value2;

    public override bool computeValue(ObjectViewerInfo info) {
        // Both sides are computed before combining, so there is no short-circuit.
        bool v1 = value1.computeValue(info);
        bool v2 = value2.computeValue(info);
        switch (operation) {
            case Operation.And:
                return v1 && v2;
            case Operation.Or:
                return v1 || v2;
        }
        // An unknown operation gives false.
        return false;
    }
}
