/*
 * Word-wraps FontFormatter's parsed characters to a width before the substring is built. Each
 * growing line is rendered into utilityText, which is given the target mesh's font settings, and
 * its renderer width is compared with the limit. On overflow it breaks after the last untagged
 * whitespace by inserting a newline entry that keeps that position's tags; a whitespace character
 * that itself overflows is dropped. start and stop are shifted so the visible window covers the
 * same characters.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class FontBreakFormatter : FontFormatter
{

    public float maxWidth;
    public TextMesh utilityText;
    public float baseHeight = 480f;

    protected override void globalFilter()
    {
        Renderer utilityTextRenderer = utilityText.GetComponent<Renderer>();
        TextMesh textMesh = GetComponent<TextMesh>();

        HashSet<int> acceptedIndices = new HashSet<int>();
        HashSet<int> indicesToRemove = new HashSet<int>();
        int lastAccepted = 0;
        int lastBreakRightAfter = 0;

        int startDelta = 0, stopDelta = 0;

        utilityText.font = textMesh.font;
        utilityText.fontSize = textMesh.fontSize;
        utilityText.fontStyle = textMesh.fontStyle;
        utilityText.characterSize = textMesh.characterSize;
        utilityText.lineSpacing = textMesh.lineSpacing;
        utilityText.tabSize = textMesh.tabSize;
        utilityText.richText = textMesh.richText;

        // Starts at 1, so the first character of the text always stays on its line.
        for (int i = 1; i < chars.Count; ++i)
        {
            var myChar = chars[i];

            if (lastAccepted == i)
            {
                lastBreakRightAfter = lastAccepted + 1;

                continue;
            }

            string str = setupText(chars.GetRange(lastAccepted, i - lastAccepted), false);
            utilityText.text = str;
            float sizeX = utilityTextRenderer.bounds.size.x;

            var tag = myChar.tag;

            if (tag == null && Char.IsWhiteSpace(myChar.c))
            {
                lastBreakRightAfter = i;
            }

            // The limit scales with screen height: maxWidth 2 on a 960-pixel screen with
            // baseHeight 480 allows widths up to 1.
            if (sizeX > maxWidth / Screen.height * baseHeight)
            {
                if (Char.IsWhiteSpace(myChar.c))
                {
                    indicesToRemove.Add(i);
                }
                else
                {
                    acceptedIndices.Add(lastBreakRightAfter);
                    lastAccepted = lastBreakRightAfter + 1;
                }
            }
        }

        List<SingleChar> newChars = new List<SingleChar>();

        for (int i = 0; i < chars.Count; ++i)
        {
            if (indicesToRemove.Contains(i))
            {
                // Example: a newline added after index 4 moves start 10 to 11, and a removed space
                // before that index moves it back by one.
                if (start > i) startDelta--;
                if (stop > i) stopDelta--;
            }
            else
            {
                newChars.Add(chars[i]);
            }

            if (acceptedIndices.Contains(i))
            {
                var toAdd = chars[i];
                toAdd.c = '\n';
                newChars.Add(toAdd);

                if (start > i) startDelta++;
                if (stop > i) stopDelta++;
            }
        }

        chars = newChars;
        start += startDelta;
        stop += stopDelta;
    }
}
