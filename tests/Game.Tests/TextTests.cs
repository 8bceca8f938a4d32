/*
 * Tests the formatters that turn raw text into TextMesh or TextMeshPro text. The cases are tag
 * rewriting, word wrapping with shrinking to a height, a slow reveal cut short by a tap, splitting
 * into pages, speed tags read under a comma-decimal culture, and an underline stroke that covers a
 * second renderer. The text helper puts each formatter on an object that already has a
 * MeshRenderer with a material and a TextMesh of font size 20.
 */
using UnityEngine;
using Xunit;
using static Builders;

public class TextTests : GameTest
{
	static T text<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = child(parent, name);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		go.AddComponent<TextMesh>().fontSize = 20;
		return go.AddComponent<T>();
	}

	[Fact]
	public void J17_FormattedTextsTagWrapRevealAndPageTheirText()
	{
		FontFormatter plain = null;
		FontBreakFormatter wrapped = null;
		SlowShowFontFormatter slow = null;
		FontFormatterTextPro pages = null;
		startGame("room", s =>
		{
			plain = text<FontFormatter>(s, "plain");
			wrapped = text<FontBreakFormatter>(s, "wrapped");
			wrapped.utilityText = child(s, "measure").AddComponent<TextMesh>();
			wrapped.utilityText.gameObject.AddComponent<MeshRenderer>();
			// The wrap width is 12 scaled by the screen height over 480, measured with the
			// separate utilityText.
			wrapped.maxWidth = 12 * Screen.height / 480f;
			// maxHeight 10 makes the resizer shrink text that wraps to too many lines.
			wrapped.gameObject.AddComponent<TextResizer>().maxHeight = 10;
			slow = text<SlowShowFontFormatter>(s, "slow");
			slow.utilityText = wrapped.utilityText;
			slow.maxWidth = 1000;
			slow.anim = slow.gameObject.AddComponent<SkipFontAnimation>();
			slow.gameObject.AddComponent<TouchGesture>();
			GameObject tmp = child(s, "pages");
			tmp.AddComponent<RectTransform>().sizeDelta = new Vector2(20, 5);
			tmp.AddComponent<TMPro.TextMeshPro>().fontSize = 20;
			pages = tmp.AddComponent<FontFormatterTextPro>();
		});
		plain.rawText = "Hi <color=red>Leo</color> <image 2/>";
		Host.frame();
		// The color tag passes through unchanged, while the image tag becomes a quad tag.
		Assert.Contains("Hi <color=red>Leo</color> <quad material=2 size=10 x=0 y=0 width=1 height=1/>", plain.GetComponent<TextMesh>().text);

		wrapped.rawText = "one two three four five six seven";
		Host.frame();
		// The seven words wrap into lines of at most three words.
		Assert.Contains("one two three\nfour five six\nseven", wrapped.GetComponent<TextMesh>().text);
		// The three-line text is scaled to 10/13 along x. The two-word text below fits on one line
		// and leaves the scale at 1.
		Assert.Equal(10f / 13, wrapped.transform.localScale.x, 3);
		wrapped.rawText = "one two";
		Host.frame();
		// The short text stays on a single line, found between the surrounding tags' '>' and '<'.
		Assert.Contains(">one two<", wrapped.GetComponent<TextMesh>().text);
		Assert.Equal(1f, wrapped.transform.localScale.x);

		slow.rawText = "A slow message";
		slow.anim.enabled = true;
		Host.frames(3);
		// After 3 frames the reveal has not reached "A slow". The tap at the screen centre reaches
		// its TouchGesture and shows the whole message.
		Assert.DoesNotContain("A slow", slow.GetComponent<TextMesh>().text);
		tap(new Vector2(640, 360));
		Assert.Contains("A slow message", slow.GetComponent<TextMesh>().text);

		// A 20 by 5 TextMeshPro rect holds the first seven words, and the rest go to last.
		FontFormatterTextPro.SplitData page = pages.splitInPage("one two three four five six seven eight nine ten eleven twelve");
		Assert.Equal("one two three four five six seven", page.first);
		Assert.Equal("eight nine ten eleven twelve", page.last);
		// Text that fits on one page leaves last empty.
		Assert.Equal("", pages.splitInPage("one two").last);
		// A single word longer than the page stays whole on the first page.
		page = pages.splitInPage("seventyseventhousandsevenhundredandseventyseven times");
		Assert.Equal("seventyseventhousandsevenhundredandseventyseven", page.first);
		Assert.Equal("times", page.last);
	}

	[Fact]
	public void J17_ASlowTextKeepsItsDottedSpeedsOnACommaLocale()
	{
		System.Globalization.CultureInfo before = System.Globalization.CultureInfo.CurrentCulture;
		// Italian writes decimals with a comma, so "0.2" in the speed tag must still be read as a
		// dotted number for the text to appear within 45 frames.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("it-IT");
		try
		{
			SlowShowFontFormatter slow = null;
			startGame("room", s =>
			{
				slow = text<SlowShowFontFormatter>(s, "slow");
				slow.utilityText = child(s, "measure").AddComponent<TextMesh>();
				slow.utilityText.gameObject.AddComponent<MeshRenderer>();
				slow.maxWidth = 1000;
			});
			slow.rawText = "<speed=0.2>Ciao</speed>";
			Host.frames(45);
			Assert.Contains("Ciao", slow.GetComponent<TextMesh>().text);
		}
		finally { System.Globalization.CultureInfo.CurrentCulture = before; }
	}

	[Fact]
	public void J17_AStrokeUnderlinesItsTextAndTheTextDrawnBesideIt()
	{
		FontStroke stroke = null;
		startGame("room", s =>
		{
			GameObject feed = child(s, "feed");
			feed.AddComponent<MeshRenderer>();
			feed.AddComponent<TMPro.TextMeshPro>().text = "Feed";
			GameObject rest = child(s, "the baby");
			rest.transform.position = new Vector3(5, 0, 0);
			rest.AddComponent<MeshRenderer>();
			rest.AddComponent<TMPro.TextMeshPro>().text = "the baby";
			stroke = feed.AddComponent<FontStroke>();
			stroke.line = child(feed, "line").AddComponent<MeshRenderer>();
			// The second renderer, placed at x 5, is one the stroke must also underline.
			stroke.extraDraws = new Renderer[] { rest.GetComponent<Renderer>() };
			stroke.extraActiveDraws = stroke.extraInactiveDraws = new Renderer[0];
		});
		Host.frame();
		// A line centre of 4.3 (to one decimal) shows the line spans both texts, not just "Feed"
		// at x 0.
		Assert.Equal(4.3f, stroke.line.transform.position.x, 1);
	}
}
