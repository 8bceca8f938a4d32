/*
 * Marks a crawl drag as begun on a ping and as completed on a later stop; CrawlAction clears both
 * flags before each falling.
 */
using UnityEngine;

[RequireComponent(typeof(DragGesture))]
public class CrawlDragAction : MonoBehaviour, DragGesture.IDragGesture {
    [HideInInspector]
    public bool currentAction;
    [HideInInspector]
    public bool completedAction;

    void DragGesture.IDragGesture.drag(DragGesture.DragInfo info) {
        if (info.ping) {
            currentAction = true;
        } else if(info.stop && currentAction) {
            completedAction = true;
        }
    }
}
