/*
 * Plain data component pairing an integer with a Transform; it has no behaviour of its own.
 */
using UnityEngine;

public class Reference : MonoBehaviour
{
    public int reference;
    public Transform referenced;
}
