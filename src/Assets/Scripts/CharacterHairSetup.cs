/*
 * Marks which sex and which hair numbers a hair group covers.
 */
using UnityEngine;

public class CharacterHairSetup : MonoBehaviour
{
    public bool male;
    public int[] hairColors;
    public int currentColor;
}
