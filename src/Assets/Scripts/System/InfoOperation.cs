using UnityEngine;

/// <summary>
/// An integer arithmetic node that combines two operand nodes with the selected operator.
/// </summary>
public class InfoOperation : InfoValue {
    public enum Operation {
        Plus,
        Minus,
        Times,
        Divides,
        Modulus
    }
    public InfoValue value1;
    public Operation operation;
    public InfoValue value2;

    public override int computeValue(ObjectViewerInfo info) {
        int v1 = value1.computeValue(info);
        int v2 = value2.computeValue(info);
        switch (operation) {
            case Operation.Plus:
                // Plus, Minus and Times wrap on overflow unless checked arithmetic is enabled.
                return v1 + v2;
            case Operation.Minus:
                return v1 - v2;
            case Operation.Times:
                return v1 * v2;
            case Operation.Divides:
                // Dividing by zero returns 0 instead of throwing. Division truncates toward zero:
                // 7/2 is 3 and -7/2 is -3.
                return v2 != 0 ? v1 / v2 : 0;
            case Operation.Modulus:
                // The remainder takes the dividend's sign: -7 % 3 is -1.
                return v2 != 0 ? v1 % v2 : 0;
            default:
                return 0;
        }
    }
}
