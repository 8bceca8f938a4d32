/*
 * Activates objectToEnable whenever draggedObject is called on this component.
 */
using UnityEngine;

public class EnableOnDraggedObject : MonoBehaviour {
    public GameObject objectToEnable;

    protected void draggedObject() {
        objectToEnable.SetActive(true);
    }
}
