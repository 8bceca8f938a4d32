/*
 * Checks localized texts. greetings adds an English phrase and an Italian branch to the selector
 * that startGame builds, and each phrase is filled from the baby's name, the parent points and the
 * coins. The tests cover three cases: a saved language, an empty language data key that falls back
 * to the default, and a chosen language that is switched at once and kept after a reset.
 */
using UnityEngine;
using Xunit;

public class LanguageTests : GameTest
{
	// A phrase "greeting" with the baby's name, the parent points and the coins, in English (the group on the
	// English object) and in Italian (a node whose children hold the phrases).
	static void greetings(GameObject sceneManager)
	{
		LanguageSelector i18n = sceneManager.transform.Find("internationalization").GetComponent<LanguageSelector>();
		Transform english = i18n.transform.Find("English");
		phrase(english.gameObject, "Hello {0}: {1} points, {2} coins");
		Language italian = service<Language>(i18n.gameObject, "Italian");
		italian.lang = "Italian";
		LanguageEntry entry = i18n.gameObject.AddComponent<LanguageEntry>();
		entry.language = italian;
		entry.branch = italian.gameObject.AddComponent<InternationalizationNode>();
		// The Italian phrase sits on a "phrases" child, because its branch is an
		// InternationalizationNode rather than a group on the language object itself.
		phrase(new GameObject("phrases") { transform = { parent = italian.transform } }, "Ciao {0}: {1} punti, {2} monete");
	}

	static void phrase(GameObject go, string value)
	{
		InternationalizationValue phrase = go.AddComponent<InternationalizationValue>();
		phrase.propertyName = "greeting";
		phrase.propertyValue = value;
		InternationalizationStringParameterFromBaby name = go.AddComponent<InternationalizationStringParameterFromBaby>();
		name.entry = BabyData.Entry.Name;
		InternationalizationStringParameterFromBabyStatus points = go.AddComponent<InternationalizationStringParameterFromBabyStatus>();
		points.entry = BabyStatusData.Entry.parentPoints;
		// The parameters follow the order of {0}, {1} and {2} in the phrase.
		phrase.parameters = new InternationalizationStringParameter[] { name, points, go.AddComponent<InternationalizationStringParameterFromObjectsData>() };
	}

	static TextMesh text(GameObject scene, string key)
	{
		GameObject go = new GameObject(key);
		go.transform.parent = scene.transform;
		// The object's name is used as the key that the synchronizer looks up.
		go.AddComponent<SyncronizeOverText>().baseString = key;
		return go.AddComponent<TextMesh>();
	}

	static SelectLanguage choice(GameObject scene, string language)
	{
		GameObject go = new GameObject(language);
		go.transform.parent = scene.transform;
		SelectLanguage select = go.AddComponent<SelectLanguage>();
		select.language = language;
		return select;
	}

	[Fact]
	public void J04_TextsSpeakTheSavedLanguageWithTheGamesValues()
	{
		TextMesh greeting = null, unknown = null;
		startGame("room", s => { greeting = text(s, "greeting"); unknown = text(s, "farewell"); }, greetings);
		Data data = MySceneManager.getCurrent().data;
		(data["baby"].data as BabyData).name = "Leo";
		(data["babyStatus"].data as BabyStatusData).parentPoints = 120;
		(data["objects"].data as ObjectsData).winCoins = 45;
		(data["language"].data as Language.LanguageData).lang = "Italian";
		Host.frames(3);

		Assert.Equal("Ciao Leo: 120 punti, 45 monete", greeting.text);
		// No phrase is defined for "farewell", and its TextMesh is expected to stay null.
		Assert.Null(unknown.text);
	}

	[Fact]
	public void J04_ASelectorWithNoSavedLanguageSpeaksItsDefault()
	{
		TextMesh greeting = null;
		startGame("room", s => greeting = text(s, "greeting"), m =>
		{
			greetings(m);
			// An empty languageDataString is expected to leave the selector on its default English
			// entry.
			m.transform.Find("internationalization").GetComponent<LanguageSelector>().languageDataString = "";
		});
		Host.frames(3);
		Assert.StartsWith("Hello", greeting.text);
	}

	[Fact]
	public void J05_AChosenLanguageSwitchesTheTextsAndIsSpokenAfterARestart()
	{
		TextMesh greeting = null;
		SelectLanguage italian = null, klingon = null;
		System.Action<GameObject> room = s => { greeting = text(s, "greeting"); italian = choice(s, "Italian"); klingon = choice(s, "Klingon"); };
		startGame("room", room, greetings);
		Host.frames(3);
		Assert.StartsWith("Hello", greeting.text);

		// The switch is expected to reach the text at once, before any frame runs.
		italian.SendMessage("ActionSelected");
		Assert.StartsWith("Ciao", greeting.text);
		Host.frame();

		// After the reset, the same room callback rebuilds the scene and reassigns the captured
		// greeting and choice variables.
		Host.reset();
		startGame("room", room, greetings);
		Host.frames(3);
		Assert.StartsWith("Ciao", greeting.text);
		// The restored language is also expected to mark its own choice as activated.
		Assert.True(italian.GetComponent<SelectableText>().activated);

		// Klingon has no LanguageEntry, and choosing it is expected to give the English text.
		klingon.SendMessage("ActionSelected");
		Assert.StartsWith("Hello", greeting.text);
	}
}
