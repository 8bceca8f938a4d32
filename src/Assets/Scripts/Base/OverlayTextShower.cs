/*
 * Turns every element on when the viewer's next central object has an ObjectViewerInfo whose index
 * equals this index, and off when it does not. With a negative next index, the elements keep their
 * state.
 */
using UnityEngine;

public class OverlayTextShower : MonoBehaviour {
    public string index;
    public GameObject[] elements;

    protected void setupOverlayText(ObjectViewer viewer) {
        ObjectViewerInfo oVI = (viewer.nextCentralObject < 0) ? null : viewer.objectsToExpand.list[viewer.nextCentralObject].GetComponent<ObjectViewerInfo>();
        if (viewer.nextCentralObject >= 0) {
            foreach (GameObject element in elements) {
                element.SetActive(oVI.index == index);
            }
        }
    }
}
