/*
 * Picks a label by dividing the baby status points by the objective day count and returning the
 * base string for the first threshold band that ratio falls under. ToString resolves the scene and
 * both data objects on first use, then passes the chosen key through the scene's
 * internationalization.
 */
using UnityEngine;

public class InternationalizationAffectionIndex : InternationalizationStringParameter
{
    public string babyStatusDataString = "babyStatus";
    public string objectiveDataString = "objectives";
    public string unknownString;
    public string[] baseStrings;
    public float[] values;
    protected BabyStatusData babyStatusData;
    protected ObjectiveManager.ObjectiveData objectiveData;
    protected SwapScene scene;

    /// <summary>
    /// Thresholds are checked in order, so they should ascend. For example, values {1, 3} with
    /// points 5 and days 2 gives t = 2.5, which fails 1, passes 3 and returns baseStrings[1]. A
    /// ratio at or above every threshold falls through to the last base string.
    /// </summary>
    protected string getValue()
    {
        int days = objectiveData.daysNumber;

        // Zero days returns unknownString before the division is reached.
        if (days == 0)
            return unknownString;

        float t = (float)babyStatusData.points / days;

        for (int i = 0; i < values.Length; i++)
        {
            if (t < values[i])
                return baseStrings[i];
        }

        return baseStrings[baseStrings.Length - 1];
    }

    public override string ToString()
    {
        if (scene == null)
            scene = SwapScene.GetScene(transform);

        if (objectiveData == null)
            objectiveData = scene.data[objectiveDataString].data as ObjectiveManager.ObjectiveData;

        if (babyStatusData == null)
            babyStatusData = scene.data[babyStatusDataString].data as BabyStatusData;

        return scene.internationalization.getValue(getValue(), null, null);
    }
}
