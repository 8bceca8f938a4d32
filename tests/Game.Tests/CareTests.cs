using System.Linq;
using UnityEngine;
using Xunit;
using static Builders;

public class ObjectiveTests : RoomTest
{
	ObjectiveManager manager;
	ObjectiveShower shower;
	ObjectiveShowerProxy popup;

	T objective<T>(string name, bool fixedOne, int coins = 0) where T : Objective
	{
		T o = child(manager.gameObject, name).AddComponent<T>();
		o.objectiveName = name;
		o.manager = manager;
		o.baseObjective = fixedOne;
		o.alwaysActive = true;
		o.coins = coins;
		return o;
	}

	void objectives(GameObject s)
	{
		manager = child(s, "objectives").AddComponent<ObjectiveManager>();
		manager.scene = scene;
		manager.baby = room.transform;
		manager.generateChildren = room;
		manager.dynamicNumber = 1;
		manager.secondsBeforeShowing = 0.5f;
		objective<ObjectiveSimple>("feed", true, 5).shower = shower = popupShower(s);
		ObjectiveGroup care = objective<ObjectiveGroup>("care", true, 7);
		care.objectives = new Objective[] { objective<ObjectiveSimple>("wash", true), objective<ObjectiveSimple>("dress", true) };
		foreach (Objective part in care.objectives) { part.group = care; part.endObjective = false; }
		objective<ObjectiveSimple>("play", false, 3);
		objective<ObjectiveSimple>("sing", false, 3);
	}

	// The popup that shows a done objective: its animations end with the events the clips send.
	ObjectiveShower popupShower(GameObject s)
	{
		popup = child(s, "popup").AddComponent<ObjectiveShowerProxy>();
		popup.icon = popup.coins = popup.points = popup.gameObject.AddComponent<MeshRenderer>();
		popup.coinsPos = popup.pointsPos = popup.transform;
		popup.coinsElement = child(popup.gameObject, "coins");
		popup.objects = new[] { child(popup.gameObject, "panel") };
		popup.gameObject.AddComponent<TouchGesture>();
		ObjectiveShower shower = child(s, "feed shower").AddComponent<ObjectiveShower>();
		shower.enabled = false;
		shower.proxy = popup;
		shower.inputs = new[] { popup.GetComponent<InputObject>() };
		shower.anim = shower.gameObject.AddComponent<Animator>();
		shower.sound = shower.gameObject.AddComponent<AudioSource>();
		shower.targetIcon = shower.targetPosition = shower.transform;
		shower.referenceCameraTargetIcon = mainCamera;
		ObjectiveShowerLanguage language = shower.gameObject.AddComponent<ObjectiveShowerLanguage>();
		language.button = shower.gameObject.AddComponent<FacebookSimpleAction>();
		return shower;
	}

	int points { get { return (data["babyStatus"].data as BabyStatusData).parentPoints; } }
	int coins { get { return (data["objects"].data as ObjectsData).winCoins; } }

	[Fact]
	public void J30_TheDaysObjectivesPayOnceWhenDoneWithAGroupABonusAndAPopup()
	{
		enterRoom(true, 12, objectives);
		Assert.Equal(5, manager.currentObjectives.Count);
		Objective dynamic = manager.currentDynamicObjectives.Single();

		manager.objectives["feed"].done = true;
		manager.objectives["feed"].done = true;
		Assert.Equal(new[] { 100, 5 }, new[] { points, coins });
		manager.objectives["wash"].done = true;
		Assert.Equal(new[] { 200, 5 }, new[] { points, coins });
		manager.objectives["dress"].done = true;
		Assert.Equal(new[] { 300, 12 }, new[] { points, coins });
		dynamic.done = true;
		Assert.Equal(new[] { 600, 15 }, new[] { points, coins });

		Host.frames(20);
		Assert.True(shower.enabled && popup.objects[0].activeSelf);
		popup.SendMessage("animationEnded");
		tap(new Vector2(640, 600));
		popup.SendMessage("endAnimationEnded");
		Assert.False(shower.enabled || popup.objects[0].activeSelf);

		(data["objectives"].data as ObjectiveManager.ObjectiveData).changeDays(-1);
		Host.frame();
		Assert.False(manager.objectives["feed"].done);
		Assert.Equal(5, manager.currentObjectives.Count);
	}
}
