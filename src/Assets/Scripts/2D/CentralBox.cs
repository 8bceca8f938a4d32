/*
 * Requires a GUITexture on its object; its OnEnable hook does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class CentralBox : MonoBehaviour
{

    public void OnEnable()
    {
    }


}
