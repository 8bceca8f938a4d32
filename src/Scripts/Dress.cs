/*
 * Puts the object in the viewer's central list slot on the character through its dress manager. It
 * first attaches a ConnectedObject that points back at the object and, when the object has viewer
 * info, inserts and selects it.
 */
using UnityEngine;

public class Dress : AreaActionBase
{
    public GenerateChildren child;
    public ObjectViewer viewer;
    public ButtonDragInput button;
    public BarDragInfo bar;

    public override InputHighlighterButton.DraggingType type
    {
        get { return InputHighlighterButton.DraggingType.Dress; }
    }

    public override void act()
    {
        ConnectedPrefab obj = viewer.GetComponent<ReorderableListBoxCollider>().list[viewer.centralObject].GetComponent<ConnectedPrefab>();
        addElement(obj, child);
    }

    /// <summary>
    /// When outdoor is true, an item whose info is not marked outdoor stops here before tryInsert
    /// and addDress. With no info the check is skipped and addDress gets null.
    /// </summary>
    public static void addElement(ConnectedPrefab obj, Component child, bool outdoor = false)
    {
        ObjectViewerInfo info = obj.GetComponent<ObjectViewerInfo>();
        ConnectedObject conn = obj.gameObject.AddComponent<ConnectedObject>();
        conn.connectedObject = obj.gameObject;
        if (info != null)
        {
            if (!info.outdoor)
            {
                if (outdoor)
                    return;
            }

            info.tryInsert(false);
            info.selected = true;
        }
        child.GetComponentInChildren<CharacterManageDresses>().addDress(obj, info);
    }
}
