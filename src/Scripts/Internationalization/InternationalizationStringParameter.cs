/*
 * Serves as the common base for objects whose ToString supplies a formatting parameter.
 */
using UnityEngine;

public abstract class  InternationalizationStringParameter : MonoBehaviour
{
}
