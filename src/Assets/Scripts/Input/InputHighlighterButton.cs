/*
 * Reacts to drag callbacks from a MyButton by asking bar.getArea which DropArea lies under the
 * button, given this type and its properties. While dragging, ButtonContinueDragging highlights
 * that area through its AreaSelector and sends partial actions as the pointer enters and leaves
 * areas, tracking the current one in oldArea. ButtonDragged, at drop, clears the highlights,
 * closes the old area's partial action, and dispatches the full action to the area found.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputHighlighterButton : MonoBehaviour
{
    public enum DraggingType
    {
        Observe, 
        Object, Use, Food, Dress, SlotRoom, SlotAccessories, Wash, Other, Water, HighChair, Illness
    }

    public DraggingType type;
    public BarDragInfo bar;
    public SlotObject.Property[] properties;

    protected DropArea oldArea;
    protected ObjectViewer viewer;

    protected void Start()
    {
        viewer = GetComponent<ObjectViewer>();
    }

    /// <summary>
    /// Highlights only areas with an enabled AreaSelector whose highlightTypes include this type; a
    /// null area or missing selector is ignored.
    /// </summary>
    protected void selectArea(DropArea area, bool sel)
    {
        if (area == null)
            return; // This can occur

        AreaSelector selector = area.GetComponent<AreaSelector>();
        if (selector == null)
            return;

        if (!selector.enabled)
            return;

        foreach (var t in selector.highlightTypes)
            if (t == this.type)
            {
                selector.selectArea(sel, null);
                return;
            }
    }

    protected void ButtonDragged(MyButton.DragInfo info)
    {
        DropArea area = bar.getArea(info.button.GetComponent<MyButton>().position, this.type, this.properties);
        // Both highlights are cleared, since the drag is over.
        selectArea(this.oldArea, false);
        selectArea(area, false);
        if (area != this.oldArea && this.oldArea != null)
        {
            var dispatcher = this.oldArea.GetComponent<AreaActionDispatcher>();
            if (dispatcher != null)
                dispatcher.dispatchPartialAction(this.type, false);
        }
        // Clears the hover state so the next drag starts without an area.
        this.oldArea = null;
        if (area != null)
        {
            var dispatcher = area.GetComponent<AreaActionDispatcher>();
            if (dispatcher != null)
                dispatcher.dispatchAction(this.type);
            // After a drop onto an area, the viewer's draggable status is set to false.
            if (viewer != null)
                viewer.draggableStatus = false;
        }
    }

    protected void ButtonContinueDragging(MyButton.DragInfo info)
    {
        DropArea area = bar.getArea(info.button.GetComponent<MyButton>().position, this.type, this.properties);
        selectArea(this.oldArea, false);
        selectArea(area, true);
        // Notifications fire only when the hovered area changes: the left area gets a partial
        // false, the entered one a partial true.
        if (area != this.oldArea)
        {
            if (this.oldArea != null)
            {
                var dispatcher = this.oldArea.GetComponent<AreaActionDispatcher>();
                if (dispatcher != null)
                    dispatcher.dispatchPartialAction(this.type, false);
            }
            if (area != null)
            {
                var dispatcher = area.GetComponent<AreaActionDispatcher>();
                if (dispatcher != null)
                    dispatcher.dispatchPartialAction(this.type, true);
            }
        }
        this.oldArea = area;
    }
}
