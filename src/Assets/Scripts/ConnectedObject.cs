/*
 * Forwards selection state to the ObjectViewerInfo on a linked object; nothing happens without a
 * link or that component.
 */
using UnityEngine;

public class ConnectedObject : MonoBehaviour
{
    public GameObject connectedObject;

    public void selected(bool s=true)
    {
		if(connectedObject != null)
		{
			ObjectViewerInfo info = connectedObject.GetComponent<ObjectViewerInfo>();
			if (info)
			{
				info.selected = s;
			}
		}
    }

    public void unselected()
    {
        selected(false);
    }
}
