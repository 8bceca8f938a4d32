/*
 * Makes sure the MediaPlayerCtrl on this object is enabled as soon as the component wakes.
 */
using UnityEngine;

[RequireComponent (typeof(Renderer))]
[RequireComponent (typeof(MediaPlayerCtrl))]
public class VideoSettingAlphaMaterial : MonoBehaviour 
{
	public Material iOSMaterial;
	
	private void Awake()
	{
		GetComponent<MediaPlayerCtrl>().enabled = true;
	}
}
