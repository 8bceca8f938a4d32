/*
 * Concrete BoxCollider list component, because generic MonoBehaviours cannot be attached.
 */
using UnityEngine;

public class ReorderableListBoxCollider : ReorderableList<BoxCollider>{
}
