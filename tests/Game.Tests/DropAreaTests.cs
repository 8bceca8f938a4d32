/*
 * Builds DropAreaCollections out of collider, rect and baby areas. The tests check that drop
 * returns the area under a screen point that accepts the given dragging type and slot properties,
 * and returns null when no area fits.
 */
using UnityEngine;
using Xunit;
using Type = InputHighlighterButton.DraggingType;

public class DropAreaTests : GameTest
{
	/// <summary>
	/// The params array lets a caller leave types empty, as happens for the baby's body, which is
	/// reached only through its DropAreaBaby.
	/// </summary>
	static T area<T>(Transform parent, string name, Vector3 position, params Type[] types) where T : DropArea
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = position;
		T area = go.AddComponent<T>();
		area.types = types;
		return area;
	}

	[Fact]
	public void J12_ADropFindsTheAreaUnderThePointThatTakesTheItem()
	{
		DropAreaCollection areas = null;
		DropAreaCollider bed = null, babyBody = null;
		DropAreaRect shelf = null;
		Host.build(() =>
		{
			// The MainCamera tag lets Camera.main find this camera. It stays at the origin, and
			// the colliders at z 10 are placed in front of it.
			new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
			areas = new GameObject("areas").AddComponent<DropAreaCollection>();
			bed = area<DropAreaCollider>(areas.transform, "bed", new Vector3(-3, 0, 10), Type.Object);
			bed.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
			shelf = area<DropAreaRect>(areas.transform, "shelf", Vector3.zero, Type.SlotAccessories);
			// The shelf spans x 1000 to 1200 and y 500 to 700, so (1100, 600) is its centre.
			shelf.rect = new Rect(1000, 500, 200, 200);
			shelf.slotProperties = new[] { SlotObject.Property.Scaffale, SlotObject.Property.Singolo };
			DropAreaBaby baby = area<DropAreaBaby>(areas.transform, "baby area", Vector3.zero, Type.Food, Type.Use);
			baby.baby = new GameObject("baby").transform;
			// The body area has no types of its own. It sits under the baby transform, and a Food
			// drop on it is expected to resolve through the baby area, which lists Food.
			babyBody = area<DropAreaCollider>(baby.baby, "child", new Vector3(3, 0, 10));
			babyBody.gameObject.AddComponent<Character>();
			babyBody.gameObject.AddComponent<SphereCollider>().radius = 1;
		});
		Host.frame();
		Vector2 onBed = Camera.main.WorldToScreenPoint(bed.transform.position), onBaby = Camera.main.WorldToScreenPoint(babyBody.transform.position);
		SlotObject.Property[] none = new SlotObject.Property[0];

		Assert.Same(bed, areas.drop(onBed, Type.Object, none));
		Assert.Same(babyBody, areas.drop(onBaby, Type.Food, none));
		Assert.Same(shelf, areas.drop(new Vector2(1100, 600), Type.SlotAccessories, new[] { SlotObject.Property.Scaffale }));
		// The shelf lists Scaffale and Singolo. A drop that asks for Culla is expected to be
		// rejected, even though it lands at the same point.
		Assert.Null(areas.drop(new Vector2(1100, 600), Type.SlotAccessories, new[] { SlotObject.Property.Culla }));
		// Dress is not among the baby area's types, so the same point that accepted Food gives
		// null.
		Assert.Null(areas.drop(onBaby, Type.Dress, none));
		Assert.Null(areas.drop(new Vector2(640, 100), Type.Object, none));
	}

	[Fact]
	public void J12_ABabyAreaTakesItsReferencedPartAndNothingWhileTheBabyOrItsAreaIsMissing()
	{
		DropAreaCollection areas = null;
		DropAreaCollider body = null, diaper = null;
		Host.build(() =>
		{
			new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
			areas = new GameObject("areas").AddComponent<DropAreaCollection>();
			DropAreaBaby part = area<DropAreaBaby>(areas.transform, "diaper area", Vector3.zero, Type.Observe);
			part.baby = new GameObject("baby").transform;
			// The baby area and the diaper collider share reference 11, and that match is what the
			// first assert expects to select the diaper.
			part.reference = 11;
			body = area<DropAreaCollider>(part.baby, "child", new Vector3(3, 0, 10));
			body.gameObject.AddComponent<Character>();
			body.gameObject.AddComponent<SphereCollider>().radius = 1;
			diaper = area<DropAreaCollider>(body.transform, "diaper", new Vector3(-3, 0, 10));
			diaper.gameObject.AddComponent<SphereCollider>().radius = 1;
			diaper.gameObject.AddComponent<Reference>().reference = 11;
			// The last two baby areas give drop a baby with no Character child and a Character
			// with no drop area. The asserts expect neither of them to be returned.
			area<DropAreaBaby>(areas.transform, "empty cradle", Vector3.zero, Type.Observe).baby = new GameObject("cradle").transform;
			DropAreaBaby noArea = area<DropAreaBaby>(areas.transform, "baby without area", Vector3.zero, Type.Observe);
			noArea.baby = new GameObject("other baby").transform;
			new GameObject("other child").AddComponent<Character>().transform.parent = noArea.baby;
		});
		Host.frame();
		SlotObject.Property[] none = new SlotObject.Property[0];

		Assert.Same(diaper, areas.drop(Camera.main.WorldToScreenPoint(diaper.transform.position), Type.Observe, none));
		// A point on the body itself, which carries no matching Reference, is expected to give
		// null.
		Assert.Null(areas.drop(Camera.main.WorldToScreenPoint(body.transform.position), Type.Observe, none));
	}
}
