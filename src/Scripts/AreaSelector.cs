using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Highlights an area (or its target) while an item that the area's actions accept hovers over it: the renderers
// get the _Highlight shader value.
public class AreaSelector : MonoBehaviour
{
	public Transform target;

	public bool selected { get; protected set; }

	public IEnumerable<InputHighlighterButton.DraggingType> highlightTypes
	{
		get
		{
			return GetComponents<AreaActionBase>().Where(a => a.activedArea && (a.enabled || a.alwaysEnable)).Select(a => a.type);
		}
	}

	public void selectArea(bool select, Transform other = null)
	{
		selected = select;
		Transform highlighted = other != null ? other : target != null ? target : transform;
		foreach (Renderer r in highlighted.GetComponentsInChildren<Renderer>())
			r.material.SetFloat("_Highlight", select ? 1f : 0f);
	}
}
