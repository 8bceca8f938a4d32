using UnityEngine;

public class InfoIfOperation : InfoValue {
    public InfoBoolValue condition;
    public InfoValue trueCase;
    public InfoValue falseCase;

    /// <summary>
    /// Evaluates only the branch chosen by the condition; the other branch is never computed.
    /// </summary>
    public override int computeValue(ObjectViewerInfo info) {
        return (condition.computeValue(info)? trueCase : falseCase).computeValue(info);
    }
}
