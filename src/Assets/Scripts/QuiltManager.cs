/*
 * Keeps the room's quilt number in the scene's room data and shows the matching texture loaded
 * from Resources.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class QuiltManager : MonoBehaviour {
	protected RoomData roomData;
	public string roomDataString = "room";
	public string babyDataString = "baby";
	public string formatQuiltString = "quilts/{0}";

	public int quilt {
		get {
			return roomData.quiltNumber;
		}

		// Saves the number, calls change on the room data, then loads the texture by formatting
		// the number into formatQuiltString. For example, 3 gives quilts/3.
		set {
			roomData.quiltNumber = value;
			roomData.change();
			GetComponent<Renderer>().material.mainTexture = Resources.Load(string.Format(formatQuiltString, value)) as Texture;
		}
	}

	protected void Awake() {
		Data data = SwapScene.GetScene(transform).data;
		roomData = data[roomDataString].data as RoomData;
		BabyData babyData = data[babyDataString].data as BabyData;
		// Quilts 0 and 1 are swapped to suit the baby: 0 becomes 1 when male is false, and 1
		// becomes 0 when male is true.
		if (quilt == 0 && !babyData.male) {
			quilt = 1;
		} else if (quilt == 1 && babyData.male) {
			quilt = 0;
		} else {
			quilt = quilt; // applies the quilt anyway
		}
	}
}
