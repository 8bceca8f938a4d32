/*
 * Empty component that adds no members beyond MonoBehaviour.
 */
using UnityEngine;

public class SkipCollider : MonoBehaviour {
}
