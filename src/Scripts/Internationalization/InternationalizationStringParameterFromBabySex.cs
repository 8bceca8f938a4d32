/*
 * Returns maleString or femaleString according to the baby data's male flag. The data object is
 * cached after the first successful cast, so later calls don't re-read the scene slot.
 */
using UnityEngine;

public class InternationalizationStringParameterFromBabySex : InternationalizationStringParameter
{
    public string babyDataString = "baby";
    public string maleString;
    public string femaleString;
    protected BabyData baby;

    public override string ToString()
    {
        if (baby == null)
            baby = SwapScene.GetScene(transform).data[babyDataString].data as BabyData;

        if (baby != null)
            return baby.male ? maleString : femaleString;
        else
            return "DEFAULT";
    }
}
