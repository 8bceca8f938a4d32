/*
 * Wraps a GUITexture on a new GameObject. The pixel inset holds the size and offset in pixels,
 * while the transform holds the position, and its z decides draw order. The scale is zeroed so
 * that only the pixel inset sets the drawn size.
 */
using UnityEngine;
using System.Collections;

public abstract class GuiElement {
	protected GUITexture guitex;
	protected ArrayList banks;

	public GuiElement (Transform parent, ArrayList inputBanks, bool visible = true) {
		GameObject temp = new GameObject ();
		if (parent != null) {
			temp.transform.parent = parent;
		}
		guitex = temp.AddComponent <GUITexture> ();
		guitex.enabled = visible;
		temp.transform.localScale = new Vector3 (0f, 0f, 1f);
		banks = inputBanks;
	}

	public void setVisibility (bool visible) {
		guitex.enabled = visible;
	}

	public void setTexture (Texture texture) {
		guitex.texture = texture;
		// The size follows the texture's pixel dimensions, centred on the position.
		setSize (texture.width, texture.height);
	}

	public void setSize (float width, float height) {
		guitex.pixelInset = new Rect (-width/2, -height/2, width, height);
	}

	/// <summary>
	/// Recentres the inset on the transform, then moves the transform, whose x and y are viewport
	/// coordinates from 0 to 1.
	/// </summary>
	public void setPosition (Vector2 position) {
		Rect rect = guitex.pixelInset;
		rect.x = -guitex.pixelInset.width / 2;
		rect.y = -guitex.pixelInset.height / 2;
		guitex.pixelInset = rect;

		Vector3 pos = guitex.transform.position;
		pos.x = position.x;
		pos.y = position.y;
		guitex.transform.position = pos;
	}

	public void setLayer (float layer) {
		Vector3 pos = guitex.transform.position;
		pos.z = layer;
		guitex.transform.position = pos;
	}

	/// <summary>
	/// Moves the transform to the origin so that the inset offset alone places the texture, in
	/// absolute pixels.
	/// </summary>
	public void setAbsolutePosition (Vector2 position) {
		Rect rect = guitex.pixelInset;
		rect.x = position.x;
		rect.y = position.y;
		guitex.pixelInset = rect;

		Vector3 pos = guitex.transform.position;
		pos.x = 0f;
		pos.y = 0f;
		guitex.transform.position = pos;
	}
}
