/*
 * Checks that bar buttons follow GUIInfo.place only when the GUI is refreshed. button builds a
 * clickable ButtonInput shown in one place. The test changes the place and then runs either
 * SequenceRescanInput or SequenceUpdateGUI through the scene's Sequence, and checks each button's
 * clickable flag and behaviour.
 */
using UnityEngine;
using Xunit;
using Place = GUIState.Place;

public class GUITests : GameTest
{
	// A bar button shown in some places of the room: clickable there, with its behaviour on.
	static ButtonInput button(GameObject scene, Place place)
	{
		GameObject go = new GameObject(place + " button");
		go.transform.parent = scene.transform;
		ButtonInput input = go.AddComponent<ButtonInput>();
		go.AddComponent<TouchGesture>();
		GUISync sync = go.AddComponent<GUISync>();
		sync.clickable = true;
		sync.behaviours = new MonoBehaviour[] { go.AddComponent<SequenceWait>() };
		// Each button lists a single place, so at any time one of the two buttons is expected to
		// be active.
		go.AddComponent<GUIState>().places = new[] { place };
		return input;
	}

	[Fact]
	public void J13_ButtonsFollowThePlaceWhenTheGUIIsRefreshed()
	{
		GUIInfo info = null;
		Sequence sequence = null;
		ButtonInput room = null, bed = null;
		SequenceAction rescan = null, update = null;
		startGame("room", s =>
		{
			info = s.AddComponent<GUIInfo>();
			info.place = Place.Room;
			info.lighted = true;
			SetupGUI gui = s.AddComponent<SetupGUI>();
			sequence = new GameObject("sequence").AddComponent<Sequence>();
			sequence.transform.parent = s.transform;
			sequence.scene = s.GetComponent<SwapScene>();
			rescan = sequence.gameObject.AddComponent<SequenceRescanInput>();
			((SequenceRescanInput)rescan).guiInfo = info;
			update = sequence.gameObject.AddComponent<SequenceUpdateGUI>();
			((SequenceUpdateGUI)update).gui = gui;
			room = button(s, Place.Room);
			bed = button(s, Place.Bed);
		});
		Host.frames(2);
		Assert.True(room.clickable && room.GetComponent<SequenceWait>().enabled);
		Assert.False(bed.clickable || bed.GetComponent<SequenceWait>().enabled);

		info.place = Place.Bed;
		// Changing the place and running a frame is not expected to move the buttons. Room stays
		// clickable until the rescan action runs.
		Host.frame();
		Assert.True(room.clickable);
		sequence.executeActions(new[] { rescan });
		Assert.True(bed.clickable && bed.GetComponent<SequenceWait>().enabled);
		Assert.False(room.clickable || room.GetComponent<SequenceWait>().enabled);

		info.place = Place.Room;
		Host.frame();
		// SequenceUpdateGUI is expected to apply the place change just as the rescan did.
		sequence.executeActions(new[] { update });
		Assert.True(room.clickable);
		Assert.False(bed.clickable);
	}
}
