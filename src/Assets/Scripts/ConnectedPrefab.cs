/*
 * Returns an object to use as a prefab. With direct it returns this object itself. Otherwise it
 * instantiates a copy of its first child or a chosen transform when getSelf is set, or of a
 * Resources asset named prefabName.
 */
using UnityEngine;

public class ConnectedPrefab : MonoBehaviour
{
	public string prefabName;
	public string baseName = string.Empty;
	public bool getSelf;
    public bool getChildWithSelf = true;
	public Transform transformWithSelf;
    public bool direct;

	public GameObject getPrefab()
	{
		GameObject prefab = gameObject;

        if (direct)
        {
            // The direct path returns this object itself without instantiating a copy.
            return prefab;
        }

        if (getSelf)
        {
            if (getChildWithSelf)
            {
                prefab = transform.GetChild(0).gameObject;
            }
            else
            {
                prefab = transformWithSelf.gameObject;
            }
        }
        
        if (!getSelf)
        {
            prefab = Resources.Load(prefabName) as GameObject;
        }

        prefab = GameObject.Instantiate(prefab);

		return prefab;
	}
}
