using UnityEngine;

public class InfoNamedParameterValue : InfoValue {
    public string parameterName;
    public int defaultValue = -1;

    /// <summary>
    /// Parses the named parameter's string as an int, so "12" gives 12 and unparsable text gives
    /// defaultValue.
    /// </summary>
    public override int computeValue(ObjectViewerInfo info) {
        int result;
        if (int.TryParse(InternationalizationNamedParameter.getValue(this.parameterName), out result)) {
            return result;
        }
        return this.defaultValue;
    }
}
