/*
 * Holds a shared palette that objective text parameters copy from a parent when they don't
 * override their own colors.
 */
using UnityEngine;

public class InternationalizationObjectiveColors : MonoBehaviour
{
    public Color normalColor = Color.black;
    public Color endedColor = Color.black;
    public Color failedColor = Color.red;
    public Color earlyColorText = Color.grey;
    public Color normalColorText = Color.black;
}
