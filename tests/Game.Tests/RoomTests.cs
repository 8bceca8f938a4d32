using System.Linq;
using UnityEngine;
using Xunit;
using static Builders;

public class RoomTests : RoomTest
{
	[Fact]
	public void J20_TheRoomDressesItselfForTheBabyAndTheHour()
	{
		enterRoom(true, 12);
		Assert.Equal(new[] { "stanzetta/boy/day/wall", "stanzetta/boy/day/floor" }, new[] { wall.material.mainTexture.name, floor.material.mainTexture.name });
		Assert.True(boyToy.activeSelf && sun.gameObject.activeSelf && info.lighted);
		Assert.False(girlToy.activeSelf || lamp.gameObject.activeSelf);

		Host.reset();
		TurnLight light = null;
		enterRoom(false, 22, s => { light = s.AddComponent<TurnLight>(); light.child = room; });
		Assert.True(girlToy.activeSelf && sun.gameObject.activeSelf);
		Assert.False(boyToy.activeSelf || lamp.gameObject.activeSelf || info.lighted);
		light.act();
		Host.frame();
		Assert.Equal("stanzetta/girl/light/wall", wall.material.mainTexture.name);
		Assert.True(lamp.gameObject.activeSelf && info.lighted);
		Assert.False(sun.gameObject.activeSelf);

		Host.reset();
		babyPrefab();
		Transform[] places = null;
		startGame("nursery", s =>
		{
			GenerateChildrenNursery nursery = s.AddComponent<GenerateChildrenNursery>();
			nursery.babyPrefab = Resources.Load<GameObject>("baby").transform;
			nursery.babyPositions = places = Enumerable.Range(0, 5).Select(i => child(s, "cradle " + i).transform).ToArray();
			nursery.targs = places.Select(p => p.gameObject.AddComponent<MeshRenderer>()).ToArray<Renderer>();
			nursery.generator = s.AddComponent<SeedGenerator>();
		});
		Host.frames(3);
		CharacterGenerateChild[] babies = places.Select(p => p.GetComponentInChildren<CharacterGenerateChild>()).Where(b => b != null).ToArray();
		Assert.Equal(3, babies.Length);
		CharacterGenerateChild white = babies.Skip(1).Single(b => !b.babyData.black && b.babyData != data["baby"].data);
		Assert.Equal("skin/white", white.GetComponentInChildren<Character>().animationBaby.GetComponent<Renderer>().material.mainTexture.name);
	}
}
