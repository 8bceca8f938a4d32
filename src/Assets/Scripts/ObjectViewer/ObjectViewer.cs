/*
 * Shows a list of scene objects in a fullscreen viewer. expand(true) animates the focused object
 * from its button or reference-sphere rectangle to fill the screen, flanks it with clones of its
 * neighbours, fades text panels in and registers with the back stack. swipe and multiSwipe run
 * doSwipe, a four-object animation that steps to the previous or next visible entry while
 * doHideShowText fades the text out and back in. isObjectShowed filters which list entries count,
 * and getCurrent, getNext and getPrevious walk the list through that filter. Optional preview
 * preloading keeps a window of entries loaded around the current one, and retraction reverses the
 * animation and destroys the clones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Start reads ObjectViewerInput without a null check, so the attribute keeps that component
/// present.
/// </summary>
[RequireComponent(typeof(ObjectViewerInput))]
public class ObjectViewer : MonoBehaviour, IBackStack {

	/// <summary>
	/// Index around which load last centred the preview window; -1 means no window is loaded, and
	/// unload sets it back to -1.
	/// </summary>
	protected int currentShowed = -1;
	/// <summary>
	/// updateCurrentInfo fetches currentInfo again only when its chosen index differs from this
	/// value.
	/// </summary>
	protected int lastCurrentObject = -1;
	/// <summary>
	/// Multiplies reference.radius when startingPosition measures the sphere's on-screen size.
	/// </summary>
	public float referenceMultiplier = 1;

	/// <summary>
	/// Target index of a swipe in progress, set from getSwipeNumber by swipe and multiSwipe and
	/// reset to centralObject by expand. updateCurrentInfo(true) reads it, so texts show the
	/// incoming object during the swipe.
	/// </summary>
	public int nextCentralObject {
		get;
		private set;
	}
	/// <summary>
	/// Index into objectsToExpand.list of the focused object. A negative value here becomes the
	/// last index in Start, and callers pass it through getCurrent before use.
	/// </summary>
	public int centralObject;
	public FullscreenPlane plane;
	public Camera referenceCamera, expansionCamera;
	public SphereCollider reference;
	/// <summary>
	/// Distance added to the expansion camera's local z to get the plane on which expanded objects
	/// are placed.
	/// </summary>
	public float depth = 10;
	/// <summary>
	/// Duration in seconds of the expand and retract animation; each frame uses t = elapsed /
	/// expansionTime.
	/// </summary>
	public float expansionTime = .5f;
	/// <summary>
	/// Set to true at the start of an expansion and to false only at the very end of a retraction,
	/// so expand() and retract() ignore repeated calls while an animation is running.
	/// </summary>
	public bool expanded {
		get;
		protected set;
	}
	public bool withInput = true;
	public float rotationDepth = 100;
	public float minimumAngle = 10;
	public float maximumAngle = 20;
	/// <summary>
	/// Scale multiplier for the side objects, and also the fraction of an object's width that
	/// dragDisplace shifts it by.
	/// </summary>
	public float rotatedResize = .3f;
	/// <summary>
	/// When false, the neighbour clones stay invisible and activateText(true) returns without doing
	/// anything.
	/// </summary>
	public bool showOtherObjects = true;
	/// <summary>
	/// When false, swipes stop at the ends of the list and a neighbour clone past an end gets no
	/// visible renderers.
	/// </summary>
	public bool circular = true;
	public bool expandOnClick = true;
	/// <summary>
	/// With exactly one visible entry, this hides the neighbour clones, which would otherwise be
	/// copies of that same entry.
	/// </summary>
	public bool hideOtherObjectsWithOne = true;
	public BarDragInfo bar;
	public GameObject receiver;
	/// <summary>
	/// Its terminated flag is set once an expansion animation has finished.
	/// </summary>
	public SequenceWait waitExpansion;
	/// <summary>
	/// textArea is faded during swipes (the fast path of setupText); textAreaStable is faded only
	/// by expand and retract.
	/// </summary>
	public Transform textArea, textAreaStable;
	public ExtraText[] extraTexts;
	public bool expandAtStart = false;
	public MonoBehaviour[] enable;
	public MonoBehaviour[] disable;
	public PushableGUI[] sendEnabling;

	/// <summary>
	/// An expansion calls updateAll on each page and then waits frame by frame until every page
	/// reports updated.
	/// </summary>
	public BookText[] pages;
	/// <summary>
	/// In startingPosition, true scales x and y independently to the target rectangle; false uses
	/// the smaller factor on both axes to keep proportions.
	/// </summary>
	public bool stretch;
	public GUIInfo guiInfo;

	public bool buyMode = false;

	public float baseFactor = 0;
	/// <summary>
	/// A negative value turns preloading off. Otherwise load keeps maximumShowers = 2 +
	/// preloadingPower entries loaded on each side of the current one.
	/// </summary>
	public int preloadingPower = -1;
	public bool unloadWhenFinished = true;
	public float selectedFactor = .7f;
	public Color selectedColor = Color.black;
	public Color baseColor = Color.white;
	public string baseStringMoney = "store_buy_money";
	public string baseStringCoins = "store_buy_coins";
	/// <summary>
	/// When non-empty, all stack inputs are disabled for the whole animation; after an expansion
	/// only these inputs are passed to disableInputs, and a retraction enables the stack again.
	/// </summary>
	public InputObject[] permanentInputs;
	public MonoBehaviour[] behavioursToEnable;
	/// <summary>
	/// Key into the scene's data table for the ObjectsData that buy mode checks gifts against.
	/// </summary>
	public string objectsDataString = "objects";

	public bool selectedWhenNotDraggable = true;
	/// <summary>
	/// After an animation, input.blocked is set to !unlockInput, so false leaves the viewer input
	/// blocked.
	/// </summary>
	public bool unlockInput = true;
	/// <summary>
	/// Panel shown in place of textArea and textAreaStable when no entry is visible.
	/// </summary>
	public Transform textAreaEmpty;

	/// <summary>
	/// Upper limit on each half (fade out, fade in) of doHideShowText.
	/// </summary>
	public float showHideMaximumTime = 1f;
	/// <summary>
	/// One shower per list entry, at the same index; it is built only when preloading is on.
	/// </summary>
	protected List<ObjectViewerShower> showers;
	protected int maximumShowers;
	public bool withCenter = false;
	public PushableGUI[] pushableGuis;
	public BuyAction coinPriceAction;
	public SyncronizeOverText coinPriceSyncronizer;

	/// <summary>
	/// Forces onlyOne to true at every expansion, which keeps the pushable GUIs hidden.
	/// </summary>
	public bool likeIfOnlyOne = false;

	/// <summary>
	/// Every index in this class refers to this list. Awake and updateCurrentInfo fall back to the
	/// component on this object when it is unset.
	/// </summary>
	public ReorderableListBoxCollider objectsToExpand;

	/// <summary>
	/// True when the next visible entry is the current one, meaning only one entry is visible;
	/// activateText then keeps the pushable GUIs hidden.
	/// </summary>
	[HideInInspector]
	public bool onlyOne;

	/// <summary>
	/// Resolves the list and the parent bar early, before Start, so that methods such as
	/// isObjectShowed can already index the list.
	/// </summary>
	protected void Awake() {

		if (objectsToExpand == null)
			objectsToExpand = GetComponent<ReorderableListBoxCollider>();
		expanded = false;
		parentBar = GetComponentInParent<BarDragInfo>();
	}

	public InputSpecialization inputToLock;

	public InputObject inputObjectToLock;

	public bool showAll = false;

	public bool exclusiveMode = false;
	/// <summary>
	/// When set, the next retraction skips viewerChanged(false) on sendEnabling; that retraction
	/// then clears the flag.
	/// </summary>
	[HideInInspector]
	public bool skipNextDisabling = false;

	protected ObjectsData objectsData;
	protected InputStack inputStack;
	protected SwapScene scene;

	public MyButton button;
	/// <summary>
	/// When true, a retraction skips the animation loop and jumps straight to the final cleanup.
	/// </summary>
	public bool immediateRetract;
	public bool showHideText;

	protected ObjectViewerInput input;
	protected SphereCollider sphere;
	/// <summary>
	/// Makes doSwipe coroutines wait for each other, so the n coroutines from multiSwipe run one
	/// after another.
	/// </summary>
	protected bool swiping = false;
	protected InputHighlighterButton highlighter;
	/// <summary>
	/// Clones that flank the central object while expanded: leftObject copies the next visible
	/// entry and rightObject the previous one. The viewer destroys them on retraction, and doSwipe
	/// replaces them after each swipe.
	/// </summary>
	protected GameObject leftObject, rightObject;
	protected BackStack backStack;
	protected Destroyer destroyer;
	/// <summary>
	/// Set by IBackStack.back so that the retraction it starts does not also remove this viewer
	/// from the back stack.
	/// </summary>
	protected bool goBack;
	protected ObjectiveManager objectiveManager;

	/// <summary>
	/// Order matters here. The highlighter must be found before setupProperties, and the scene,
	/// back stack, destroyer and objectsData must be resolved before an expansion that
	/// expandAtStart may start.
	/// </summary>
	protected void Start () {
		input = GetComponent<ObjectViewerInput>();
		if (button == null)
			button = GetComponent<MyButton>();
		sphere = gameObject.AddComponent<SphereCollider>();
		if(button != null) {
			highlighter = button.GetComponent<InputHighlighterButton>();
		}
		sphere.enabled = false;
		setupProperties();
		scene = SwapScene.GetScene(null);
		backStack = scene.backStack;
		destroyer = scene.destroyer;
		objectiveManager = GetComponentInParent<ObjectiveManager>();
		objectsData = (scene.data[objectsDataString].data as ObjectsData);
		// Example: a list of 5 with centralObject -1 starts at index 4.
		if(centralObject < 0)
			centralObject = objectsToExpand.list.Count - 1;
		// The shower list mirrors the list order, so showers[k] belongs to
		// objectsToExpand.list[k].
		if(preloadingPower >= 0) {
			showers = new List<ObjectViewerShower>();
			foreach(BoxCollider obj in objectsToExpand) {
				showers.Add(obj.GetComponent<ObjectViewerShower>());
			}
			// Example: preloadingPower 1 gives 3 entries loaded on each side of the current one.
			maximumShowers = 2 + preloadingPower;
		}
		if(expandAtStart)
			expand();
	}

	/// <summary>
	/// Copies the SlotObject's properties to the button highlighter, or clears them when there is
	/// no SlotObject.
	/// </summary>
	public void setupProperties() {
		if(highlighter == null)
			return;
		SlotObject a = GetComponent<SlotObject>();
		if(a == null) {
			highlighter.properties = null;
			return;
		}
		highlighter.properties = a.properties;
	}

	/// <summary>
	/// Places go at the screen rectangle of the button, or of the reference sphere when one is set,
	/// and scales it to fit. Example: the sphere centre projects to x=400 and its right edge to
	/// x=460, so distance 60 gives a 60×60 rectangle around the centre. If the object's projected
	/// half extents are 60×40, screenSize is 120×80, xFactor is 0.5 and yFactor is 0.75, so a
	/// non-stretch object gets scale 0.5 on all axes.
	/// </summary>
	protected void startingPosition(GameObject go) {
		go.transform.localRotation = Quaternion.identity;
		Vector2 center;
		Rect size;
		if (reference == null) {
			center = (Vector2)button.position;
			size = button.size;
		} else {
			if (referenceCamera == null)
				referenceCamera = Camera.main;
			Vector3 centerOffset = withCenter ? reference.center : Vector3.zero;
			Vector3 referenceScreenPosition = referenceCamera.WorldToScreenPoint(reference.transform.position + centerOffset);
			center = referenceScreenPosition;
			Vector3 pointOnTheSphere = referenceCamera.WorldToScreenPoint(reference.transform.position + centerOffset + Vector3.right * reference.radius * referenceMultiplier);
			float distance = Mathf.Abs(referenceScreenPosition.x - pointOnTheSphere.x);
			size = new Rect(- distance / 2, - distance / 2, distance, distance);
		}
		Rect rect = new Rect(center.x + size.x, center.y + size.y, size.width, size.height);
		Vector3 wantedPosition = rect.center;
		// ScreenToWorldPoint takes z as the distance from the camera; the same value is then
		// written back as the world z.
		wantedPosition.z = expansionCamera.transform.localPosition.z + depth;
		Vector3 worldPosition = expansionCamera.ScreenToWorldPoint(wantedPosition);
		worldPosition.z = wantedPosition.z;
		go.transform.position = worldPosition;
		// Scale is reset to one before measuring the bounds, so the factors below are relative to
		// unit scale.
		go.transform.localScale = Vector3.one;
		Vector2 screenSize = (Vector2)expansionCamera.WorldToScreenPoint(go.GetComponent<BoxCollider>().bounds.max) - rect.center;
		screenSize *= 2;
		Vector3 scaling = Vector3.zero;
		float xFactor = size.width / screenSize.x;
		float yFactor = size.height / screenSize.y;
		float minimumFactor = Mathf.Min(xFactor, yFactor);
		scaling.x = stretch ? xFactor : minimumFactor;
		scaling.y = stretch ? yFactor : minimumFactor;
		scaling.z = (scaling.x + scaling.y) / 2;
		go.transform.localScale = scaling;
	}

	/// <summary>
	/// Places go at world x,y = 0 on the depth plane and scales it uniformly to fit the whole
	/// screen. Example: a 1080×1920 screen and projected half extents of 270×240 give screenSize
	/// 540×480 and factors 2 and 4, so the scale is 2.
	/// </summary>
	protected void endingPosition(GameObject go) {
		go.transform.localRotation = Quaternion.identity;
		Vector3 wantedPosition = new Vector3(0, 0, expansionCamera.transform.localPosition.z + depth);
		go.transform.position = wantedPosition;
		go.transform.localScale = Vector3.one;
		Vector2 screenSize = (Vector2)expansionCamera.WorldToScreenPoint(go.GetComponent<BoxCollider>().bounds.max) - (Vector2)expansionCamera.WorldToScreenPoint(wantedPosition);
		screenSize *= 2;
		Vector2 factor = new Vector2(Screen.width / screenSize.x, Screen.height / screenSize.y);
		float minimumFactor = Mathf.Min(factor.x, factor.y);
		go.transform.localScale = minimumFactor * Vector3.one;
	}

	public void clickAction() {
		if (expandOnClick)
			expand();
	}

	/// <summary>
	/// Orbits entry i around a point rotationDepth ahead of the expansion camera, about the
	/// camera's up axis, and multiplies its scale.
	/// </summary>
	protected void rotate(int i, float angle, float size) {
		Transform t = objectsToExpand.list[i].transform;
		Vector3 axis = expansionCamera.transform.TransformPoint(Vector3.forward * rotationDepth);
		Vector3 vertical = expansionCamera.transform.TransformDirection(Vector3.up);
		t.RotateAround(axis, vertical, angle);
		t.localScale *= size;
	}

	/// <summary>
	/// d is a fraction of the camera's pixel width: 0 is the left edge, 0.5 the centre and 1 the
	/// right edge, while values such as -2 or 3 put the object off screen. A size of 0 collapses
	/// the object.
	/// </summary>
	protected void displace(GameObject go, float d, float size) {
		Transform t = go.transform;
		Vector3 position = expansionCamera.ScreenToWorldPoint(new Vector3(expansionCamera.pixelWidth * d, expansionCamera.pixelHeight / 2, depth));
		t.localPosition = position;
		t.localScale *= size;
	}

	/// <summary>
	/// Shifts go along x by size times its world bounds width; for example, width 2 and size 0.3
	/// move it by 0.6.
	/// </summary>
	protected void dragDisplace(GameObject go, float size) {
		BoxCollider b = go.GetComponent<BoxCollider>();
		Vector3 vertical = b.bounds.size.x * Vector3.right;
		b.transform.localPosition += size * vertical;
	}

	public bool draggableStatus;

	/// <summary>
	/// Also has side effects: it normalises centralObject through getCurrent, refreshes currentInfo
	/// and calls guiInfo.change(). An entry without ObjectViewerInfo counts as draggable only
	/// outside exclusive mode.
	/// </summary>
	public bool draggable {
		get {
			if(!draggableStatus)
				return false;
			centralObject = getCurrent(centralObject);
			if (centralObject < 0)
				return false;
			updateCurrentInfo();
			if(currentInfo == null)
				return !exclusiveMode;
			if(guiInfo == null)
				guiInfo = GetComponentInParent<GUIInfo>();
			guiInfo.change();
			return currentInfo.draggable && (!exclusiveMode || currentInfo.worksWithExclusiveMode);
		}
	}

	public SwipeAction.Cathegory currentCathegory() {
		updateCurrentInfo();
		if(currentInfo != null)
			return currentInfo.swipeCathegory;
		return SwipeAction.Cathegory.None;
	}

	/// <summary>
	/// Checks in order: an out-of-range index is hidden; showAll shows everything; an entry without
	/// ObjectViewerInfo is shown; a category mismatch or forBaby false hides it. Buy mode then
	/// shows buyable or partially buyable entries not among the gifts; otherwise the entry's showed
	/// flag decides.
	/// </summary>
	public bool isObjectShowed(int i, SwipeAction.Cathegory? cathegory = null) {
		if (i < 0 || i >= objectsToExpand.list.Count)
			return false;
		if(showAll)
			return true;
		ObjectViewerInfo info = objectsToExpand.list[i].GetComponent<ObjectViewerInfo>();
		if(!info) {
			return true;
		}
		if(cathegory != null && cathegory.Value != info.swipeCathegory)
			return false;
		if(!info.forBaby)
			return false;
		// This method can run before Start has set objectsData, so it is fetched lazily.
		if(objectsData == null) {
			objectsData = SwapScene.GetScene().data[objectsDataString].data as ObjectsData;
		}
		if (buyMode)
			return (info.buyable || info.partialBuy) && (objectsData.gifts == null || !objectsData.gifts.Contains(info.index));
		else
			return info.showed;
		
	}

	/// <summary>
	/// Returns refIndex if visible, otherwise the nearest visible index below it, wrapping around.
	/// Example with 5 entries and refIndex 2: it checks 2, 1, 0, 4, 3. A refIndex of -1 starts at
	/// the last index. It returns -1 when nothing is visible or the list is empty.
	/// </summary>
	public int getCurrent(int refIndex) {
		for (int i = objectsToExpand.list.Count; i > 0 ; i--) {
			int result = (i + refIndex + objectsToExpand.list.Count) % objectsToExpand.list.Count;
			if (isObjectShowed(result))
				return result;
		}
		return -1;
	}

	/// <summary>
	/// Checks refIndex+1 onwards, wrapping, and checks refIndex itself last. Example with 5 entries
	/// and refIndex 3: 4, 0, 1, 2, 3. When refIndex is the only visible entry, it returns refIndex,
	/// which expand uses to detect onlyOne.
	/// </summary>
	public int getNext(int refIndex) {
		for (int i = 0; i < objectsToExpand.list.Count; i++) {
			int result = (i + refIndex + 1) % objectsToExpand.list.Count;
			if (isObjectShowed(result))
				return result;
		}
		return -1;
	}

	/// <summary>
	/// Mirror of getNext: with 5 entries and refIndex 0 it checks 4, 3, 2, 1, 0. The 2·Count term
	/// keeps the operand non-negative.
	/// </summary>
	public int getPrevious(int refIndex) {
		for (int i = 0; i < objectsToExpand.list.Count; i++) {
			int result = (2 * objectsToExpand.list.Count + refIndex - i - 1) % objectsToExpand.list.Count;
			if (isObjectShowed(result))
				return result;
		}
		return -1;
	}

	public int first(SwipeAction.Cathegory? cathegory = null) {
		return first(0, objectsToExpand.list.Count, cathegory);
	}

	/// <summary>
	/// Returns the highest visible index in [start, stop), optionally limited to one category. The
	/// modulo lets stop run past the list length.
	/// </summary>
	public int first(int start, int stop, SwipeAction.Cathegory? cathegory = null) { //searches backwards
		for (int i = stop - 1; i >= start; i--) {
			int result = i % objectsToExpand.list.Count;
			if (isObjectShowed(result, cathegory))
				return result;
		}
		return -1;
	}

	/// <summary>
	/// Counts visible indices from start up to stop, excluding stop, stepping down when right is
	/// true and up otherwise. Example with 5 entries, start 1, stop 3, right false: it checks 1 and
	/// 2. The variable centre only takes values 0..Count-1, so stop has to be in that range for the
	/// loop to end.
	/// </summary>
	public int count(int start, int stop, bool right) {
		int result = 0;
		int centre = start;
		while(centre != stop) {
			if(isObjectShowed(centre)) {
				result++;
			}
			centre = (objectsToExpand.list.Count + centre + (!right ? 1 : -1)) % objectsToExpand.list.Count;
		}
		return result;
	}

	/// <summary>
	/// Turns the renderers of t and of all its descendants on or off without deactivating any
	/// objects.
	/// </summary>
	protected void setRenderers(GameObject t, bool e) {
		Renderer r = t.transform.GetComponent<Renderer>();
		if(r)
			r.enabled = e;
		foreach(Transform child in t.transform) {
			setRenderers(child.gameObject, e);
		}
	}

	protected Renderer[] textRenderers, emptyRenderers;
	protected resizeText[] textInputs;
	protected Renderer[] textRenderersStable;
	protected resizeText[] textInputsStable;

	protected TMP_Text[] textMeshPro, textMeshProEmpty, textMeshProStable;

	protected Image[] images;
	protected Image[] imagesEmpty;
	protected Image[] imagesStable;

	protected bool inDeactivating;
	/// <summary>
	/// True when no entry is visible. Texts then switch to textAreaEmpty and expand skips all
	/// object work.
	/// </summary>
	protected bool empty;

	/// <summary>
	/// Collects the components of each text area once, including inactive children, and uses empty
	/// arrays for missing areas so later loops run zero times. On every call it sets text and image
	/// alpha to 0, so the next fade-in starts from transparent.
	/// </summary>
	protected void setupTexts() {
		if (textRenderers == null) {
			if (textArea) {
				textRenderers = textArea.GetComponentsInChildren<Renderer>(true);
				textMeshPro = textArea.GetComponentsInChildren<TMP_Text>(true);
				textInputs = textArea.GetComponentsInChildren<resizeText>(true);
				images = textArea.GetComponentsInChildren<Image>(true);
			} else {
				textRenderers = new Renderer[0];
				textInputs = new resizeText[0];
				textMeshPro = new TMP_Text[0];
				images = new Image[0];
			}
		}
		foreach (TMP_Text t in textMeshPro) {
			Color c = t.color;
			c.a = 0;
			t.color = c;
		}
		foreach(Image image in images) {
			Color c = image.color;
			c.a = 0;
			image.color = c;
		}
		if (textRenderersStable == null) {
			if (textAreaStable) {
				textRenderersStable = textAreaStable.GetComponentsInChildren<Renderer>(true);
				textMeshProStable = textAreaStable.GetComponentsInChildren<TMP_Text>(true);
				textInputsStable = textAreaStable.GetComponentsInChildren<resizeText>(true);
				imagesStable = textAreaStable.GetComponentsInChildren<Image>(true);
			} else {
				textRenderersStable = new Renderer[0];
				textInputsStable = new resizeText[0];
				textMeshProStable = new TMP_Text[0];
				imagesStable = new Image[0];
			}
		}
		foreach (TMP_Text t in textMeshProStable) {
			Color c = t.color;
			c.a = 0;
			t.color = c;
		}
		foreach(Image image in imagesStable) {
			Color c = image.color;
			c.a = 0;
			image.color = c;
		}
		if (emptyRenderers == null) {
			if (textAreaEmpty) {
				emptyRenderers = textAreaEmpty.GetComponentsInChildren<Renderer>(true);
				textMeshProEmpty = textAreaEmpty.GetComponentsInChildren<TMP_Text>(true);
				imagesEmpty = textAreaEmpty.GetComponentsInChildren<Image>(true);
			} else {
				emptyRenderers = new Renderer[0];
				textMeshProEmpty = new TMP_Text[0];
				imagesEmpty = new Image[0];
			}
		}
		foreach (TMP_Text t in textMeshProEmpty) {
			Color c = t.color;
			c.a = 0;
			t.color = c;
		}
		foreach(Image image in imagesEmpty) {
			Color c = image.color;
			c.a = 0;
			image.color = c;
		}
	}

	public void deactivateAll() {
		inDeactivating = true;
		activateText(false);
		activateInput(false);
	}

	/// <summary>
	/// Activating does nothing when other objects are hidden, and when empty only the empty panel
	/// is turned on; deactivating turns every panel off. Pushable GUIs are shown only with a
	/// visible entry and more than one of them, and each is pointed back at this viewer.
	/// </summary>
	protected void activateText(bool activate) {
		if(!showOtherObjects && activate)
			return;
		if (textArea != null)
			if(!empty || !activate) textArea.gameObject.SetActive(activate);
		if (textAreaStable != null)
			if(!empty || !activate) textAreaStable.gameObject.SetActive(activate);
		if (textAreaEmpty != null && empty)
			textAreaEmpty.gameObject.SetActive(activate);
		if (!empty && !onlyOne || !activate) {
			foreach (PushableGUI g in pushableGuis) {
				g.gameObject.SetActive(activate);
				g.GetComponent<SwipeAction>().viewer = this;
			}
		}
		if (!empty || !activate) {
			// During a swipe this reads nextCentralObject, so extra texts match the incoming
			// entry.
			updateCurrentInfo(inSwipe);
			foreach (ExtraText t in extraTexts) {
				if(activate && currentInfo != null)
					t.match(currentInfo);
				else
					t.activate(false);
			}
		}
		// For entries flagged changeCoins, the buy action and its price label switch between the
		// coin string and the money string.
		if (coinPriceAction != null && currentInfo != null && currentInfo.changeCoins) {
			coinPriceAction.coins = currentInfo.withCoins;
			coinPriceAction.withCoins = currentInfo.withCoins;
			coinPriceSyncronizer.baseString = currentInfo.withCoins ? baseStringCoins : baseStringMoney;
		}
		// Text panels get setupOverlayText with this viewer first, then SwipeDone.
		if(activate) {
			if(textArea != null && !empty) {
				textArea.BroadcastMessage("setupOverlayText", this, SendMessageOptions.DontRequireReceiver);
				textArea.BroadcastMessage("SwipeDone", SendMessageOptions.DontRequireReceiver);
			}
			if(textAreaStable != null && !empty) {
				textAreaStable.BroadcastMessage("setupOverlayText", this, SendMessageOptions.DontRequireReceiver);
				textAreaStable.BroadcastMessage("SwipeDone", SendMessageOptions.DontRequireReceiver);
			}
			if(textAreaEmpty != null && empty) {
				textAreaEmpty.BroadcastMessage("setupOverlayText", this, SendMessageOptions.DontRequireReceiver);
				textAreaEmpty.BroadcastMessage("SwipeDone", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Enables or disables resizing on both text areas and every InputObject under the pushable
	/// GUIs.
	/// </summary>
	protected void activateInput(bool activate) {
		foreach (resizeText t in textInputs)
			t.enabled = activate;
		foreach (resizeText t in textInputsStable)
			t.enabled = activate;
		foreach (PushableGUI g in pushableGuis) {
			foreach (InputObject i in g.GetComponentsInChildren<InputObject>()) {
				i.enabled = activate;
			}
		}
	}

	/// <summary>
	/// Sets alpha v (0 to 1) on the active text set; when empty, only the empty panel is changed.
	/// fast skips the stable area and the pushable GUIs, which the swipe fades use so those stay
	/// visible. Renderers whose material lacks _Color are skipped, and extra texts change only when
	/// matched.
	/// </summary>
	protected void setupText(float v, bool fast = false) {
		if(empty) {
			foreach (Renderer r in emptyRenderers) {
				if (!r.material.HasProperty ("_Color"))
					continue;
				Color c = r.material.color;
				c.a = v;
				r.material.color = c;
			}
			foreach (TMP_Text r in textMeshProEmpty) {
				Color c = r.color;
				c.a = v;
				r.color = c;
			}
			foreach(Image image in imagesEmpty) {
				Color c = image.color;
				c.a = v;
				image.color = c;
			}
			return;
		}
		foreach (Renderer r in textRenderers) {
			if (!r.material.HasProperty ("_Color"))
				continue;
			Color c = r.material.color;
			c.a = v;
			r.material.color = c;
		}
		foreach (TMP_Text r in textMeshPro) {
			Color c = r.color;
			c.a = v;
			r.color = c;
		}
		foreach(Image image in images) {
			Color c = image.color;
			c.a = v;
			image.color = c;
		}
		if(!fast) {
			foreach (Renderer r in textRenderersStable) {
				if (!r.material.HasProperty ("_Color"))
					continue;
				Color c = r.material.color;
				c.a = v;
				r.material.color = c;
			}
			foreach (TMP_Text r in textMeshProStable) {
				Color c = r.color;
				c.a = v;
				r.color = c;
			}
			foreach(Image image in imagesStable) {
				Color c = image.color;
				c.a = v;
				image.color = c;
			}
			foreach (PushableGUI g in pushableGuis) {
				g.alpha = v;
			}
		}
		foreach (ExtraText t in extraTexts) {
			foreach (Renderer r in t.renderers) {
				if (t.matched) {
					Color c = r.material.color;
					c.a = v;
					r.material.color = c;
				}
			}
			foreach (TextMeshPro tmp in t.textMeshesPro) {
				if (t.matched) {
					Color c = tmp.color;
					c.a = v;
					tmp.color = c;
				}
			}
		}
	}

	protected bool inSwipe = false;
	protected ObjectViewerInfo currentInfo;

	/// <summary>
	/// True when no entry passes isObjectShowed.
	/// </summary>
	public bool isEmpty {
		get {
			return getCurrent(centralObject) < 0;
		}
	}

	protected BarDragInfo parentBar;



	/// <summary>
	/// Chooses nextCentralObject during a swipe and centralObject otherwise; that index must be
	/// valid in the list.
	/// </summary>
	protected void updateCurrentInfo(bool swipe = false) {
		if (objectsToExpand == null)
			objectsToExpand = GetComponent<ReorderableListBoxCollider>();
		int cObject = swipe ? nextCentralObject : centralObject;
		if (lastCurrentObject != cObject) {
			BoxCollider obj = objectsToExpand.list[cObject];
			currentInfo = obj.GetComponent<ObjectViewerInfo>();
		}
	}


	/// <summary>
	/// One coroutine for both directions. It sets up locks and enabled behaviours, resolves the
	/// central entry and clones its neighbours, then poses every object at its end pose to record
	/// it, poses them at their start pose, and interpolates between the two over expansionTime.
	/// Afterwards it notifies receivers, updates the back stack and, on retraction, destroys the
	/// clones, unloads previews and restores inputs.
	/// </summary>
	protected IEnumerator expand (bool expansion) {
		// Already in the requested state: nothing to do.
		if(expanded == expansion)
			yield break;
		if(expansion) {
			if (inputToLock != null) {
				inputToLock.locked = true;
			}
			if (inputObjectToLock != null) {
				inputObjectToLock.locked = true;
			}
			if (objectiveManager != null) {
				objectiveManager.pubblicateMissingDays();
			}
		}

		if(expansion)
			SendMessage ("setupExpansionMessage", SendMessageOptions.DontRequireReceiver);

		// Stops a running text fade so it cannot overwrite the alpha this animation sets.
		StopCoroutine("doHideShowText");
		if(expansion)
			expanded = true;

		foreach (MonoBehaviour b in enable)
			b.enabled = expansion;
		// viewerChanged(false) is skipped once when skipNextDisabling is set; true is always sent.
		if(!skipNextDisabling || expansion)
			foreach (PushableGUI g in sendEnabling)
				g.viewerChanged(expansion);
		if(!expansion)
			skipNextDisabling = false;
		foreach (MonoBehaviour b in disable)
			b.enabled = !expansion;


		if (permanentInputs.Length > 0) {
			if (inputStack == null)
				inputStack = SwapScene.GetScene().inputStack;
			inputStack.disableInputs();
		}
		if(expansion) {
			if (parentBar != null)
				parentBar.stopAutoRetract();
			// Each expansion clears every partialBuy flag before the entries are filtered.
			if (buyMode) {
				foreach(BoxCollider obj in objectsToExpand) {
					ObjectViewerInfo info = obj.GetComponent<ObjectViewerInfo>();
					if(info != null) {
						info.partialBuy = false;
					}
				}
			}

			foreach(BookText page in pages) {
				page.updateAll();
			}
			// Waits one frame at a time until every page reports updated.
			while(!pages.All(p => p.updated))
				yield return null;
		} else {
			foreach(MonoBehaviour b in behavioursToEnable)
				b.enabled = false;
		}
		int objLength = objectsToExpand.list.Count;
		int[] i = new int[3];
			
		// Resolves the central entry through the visibility filter; -1 marks the viewer as empty,
		// and object work is skipped through objLength = 0.
		centralObject = getCurrent(centralObject);
		nextCentralObject = centralObject;
		empty = centralObject < 0;
		if(empty) {
			objLength = 0;
		}

		// i[0] is the central entry, i[1] the next visible one and i[2] the previous one. The
		// preview window is loaded around the central entry.
		if(objLength != 0) {
			i[0] = centralObject;
			i[1] = getNext(centralObject);
			i[2] = getPrevious(centralObject);
			if(expansion) {
				load(i[0]);
			}
		}
		if(!expansion && objLength != 0) {
			objectsToExpand.list[i[0]].BroadcastMessage("expansionObject", false, SendMessageOptions.DontRequireReceiver);
		}
		if(expansion && objLength != 0) {
			// The neighbours are clones parented to the scene, so the list objects themselves stay
			// where they are.
			leftObject = Instantiate(objectsToExpand.list[i[1]].gameObject);
			rightObject = Instantiate(objectsToExpand.list[i[2]].gameObject);
			StartCoroutine(goSetupMaterial(objectsToExpand.list[i[0]].GetComponent<ObjectViewerInfo>()));
			StartCoroutine(goSetupMaterial(leftObject.GetComponent<ObjectViewerInfo>()));
			StartCoroutine(goSetupMaterial(rightObject.GetComponent<ObjectViewerInfo>()));
			leftObject.transform.parent = scene.transform;
			rightObject.transform.parent = scene.transform;
			leftObject.BroadcastMessage("shownInViewer", SendMessageOptions.DontRequireReceiver);
			rightObject.BroadcastMessage("shownInViewer", SendMessageOptions.DontRequireReceiver);
		}
		// getNext returns the same index when only one entry is visible, which is what this
		// comparison detects.
		if(likeIfOnlyOne)
			onlyOne = true;
		else
			onlyOne = i[0] == i[1];
		setupTexts();
		// Deactivating first resets every panel before the current set is shown.
		if(expansion) {
			activateText(false);
			activateText(true);
		}
		// Neighbours are visible when other objects are allowed and either more than one distinct
		// entry is visible or single entries do not hide them.
		bool show = showOtherObjects && (objLength != 1 && i[0] != i[1] || !hideOtherObjectsWithOne);
		// Order: central original, rightObject (previous entry), leftObject (next entry).
		GameObject[] objects = objLength > 0 ? new GameObject[]{ objectsToExpand.list[i[0]].gameObject, rightObject, leftObject } : null;
		if(objLength > 0)
			StartCoroutine(goSetupMaterial(objects[0].GetComponent<ObjectViewerInfo>()));
		if(objLength > 0) {
			for (int j = 0; j < 3; j++) {
				if(objects[j] != null)
					setRenderers(objects[j], j == 0 ? true : show);
			}
		}
		if(!circular) {
			if(objLength > 0) {
				if(i[0] == 0)
					setRenderers(leftObject, false);
				if(i[0] == objLength - 1)
					setRenderers(rightObject, false);
			}
		}
		if(objLength > 0) {
			for (int j = 0; j < 3; j++) {
				if(objects[j] != null)
					objects[j].SetActive(true);
			}
		}
		if(expansion && objLength > 0) {
			objects[0].BroadcastMessage("secondaryExpansionObject", true, SendMessageOptions.DontRequireReceiver);
			foreach(GameObject g in extraReceivers)
				g.BroadcastMessage("secondaryExpansionObject", true, SendMessageOptions.DontRequireReceiver);
		}
		input.enabled = withInput;
		input.blocked = true;
		activateInput(false);
		// First pass: pose each object at where it must end and record that pose in ends. For an
		// expansion the centre fills the screen, and side j goes to screen fraction 2-j (j=1 to
		// the right edge, j=2 to the left) at reduced size, then shifts outward. For a retraction
		// the sides go to 3 or -2 screen widths with scale 0.
		if(objLength > 0) {
			if(expansion)
				endingPosition(objects[0]);
			else
				startingPosition(objects[0]);
		}
		if(objLength > 0) {
			for (int j = 1; j < 3; j++) {
				if (objects[j] != null) {
					endingPosition(objects[j]);
					if(expansion) {
						displace(objects[j], 2 - j, rotatedResize);
						dragDisplace(objects[j], j == 1 ? -rotatedResize : rotatedResize);
					} else {
						displace(objects[j], j == 1 ? 3 : -2, 0);
					}
				}
			}
		}
		TransformInfo[] ends = new TransformInfo[3];
		if (objLength > 0) {
			for (int j = 0; j < 3; j++) {
				if(objects[j] != null)
					ends[j].read(objects[j].transform);
			}
		}
		// Second pass: pose each object at where it starts and record that pose in starts. The
		// objects stay in this pose when the loop begins.
		if(objLength > 0) {
			if(expansion)
				startingPosition(objects[0]);
			else
				endingPosition(objects[0]);
		}
		if(objLength > 0) {
			for (int j = 1; j < 3; j++) {
				if (objects[j] != null) {
					endingPosition(objects[j]);
					if (expansion) {
						displace(objects[j], j == 1 ? 3 : -2, 0);
					} else {
						displace(objects[j], 2 - j, rotatedResize);
						dragDisplace(objects[j], j == 1 ? -rotatedResize : rotatedResize);
					}
				}
			}
		}
		TransformInfo[] starts = new TransformInfo[3];
		if(objLength > 0) {
			for (int j = 0; j < 3; j++) {
				if(objects[j] != null)
					starts[j].read(objects[j].transform);
			}
		}

		float startTime = Time.time;

		if(plane)
			plane.transparence = expansion ? 0 : 1;

		// The loop yields before the first update, so the first frame already has t > 0. Overshoot
		// is harmless because interpolate and the text alpha clamp to [0, 1].
		if(expansion || !immediateRetract)
			while (true) {
				yield return null;
				float t = (Time.time - startTime) / expansionTime;
				if(objLength > 0) {
					for(int j = 0; j < 3; j++) {
						if(objects[j] != null)
							TransformInfo.interpolate(objects[j].transform, starts[j], ends[j], t);
					}
				}
				if(plane)
					plane.transparence = expansion ? t : 1 - t;

				float v = Mathf.Clamp(expansion ? t : 1 - t, 0, 1);
				setupText(v);
				if (t >= 1)
					break;
				// On every retraction frame the button is unselected and the bar's active button
				// is cleared.
				if(!expansion && button != null) {
					button.GetComponent<ButtonInput>().unselect();
					if(bar) {
						bar.activeButton = null;
						bar.setupActives();
					}
				}
			}
		input.blocked = !unlockInput;
		activateInput(expansion);
		// Retraction cleanup: the original entry is hidden again and both clones are destroyed.
		if (!expansion && objLength > 0) {
			objectsToExpand.list[i[0]].BroadcastMessage("secondaryExpansionObject", false, SendMessageOptions.DontRequireReceiver);
			foreach(GameObject g in extraReceivers)
				g.BroadcastMessage("secondaryExpansionObject", false, SendMessageOptions.DontRequireReceiver);
			objects[0].gameObject.SetActive(false);
			Destroy(leftObject);
			Destroy(rightObject);
			input.enabled = false;
		}
		if(expansion && waitExpansion != null) {
			waitExpansion.terminated = true;
		}
		if(receiver || extraReceivers.Length > 0) {
			if(receiver)
				receiver.SendMessage(expansion ? "objectExpandShow" : "objectRectractShow", this, SendMessageOptions.DontRequireReceiver);
			foreach(GameObject g in extraReceivers)
				g.SendMessage(expansion ? "objectExpandShow" : "objectRectractShow", this, SendMessageOptions.DontRequireReceiver);
		}
		// After back() the back stack has already handled this viewer, so removeElement is
		// skipped.
		if(expansion)
			backStack.addToStack(this);
		else if(!goBack)
			backStack.removeElement(this);
		goBack = false;
		if(!expansion)
			activateText(false);
		if (expansion && objLength > 0) {
			input.setZoom();
			objectsToExpand.list[i[0]].BroadcastMessage("expansionObject", true, SendMessageOptions.DontRequireReceiver);
		}
		if (!expansion && objLength > 0) {
			input.setZoom ();
		}
		if (expansion) {
			foreach (MonoBehaviour b in behavioursToEnable)
				b.enabled = true;
		} else {
			// On retraction the button highlighter takes the properties of the entry that was last
			// central.
			SlotObject so = objectsToExpand.list[i[0]].GetComponent<SlotObject>();
			InputHighlighterButton ihb = null;
			if(button != null)
				ihb = button.GetComponent<InputHighlighterButton>();
			if(so && ihb) {
				ihb.properties = so.properties;
			}
			if(guiInfo != null) {
				guiInfo.change();
			}
			if (permanentInputs.Length > 0) {
				inputStack.enableInputs();
			}
			if(parentBar != null)
				parentBar.autoRetract();
		}
		if(!expansion && unloadWhenFinished) {
			unload();
		}
		if(!expansion)
			destroyer.cleanMemory();
		if(!expansion)
			expanded = false;
		if(!expansion) {
			activateText(false);
		}
			
		if (expansion && permanentInputs.Length > 0) {
			inputStack.disableInputs(permanentInputs);
		}
		if(!expansion)
			StopCoroutine("goSetupMaterial");
		if (!expansion) {
			if (inputToLock != null) {
				inputToLock.locked = false;
			}
			if (inputObjectToLock != null) {
				inputObjectToLock.locked = false;
			}
			if (coinPriceAction != null) {
				coinPriceAction.coins = true;
				coinPriceAction.withCoins = true;
				coinPriceSyncronizer.baseString = baseStringCoins;
			}
		}
		// The entry is activated around these messages, because Unity delivers BroadcastMessage
		// and SendMessage only to active objects, and then it is hidden again.
		if(!empty && !expansion) {
			objectsToExpand.list[centralObject].gameObject.SetActive(true);
			GUISync gs = objectsToExpand.list[centralObject].GetComponent<GUISync>();
			if(gs == null || gs.match)
				objectsToExpand.list[centralObject].BroadcastMessage("objectSelected", SendMessageOptions.DontRequireReceiver);
			foreach(GameObject g in extraReceivers)
				g.SendMessage("objectSelectedExtra", objectsToExpand.list[centralObject], SendMessageOptions.DontRequireReceiver);
			objectsToExpand.list[centralObject].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Moves the preload window to the visible entry at or before i; it does nothing when
	/// preloading is off or that entry is already loaded. The old window is gathered into toUnload,
	/// each entry of the new window is removed from it and loaded, and what remains is unloaded.
	/// Example with 10 visible entries, maximumShowers 3 and a move from 2 to 3: old {9,0..5} and
	/// new {0..6} leave only 9 to unload.
	/// </summary>
	protected void load(int i) {
		int current = getCurrent(i);
		if(current < 0)
			return;
		if(preloadingPower < 0 || showers[current].isLoaded())
			return;
		// Used as a set of indices; the values are never read.
		SortedList<int, int> toUnload = new SortedList<int, int>();
		int index;
		if (currentShowed != -1) { 
			index = currentShowed;
			toUnload[currentShowed] = 0;
			for (int k = 0; k < maximumShowers; k++) {
				index = getNext(index);
				toUnload[index] = 0;
			}
			index = currentShowed;
			for (int k = 0; k < maximumShowers; k++) {
				index = getPrevious(index);
				toUnload[index] = 0;
			}
		}
		index = currentShowed = current;
		toUnload.Remove(currentShowed);
		showers[index].loadPreview(this);
		for(int k = 0; k < maximumShowers; k++) {
			index = getNext(index);
			toUnload.Remove(index);
			showers[index].loadPreview(this);
		}
		index = currentShowed;
		for(int k = 0; k < maximumShowers; k++) {
			index = getPrevious(index);
			toUnload.Remove(index);
			showers[index].loadPreview(this);
		}
		foreach(KeyValuePair<int, int> pos in toUnload) {
			showers[pos.Key].unloadPreview();
		}
	}

	/// <summary>
	/// Unloads the window around currentShowed; an exception from a single neighbour's
	/// unloadPreview is caught and ignored.
	/// </summary>
	protected void unload() {
		if(preloadingPower < 0 || currentShowed < 0)
			return;
		int index = currentShowed;
		showers[index].unloadPreview();
		for (int k = 0; k < maximumShowers; k++) {
			index = getNext(index);
			try {
				showers[index].unloadPreview();
			} catch {
			}
		}
		index = currentShowed;
		for (int k = 0; k < maximumShowers; k++) {
			index = getPrevious(index);
			try {
				showers[index].unloadPreview();
			} catch {
			}
		}
		currentShowed = -1;
	}

	/// <summary>
	/// Defers setupMaterial by one frame.
	/// </summary>
	protected IEnumerator goSetupMaterial(ObjectViewerInfo info) {
		yield return null;
		setupMaterial(info);
	}

	/// <summary>
	/// Steps n visible entries from the current one: Right moves through getNext and Left through
	/// getPrevious. Example with 5 visible entries, current 4, Right and n=2: 0, then 1.
	/// </summary>
	protected int getSwipeNumber(Swipe s, int n = 1) {
		int current = getCurrent(centralObject);
		for (int i = 0; i < n; i++) {
			current = s == Swipe.Right ? getNext(current) : getPrevious(current);
		}
		return current;
	}

	/// <summary>
	/// Animates four objects: a clone of the current entry, the two neighbour clones and a clone of
	/// the entry two steps away. The neighbour on the swipe side slides to the centre and becomes
	/// central, the current clone becomes a side neighbour, and the other old neighbour is
	/// destroyed.
	/// </summary>
	protected IEnumerator doSwipe(Swipe s, float time) {
		while (swiping)
			yield return null;
		swiping = true;
		int objLength = objectsToExpand.list.Count;

		int[] i = new int[4];


		bool left = (s == Swipe.Left);
		// Left moves to the previous entry, objects[1] (rightObject), and drops objects[2]; Right
		// does the reverse.
		int newObject = left ? 1 : 2;
		int oldObject = left ? 2 : 1;

		bool show = showOtherObjects;

		i[0] = getCurrent(centralObject);
		i[1] = getPrevious(centralObject);
		i[2] = getNext(centralObject);
		i[3] = left ? getPrevious(i[1]) : getNext(i[2]);
		// The preview window is loaded around the incoming far entry before any early exit.
		load(i[3]);
		// With at most one entry there is nothing to slide. The flags are cleared so later swipes
		// and texts are not stuck.
		if(objLength <= 1) {
			inSwipe = swiping = false;
			yield break;
		}
		if (!circular) {
			if(!left && i[0] == 0) {
				inSwipe = swiping = false;
				yield break;
			}
			if(left && i[0] == objLength - 1) {
				inSwipe = swiping = false;
				yield break;
			}
		}
		input.blocked = true;
		// The original central entry is replaced by a clone during the animation, so the list
		// object can be hidden and later reused as the landing spot.
		GameObject[] objects = new GameObject[] {
			Instantiate(objectsToExpand.list[i[0]].gameObject),
			rightObject, leftObject,
			Instantiate(objectsToExpand.list[i[3]].gameObject)
		};
		objects[0].transform.parent = scene.transform;
		objects[3].transform.parent = scene.transform;
		objects[0].BroadcastMessage("shownInViewer", SendMessageOptions.DontRequireReceiver);
		objects[3].BroadcastMessage("shownInViewer", SendMessageOptions.DontRequireReceiver);
		StartCoroutine(goSetupMaterial(objects[0].GetComponent<ObjectViewerInfo>()));
		ObjectViewerInfo newInfo = objects[3].GetComponent<ObjectViewerInfo>();
		if (newInfo != null) {
			StartCoroutine(goSetupMaterial(newInfo));
		}

		objects[0].transform.position = objectsToExpand.list[i[0]].transform.position;
		objects[0].transform.rotation = objectsToExpand.list[i[0]].transform.rotation;
		objects[0].transform.localScale = objectsToExpand.list[i[0]].transform.localScale;

		objectsToExpand.list[i[0]].gameObject.SetActive(false);
		objects[3].gameObject.SetActive(true);

		setRenderers (objects[3], show);

		if (!circular) {
			if(left && i[3] == 0)
				setRenderers(objects[3], false);
			if(!left && i[3] == objLength - 1)
				setRenderers(objects[3], false);
		}
		TransformInfo[] starts = new TransformInfo[4];

		// The incoming clone starts off screen at scale 0 on the side it enters from; without
		// neighbours it starts at full-screen size with its renderers off.
		endingPosition(objects[3]);
		if(show)
			displace(objects[3], left ? 3 : -2, 0);

		for(int j = 0; j < 4; j++) {
			starts[j].read(objects[j].transform);
		}

		TransformInfo[] ends = new TransformInfo[4];
		// Every object is first posed full screen, then the sliding ones are displaced. Left: the
		// current clone moves to fraction 0 (-1 when neighbours are hidden), the next clone moves
		// further left, the incoming clone moves to fraction 1, and objects[1] stays centred.
		// Right mirrors this.
		for(int j = 0; j < 4; j++) {
			endingPosition(objects[j]);
		}

		if (left) {
			displace(objects[0], !show ? -1 : 0, rotatedResize);
			displace(objects[2], !show ? -2 : -1, rotatedResize);
			displace(objects[3], 1, rotatedResize);
			if(show) {
				dragDisplace(objects[0], rotatedResize);
				dragDisplace(objects[3], -rotatedResize);
			}
		} else {
			displace(objects[0], !show ? 2 : 1, rotatedResize);
			displace(objects[1], !show ? 3 : 2, rotatedResize);
			displace(objects[3], 0, rotatedResize);
			if(show) {
				dragDisplace(objects[0], -rotatedResize);
				dragDisplace(objects[3], rotatedResize);
			}
		}

		for(int j = 0; j < 4; j++) {
			ends[j].read(objects[j].transform);
		}

		float startTime = Time.time;
		while(true) {
			float t = (Time.time - startTime) / time;
			for (int j = 0; j < 4; j++ ) {
				TransformInfo.interpolate(objects[j].transform, starts[j], ends[j], t);
			}
			// The last frame interpolates with t ≥ 1, which interpolate clamps, so every object
			// lands exactly on its end pose.
			if(Time.time - startTime >= time)
				break;
			yield return null;
		}

		Destroy(objects[oldObject]);
		setRenderers(objects[0], show);

		leftObject = objects[left ? 0 : 3];
		rightObject = objects[left ? 3 : 0];

		// Hands the centre back to the list object: its clone's pose is copied onto it, it is
		// activated and the clone is destroyed.
		TransformInfo temp = new TransformInfo();
		objectsToExpand.list[i[newObject]].gameObject.SetActive(true);
		temp.read(objects[newObject].transform);
		temp.write(objectsToExpand.list[i[newObject]].transform);

		Destroy(objects[newObject]);
		centralObject = i[newObject];
		newInfo = objectsToExpand.list[i[newObject]].GetComponent<ObjectViewerInfo>();
		if(newInfo != null) {
			setupMaterial(newInfo);
		}
		setupProperties();
		input.setZoom();
		input.blocked = false;
		// Cuts any remaining text fade short and shows the texts at full alpha.
		StopCoroutine("doHideShowText");
		setupText(1, true);
		foreach (resizeText ti in textInputs) {
			ti.enabled = true;
		}
		if(textArea != null)
			textArea.BroadcastMessage("SwipeDone", SendMessageOptions.DontRequireReceiver);
		if(textAreaStable != null)
			textAreaStable.BroadcastMessage("SwipeDone", SendMessageOptions.DontRequireReceiver);
		inSwipe = false;
		swiping = false;
		destroyer.cleanMemory();
	}

	/// <summary>
	/// Outside circular mode, a Left swipe at the last index or a Right swipe at index 0 is
	/// rejected using the raw centralObject. The fade is started by name so that
	/// StopCoroutine("doHideShowText") can stop it.
	/// </summary>
	public void swipe(Swipe s, float time) {
		if(!circular) {
			if(s == Swipe.Left && centralObject >= objectsToExpand.list.Count() - 1 || s == Swipe.Right && centralObject <= 0)
				return;
		}
		inSwipe = true;
		StopCoroutine("doHideShowText");
		nextCentralObject = getSwipeNumber(s);
		StartCoroutine("doHideShowText", time);
		StartCoroutine(doSwipe(s, time));
	}

	/// <summary>
	/// Queues n single-step swipes, which run one after another because each waits on the swiping
	/// flag. The text is set to the final target once and told how many steps will run.
	/// </summary>
	public void multiSwipe(Swipe s, float time, int n) {
		if(!circular) {
			if(s == Swipe.Left && centralObject + n > objectsToExpand.list.Count() - 1 || s == Swipe.Right && centralObject - n < 0)
				return;
		}
		nextCentralObject = getSwipeNumber(s, n);
		if(textArea != null)
			textArea.BroadcastMessage("MultiSwipe", n, SendMessageOptions.DontRequireReceiver);
		if(textAreaStable != null)
			textAreaStable.BroadcastMessage("MultiSwipe", n, SendMessageOptions.DontRequireReceiver);
		for(int i = 0; i < n; i++) {
			StartCoroutine(doSwipe(s, time));
		}
	}

	/// <summary>
	/// Disables text resizing, fades the fast text set out over half of time (capped by
	/// showHideMaximumTime), calls activateText(true) so the texts show nextCentralObject, fades
	/// back in, and finally forces alpha 1 and re-enables resizing.
	/// </summary>
	protected IEnumerator doHideShowText(float time) {
		foreach (resizeText ti in textInputs) {
			ti.enabled = false;
		}
		float actualTime = Time.time;
		float halfTime = time / 2;
		float pause = halfTime < showHideMaximumTime ? - 1 : showHideMaximumTime - halfTime;
		halfTime = Mathf.Min(halfTime, showHideMaximumTime);
		while(Time.time - actualTime <= halfTime) {
			float alpha = Mathf.Clamp(1 - (Time.time - actualTime) / halfTime, 0, 1);
			setupText(alpha, true);
			yield return null;
		}
		actualTime += halfTime;
		activateText(true);
		while(Time.time - actualTime < pause) {
			yield return null;
		}
		actualTime += pause;
		while(Time.time - actualTime <= halfTime) {
			float alpha = Mathf.Clamp((Time.time - actualTime) / halfTime, 0, 1);
			setupText(alpha, true);
			yield return null;
		}
		setupText(1, true);
		foreach (resizeText ti in textInputs) {
			ti.enabled = true;
		}
	}

	/// <summary>
	/// Cancels every running coroutine on this viewer, including swipes and fades, before starting
	/// the expansion.
	/// </summary>
	public void expand() {
		if(expanded)
			return;
		StopAllCoroutines();
		StartCoroutine(expand(true));
	}

	public void retract() {
		if(!expanded)
			return;
		StopAllCoroutines();
		StartCoroutine(expand(false));
	}

	public enum Swipe : int {
		Left, Right
	};

	/// <summary>
	/// Refreshes the entry's sync state, then recomputes info.draggable only when it has a GUISync
	/// or a Draggable; both present must pass. Entries that are bought and not consumable in buy
	/// mode, or not draggable when selectedWhenNotDraggable is set, get the selected highlight.
	/// Others get the base one, and materials without a property are skipped.
	/// </summary>
	public void setupMaterial(ObjectViewerInfo info, Renderer[] renderers = null) {
		if (info == null)
			return;
		info.BroadcastMessage("updateSync", SendMessageOptions.DontRequireReceiver);
		if (renderers == null)
			renderers = info.GetComponentsInChildren<Renderer>();
		GUISync match = info.GetComponent<GUISync>();
		Draggable draggable = info.GetComponent<Draggable>();
		if (match != null || draggable != null)
			info.draggable = (match == null || match.match) && (draggable == null || draggable.draggable());
		if (buyMode && info.buyed && !info.consumable || selectedWhenNotDraggable && !info.draggable) {
			for (int i = 0; i < renderers.Length; i++) {
				foreach (Material mat in renderers[i].materials) {
					if (mat.HasProperty("_HighlightColor")) {
						mat.SetColor("_HighlightColor", selectedColor);
					}
					if (mat.HasProperty("_HighlightFactor")) {
						mat.SetFloat("_HighlightFactor", selectedFactor);
					}
				}
			}
		} else {
			for (int i = 0; i < renderers.Length; i++) {
				foreach (Material mat in renderers[i].materials) {
					if (mat.HasProperty("_HighlightColor")) {
						mat.SetColor("_HighlightColor", baseColor);
					}
					if (mat.HasProperty("_HighlightFactor")) {
						mat.SetFloat("_HighlightFactor", baseFactor);
					}
				}
			}
		}

	}



	/// <summary>
	/// Refuses while viewer input is blocked, as it is during animations. Otherwise it marks goBack
	/// and retracts, leaving the back-stack entry to the caller.
	/// </summary>
	bool IBackStack.back() {
		if(input.blocked)
			return false;
		goBack = true;
		retract();
		return true;
	}

	/// <summary>
	/// Also receive the expansion, retraction and selection messages that receiver gets.
	/// </summary>
	public GameObject[] extraReceivers;

	/// <summary>
	/// Snapshot of world position, world rotation and local scale, the values the animations
	/// interpolate.
	/// </summary>
	public struct TransformInfo {
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;

		public void write(Transform t) {
			t.position = position;
			t.rotation = rotation;
			t.localScale = scale;
		}

		public void read(Transform t) {
			position = t.position;
			rotation = t.rotation;
			scale = t.localScale;
		}

		/// <summary>
		/// Clamps t to [0, 1] and blends linearly, with rotation along the spherical path; t = 0.5
		/// gives the midpoint pose.
		/// </summary>
		public static void interpolate(Transform d, TransformInfo i, TransformInfo f, float t) {
			t = Mathf.Clamp(t, 0, 1);
			d.position = Vector3.Lerp(i.position, f.position, t);
			d.rotation = Quaternion.Slerp(i.rotation, f.rotation, t);
			d.localScale = Vector3.Lerp(i.scale, f.scale, t);
		}
	}

	/// <summary>
	/// setupMaterial asks an implementer on an entry whether it can currently be dragged.
	/// </summary>
	public interface Draggable {
		bool draggable();
	}
}
