/*
 * Declares an empty component that adds no data or behaviour.
 */
using UnityEngine;

public class ConnectedElement : MonoBehaviour
{
    
}
