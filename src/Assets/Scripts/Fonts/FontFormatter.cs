/*
 * Turns marked-up text into TextMesh rich text. Assigning rawText parses it into one entry per
 * visible character or literal tag, each carrying a snapshot of the tags open around it, and then
 * runs the globalFilter hook. setupSubString rebuilds plain and outline strings for the [start,
 * stop) window, reopening and closing tags wherever neighbouring entries differ. It wraps them in
 * material and colour markup and writes the plain one to the mesh. Changes only mark the result
 * stale; the outlineText, text and lenString getters, setup and LateUpdate rebuild it on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class FontFormatter : FontFormatterBase
{

    //input
    protected string currentRawText;
    public string baseText;

    public Material[] arrowMaterials;
    public float imageMultiplier = 0.5f;
    public string outlineDefaultColor = "black";
    public string defaultColor = "white";
    public bool fastSetup;
    public bool baseQuadStringEmpty;
    public bool skipFormatting;

    //output
    protected string _outline;
    protected string _text;
    protected TextMesh textMesh;

    //subtext info
    protected int start, stop;
    protected bool complete;
    protected List<SingleChar> chars;
    protected Stack<Tag> localTags;

    public override void changeArrowMaterial()
    {
        textMesh = GetComponent<TextMesh>();

        // Renderer.materials returns a copy, so the edited array is assigned back; the arrow
        // material goes into the second slot only if one exists.
        Material[] mats = textMesh.GetComponent<Renderer>().materials;
        if (mats.Length >= 2)
        {
            mats[1] = arrowMaterials[arrowNumber];
        }
        textMesh.GetComponent<Renderer>().materials = mats;
    }

    public string outlineText
    {
        get
        {
            if (!complete)
            {
                setupSubString();
            }
            return _outline;
        }
    }

    /** Processed text to show, with the <material=0> and <color> tag. */
    public string text
    {
        get
        {
            if (!complete)
            {
                setupSubString();
            }
            return _text;
        }
    }

    protected struct Tag
    {
        public enum OpenClose
        {
            Open,
            Close,
            Literal
        }

        public string name;
        public string attributes;
        public string sep;
        public OpenClose openClose;

        /// <summary>
        /// Close gives &lt;/name&gt;; Open gives &lt;name, separator, attributes&gt;; Literal ends
        /// with /&gt;. So name image, separator space and attributes 1 give &lt;image 1/&gt;.
        /// </summary>
        public string ToString(OpenClose oc)
        {
            string str = "<";
            string closing = ">";

            if (oc == OpenClose.Close)
            {
                str += "/";
            }
            else if (oc == OpenClose.Literal)
            {
                closing = "/>";
            }

            return (oc == OpenClose.Close) ? (str + name + closing) : (str + name + sep + attributes + closing);
        }

        public string ToString()
        {
            return ToString(openClose);
        }
    }

    /// <summary>
    /// tags is a copy of the open-tag stack at this character; validTags counts its outermost tags
    /// that were already open at the previous plain character and need no reopening.
    /// </summary>
    protected struct SingleChar
    {
        public char c;
        public Tag? tag;
        public int validTags;
        public Stack<Tag> tags;

        public string ToString()
        {
            return (tag == null) ? c.ToString() : tag.Value.ToString();
        }
    }

    protected virtual string arrow()
    {
        return "<image 1/>";
    }

    public override string rawText
    {
        get
        {
            return currentRawText;
        }
        set
        {
            currentRawText = value;
            // currentRawText was saved first, so rawText reads back without the arrow.
            if (addArrow)
            {
                value += arrow();
            }

            chars = new List<SingleChar>();

            bool insideTag = false, nextOrInsideTag = false;
            bool accumulateName = true;

            int deepIndex = 0;
            string currentTag = "";
            string currentTagSeparator = "";
            string currentAttributes = "";
            var stack = new Stack<Tag>();

            bool insideEndTag = false;

            foreach (var c in value)
            {
                var myChar = new SingleChar();
                myChar.tag = null;
                myChar.c = c;
                // Stack's copy constructor pushes in the source's top-first order, so each copy
                // enumerates the outermost tag first, which is the order openCloseTags relies on.
                myChar.tags = new Stack<Tag>(stack);
                myChar.validTags = deepIndex;

                // Plain character outside any tag; deepIndex then records how many tags are open
                // around it, for the next character's validTags.
                if (!insideTag && !nextOrInsideTag && (c != '<'))
                {
                    chars.Add(myChar);
                    deepIndex = stack.Count;
                }
                else if (!insideTag && nextOrInsideTag && c == '/')
                {
                    accumulateName = true;
                }
                else if (c == '<')
                {
                    // A < met inside an unfinished tag is kept as a visible character, and a new
                    // tag is started.
                    if (insideTag)
                    {
                        chars.Add(myChar);
                    }

                    currentTag = "";
                    currentAttributes = "";
                    currentTagSeparator = "";
                    nextOrInsideTag = false;
                    accumulateName = false;
                    insideTag = true;
                    insideEndTag = false;
                }
                else if (c == '>')
                {
                    var tag = new Tag();
                    tag.name = currentTag;
                    tag.attributes = currentAttributes;
                    tag.sep = currentTagSeparator;
                    tag.openClose = Tag.OpenClose.Open;

                    if (insideEndTag)
                    {
                        tag.openClose = Tag.OpenClose.Close;
                    }

                    if (accumulateName)
                    {
                        tag.openClose = Tag.OpenClose.Literal;
                    }

                    // Open tags are pushed, close tags pop the innermost, and literal tags become
                    // an entry of their own.
                    switch (tag.openClose)
                    {
                        case Tag.OpenClose.Open:
                            stack.Push(tag);
                            break;

                        case Tag.OpenClose.Close:
                            stack.Pop();
                            // Lowers the shared count by one, but never below the remaining stack.
                            // So in <b>x</b><b>y</b>, y gets validTags 0 and its b is emitted
                            // again.
                            deepIndex = Mathf.Max(deepIndex - 1, stack.Count);
                            break;

                        default:
                            myChar.tag = tag;
                            chars.Add(myChar);
                            break;
                    }
                    insideTag = false;
                    nextOrInsideTag = false;
                }
                else
                {
                    if (insideTag)
                    {
                        // A / right after < marks an end tag; after a name, as in <br/>, it makes
                        // the tag literal.
                        if (c == '/')
                        {
                            insideEndTag = true;
                            if (currentTag != string.Empty)
                            {
                                accumulateName = true;
                            }
                        }
                        else if (Char.IsLetter(c))
                        {
                            currentTag += c;
                        }
                        else
                        {
                            // The first character that is neither a letter nor / ends the name and
                            // is kept as the separator; everything after it up to > becomes
                            // attributes.
                            insideTag = false;
                            nextOrInsideTag = true;
                            currentTagSeparator = c.ToString();
                        }
                    }
                    else
                    {
                        currentAttributes += c;
                    }
                }
            }

            // Subclasses may rewrite chars, start and stop here before the result is marked stale.
            globalFilter();
            complete = false;
        }
    }

    public int startString
    {
        get
        {
            return start;
        }
        set
        {
            start = value;
            complete = false;
        }
    }

    public int stopString
    {
        get
        {
            return stop;
        }
        set
        {
            stop = value;
            complete = false;
        }
    }

    public int lenString
    {
        get
        {
            if (!complete)
            {
                setupSubString();
            }
            return chars.Count;
        }
    }

    protected void Awake()
    {
        textMesh = GetComponent<TextMesh>();
        // -1 for both means the whole text. textMesh must be set before rawText, since
        // globalFilter may render text that reads its font size.
        start = stop = -1;
        rawText = baseText;
    }

    protected void Start()
    {
        Material[] mats = textMesh.GetComponent<Renderer>().materials;
        foreach (var m in mats)
        {
            if (m.HasProperty("_TextSize"))
            {
                m.SetFloat("_TextSize", textMesh.fontSize * imageMultiplier);
            }

            if (m.HasProperty("_ScreenHeight"))
            {
                m.SetFloat("_ScreenHeight", Screen.height);
            }

            if (m.HasProperty("_ScreenWidth"))
            {
                m.SetFloat("_ScreenWidth", Screen.width);
            }
        }

        changeArrowMaterial();

        if (fastSetup)
        {
            setupSubString();
        }
    }

    /** Setups outline and text based on current chars information. */
    protected virtual void setupSubString()
    {
        localTags = new Stack<Tag>();
        _text = string.Empty;
        _outline = string.Empty;

        if (!skipFormatting)
        {
            if (defaultColor != string.Empty)
            {
                // Material 0 wraps the text, preceded by an empty material 1 block; the colour tag
                // is left out when defaultColor is empty.
                _text = "<material=0><material=1></material><color=" + defaultColor + ">";
            }
            else
            {
                _text = "<material=0><material=1></material>";
            }
            _outline = "<material=0><material=1></material><color=" + outlineDefaultColor + ">";
        }

        // Set before lenString is read below, since lenString itself calls setupSubString while
        // complete is false.
        complete = true;
        // Window examples on 10 entries: start -1, stop -1 shows all 10; start 2, stop 5 shows
        // entries 2 to 4; a stop past the end is clamped.
        int s = Mathf.Max(start, 0);
        int f = Mathf.Min(stop, lenString);

        if (stop < 0)
        {
            f = lenString;
        }

        List<SingleChar> lastChars = chars.GetRange(s, f - s);

        _text += setupText(lastChars);
        _outline += setupOutline(lastChars);

        if (!skipFormatting)
        {
            if (defaultColor != string.Empty)
            {
                _text += endString() + "</color></material>";
            }
            else
            {
                _text += endString() + "</material>";
            }
            _outline += endString() + "</color></material>";
        }

        textMesh.text = _text;

        SendMessage("setupSubStringMessage", SendMessageOptions.DontRequireReceiver);
    }

    protected virtual string openCloseFilteredTag(Tag tag, bool open, bool outline, bool ending = false)
    {
        // Colour tags are dropped in the outline so its default colour holds, while outlineColor
        // tags appear only in the outline, renamed to color. tag is a copy, so the rename doesn't
        // touch the stored entry.
        if (tag.name == "color" && outline)
        {
            return string.Empty;
        }

        if (tag.name == "outlineColor")
        {
            if (outline)
            {
                tag.name = "color";
            }
            else
            {
                return string.Empty;
            }
        }

        return tag.ToString(open ? Tag.OpenClose.Open : Tag.OpenClose.Close);
    }

    protected virtual string endString()
    {
        // Unless disabled, the text ends with a zero-width quad using material 1; fontSize 40 with
        // imageMultiplier 0.5 gives size=20.
        string toAdd = baseQuadStringEmpty ? string.Empty : "<quad material={1} size={0} x=0 y=0 width=0 height=0/>";
        float size = textMesh.fontSize * imageMultiplier;

        return string.Format(toAdd, Mathf.Round(size), 1);
    }

    protected virtual string elementString(SingleChar c, bool outline)
    {
        if (c.tag != null)
        {
            var tag = c.tag.Value;

            // An image literal becomes a quad whose material index is its attribute. <image 1/> at
            // size 20 gives <quad material=1 size=20 x=0 y=0 width=1 height=1/>, with height 0 in
            // the outline.
            if (tag.name == "image")
            {
                string toAdd = "material={0} size={1} x=0 y=0 width=1 height=1";

                if (outline)
                {
                    toAdd = "material={0} size={1} x=0 y=0 width=1 height=0";
                }

                float size = textMesh.fontSize * imageMultiplier;
                tag.name = "quad";
                tag.attributes = string.Format(toAdd, tag.attributes, Mathf.Round(size));
                return tag.ToString();
            }
        }

        return c.ToString();
    }

    protected string openCloseTags(Stack<Tag> olds, Stack<Tag> news, int n, bool outline, bool ending = false)
    {
        string str = string.Empty;
        int number = n;

        // Skips the n shared outermost tags and closes the rest, prepending each so the innermost
        // closes first.
        foreach (var tag in olds)
        {
            if (number-- > 0)
            {
                continue;
            }
            str = openCloseFilteredTag(tag, false, outline, ending) + str;
        }

        // With no previous tags, as for the first entry of a window, every enclosing tag is opened
        // whatever validTags says.
        number = olds.Count == 0 ? 0 : n;

        foreach (var newTag in news)
        {
            if (number-- > 0)
            {
                continue;
            }
            str += openCloseFilteredTag(newTag, true, outline, ending);
        }

        return str;
    }

    protected virtual string setupText(List<SingleChar> chars, bool outline = false)
    {
        // Trace for <b>x<i>y</i>z</b>: x opens <b>; y shares b and opens <i>; z shares b and
        // closes </i>; the final call closes </b>, reproducing the input.
        var localTags = new Stack<Tag>();
        string str = string.Empty;

        foreach (var c in chars)
        {
            str += openCloseTags(localTags, c.tags, c.validTags, outline);
            localTags = c.tags;
            str += elementString(c, outline);
        }

        str += openCloseTags(localTags, new Stack<Tag>(), 0, outline, true);
        return str;
    }

    protected virtual string setupOutline(List<SingleChar> chars)
    {
        return setupText(chars, true);
    }

    protected void LateUpdate()
    {
        // Rebuilding here once per frame lets several setter calls during Update cost a single
        // rebuild.
        if (!complete)
        {
            setupSubString();
        }
    }

    public void setup()
    {
        if (!complete)
        {
            setupSubString();
        }
    }

    protected virtual void globalFilter()
    {
    }
}
