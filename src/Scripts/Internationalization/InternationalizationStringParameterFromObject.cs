/*
 * Passes through the assigned behaviour's ToString as the parameter text.
 */
using UnityEngine;

public class InternationalizationStringParameterFromObject : InternationalizationStringParameter
{
    public MonoBehaviour obj;

    public override string ToString()
    {
        return obj.ToString();
    }
}
