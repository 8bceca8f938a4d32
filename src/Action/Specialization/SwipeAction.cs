/*
 * Keeps a selectable label in step with the object viewer's current category. When the label is
 * selected, it swipes the viewer either one fixed step or many steps toward the first object of
 * its category. MultiSwipe sets a count that SwipeDone lowers by one per finished swipe, so the
 * resizer's texture change waits for the last swipe of a multi-step run. SwipeDone judges the
 * category from the central object's info component when both sides have one, and otherwise from
 * the viewer.
 */
using UnityEngine;

public class SwipeAction : MonoBehaviour {

	public GenerateChildren child;
	public ObjectViewer viewer;
	public bool singleSwipe = false;
	public ObjectViewer.Swipe singleSwipeDirection;
	public Cathegory cathegory;
	public AudioSource audioSource;
	public float singleTime = 0.2f;
	public float maximumTime = 2f;

	protected SelectableText selectableText;
	protected resizeText resizer;

	/// <summary>
	/// Swipes still pending in a multi-step run; zero or less means none.
	/// </summary>
	protected int swipeCounter = 0;

	public enum Cathegory{
		None,
		Accessories,
		Suits,
		Shirts,
		Pants,
		Shoes,
		Craddle,
		Floor,
		Wall,
		Library,
		Shelf
	}

	protected void Start(){
		if (selectableText == null) {
			selectableText = GetComponent<SelectableText> ();
			resizer = GetComponent<resizeText> ();
		}
	}

	protected void SetupSwipe(){
		Debug.Log (this);
		bool onCathegory = current ();
		if (onCathegory != selectableText.activated) {
			selectableText.enable (onCathegory, false);
		}
	}

	protected void OnEnabled(){
		if (resizer != null) {
			bool onCathegory = current();

			resizer.updateMesh = true;
			resizer.changeTexture(onCathegory, false);
			resizer.updateMesh = swipeCounter <= 0 || !onCathegory;
		}
	}

	public bool current(){
		return viewer.currentCathegory () == cathegory;
	}

	protected void MultiSwipe(int n){
		swipeCounter = n;
	}

	protected void SwipeDone(){
		if (swipeCounter > 0) {
			swipeCounter--;
		}

		// If SwipeDone arrives before Start, the lookups and the text setup are done here so
		// selectableText is usable below.
		if (selectableText == null) {
			Start ();
			selectableText.setup ();
		}

		ObjectViewerInfo infoFirst = null;
		if (viewer.centralObject >= 0) {
			infoFirst = viewer.objectsToExpand.list [viewer.centralObject].GetComponent<ObjectViewerInfo> ();
		}
		bool onCathegory = current ();
		if (infoFirst != null && this.cathegory != Cathegory.None && 
			infoFirst.swipeCathegory != Cathegory.None) {
			onCathegory = cathegory == infoFirst.swipeCathegory;
		}

		if (resizer != null) {
			resizer.updateMesh = true;
			// Mid-run swipes leave the texture alone; only the last one, or a lone swipe, changes
			// it.
			if (swipeCounter <= 0) {
				resizer.changeTexture (onCathegory, false);
			}
			// The mesh keeps updating only when no swipes are pending and the label is off its
			// category.
			resizer.updateMesh = !(swipeCounter > 0 || onCathegory);
		}

		if (onCathegory != selectableText.activated) {
			selectableText.enable (onCathegory, false);
		}
	}

	protected void ActionSelected(){
		if (audioSource != null) {
			audioSource.Play();
		}

		if (singleSwipe) {
			viewer.swipe(singleSwipeDirection, singleTime);
			return;
		}

		int left = viewer.first(cathegory);
		if (left == -1) {
			return;
		}
		// A zero count on either side means the viewer is already there or cannot go, so nothing
		// moves.
		int right = viewer.count(viewer.centralObject, left, false);
		int leftCount = viewer.count(viewer.centralObject, left, true);
		if (right == 0 || leftCount == 0) {
			return;
		}
		// With singleTime 0.2 and counts 3 and 5, time is 0.6, so 3 right swipes of 0.2 each; with
		// counts 20 and 15, 3.0 is capped to 2, giving 15 left swipes of 2/15 each.
		float time = Mathf.Min(Mathf.Min(right, leftCount) * singleTime, maximumTime);

		if (right < leftCount) {
			viewer.multiSwipe(ObjectViewer.Swipe.Right, time/right, right);
		} else {
			viewer.multiSwipe(ObjectViewer.Swipe.Left, time/leftCount, leftCount);
		}
	}
}
