using UnityEngine;

// A full-screen fade over the camera: factor 0 is clear, 1 covers the screen.
public class FullscreenFade : MonoBehaviour
{
	public float factor;
}
