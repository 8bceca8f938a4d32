/*
 * TextMeshPro formatter. rawText writes through to the TMP_Text, appending an arrow sprite when
 * addArrow is set, and restarts a typewriter reveal when teleType is on; showAll ends the reveal
 * at once. splitInPage measures how many whole words of a string fit on the first page, then
 * restores the displayed text. The TMP_Text is fetched lazily, since any member may be reached
 * first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FontFormatterTextPro : FontFormatterBase
{

    public float characterTime = 0.01f;
    public float arrowTime = 0.02f;
    protected TMPro.TMP_Text textMesh;

    public SkipFontAnimation anim;

    public override Color textColor
    {
        get
        {
            if (textMesh == null)
            {
                textMesh = GetComponent<TMPro.TMP_Text>();
            }

            return textMesh.color;
        }
        set
        {
            if (textMesh == null)
            {
                textMesh = GetComponent<TMPro.TMP_Text>();
            }

            textMesh.color = value;
        }
    }

    protected void init()
    {
        if (textMesh == null)
        {
            textMesh = GetComponent<TMPro.TMP_Text>();
        }
    }

    public override string rawText
    {
        get
        {
            init();
            return textMesh.text;
        }
        set
        {
            init();
            textMesh.text = getText(value);

            // Stopping by name works because the reveal is only ever started by name; any running
            // reveal is cancelled before a new one starts.
            StopCoroutine("animation");

            if (teleType)
            {
                StartCoroutine("animation");
            }
        }
    }

    public string arrowString
    {
        get
        {
            // arrowNumber indexes arrowNumbers, which holds the sprite index.
            return "<sprite=" + arrowNumbers[arrowNumber] + ">";
        }
    }

    public bool teleType;
    public int[] arrowNumbers;
    public int continueArrow = 0;

    protected string getText(string str)
    {
        if (addArrow)
        {
            return str + arrowString;
        }

        return str;
    }

    protected IEnumerator animation()
    {
        init();
        // Forces a layout so characterCount reflects the new text before revealing.
        textMesh.ForceMeshUpdate();
        int total = textMesh.textInfo.characterCount;
        float startTime = Time.time;

        textMesh.maxVisibleCharacters = 0;
        for (int i = 1; i <= total; i++)
        {
            int normalNumber = total;

            if (addArrow)
            {
                normalNumber--;
            }

            // Deadlines are measured from startTime, so slow frames don't add up. Example: 5
            // characters with an arrow, characterTime 0.01 and arrowTime 0.02 reveal at 0.01,
            // 0.02, 0.03 and 0.04 seconds, and the arrow at 0.06.
            float endTime = System.Math.Min(i, normalNumber) * characterTime;

            if (addArrow && i == total)
            {
                endTime += arrowTime;
            }

            float deltaTime = endTime - (Time.time - startTime);

            // A deadline already passed reveals the character on the same frame.
            if (deltaTime > 0)
            {
                yield return new WaitForSeconds(deltaTime);
            }

            textMesh.maxVisibleCharacters = i;
        }

        showAll();
    }

    public override void showAll()
    {
        init();

        StopCoroutine("animation");

        // Tells the optional skip handler the text is complete.
        if (anim != null)
        {
            anim.finished = true;
        }

        textMesh.maxVisibleCharacters = textMesh.textInfo.characterCount;
    }

    protected void OnEnable()
    {
        StopCoroutine("animation");

        if (teleType)
        {
            StartCoroutine("animation");
        }
    }

    public struct SplitData
    {
        public string first, last;
    }

    public SplitData splitInPage(string str)
    {
        SplitData d;

        if (textMesh == null)
        {
            textMesh = GetComponent<TMPro.TMP_Text>();
        }

        // Measuring overwrites the mesh text, so the current text is saved here and restored at
        // the end.
        string copy = textMesh.text;

        d.first = str;
        d.last = string.Empty;

        textMesh.text = getText(d.first);
        textMesh.ForceMeshUpdate();

        {
            var words = str.Split();
            var newRawWords = new LinkedList<string>();

            for (int i = 0; i < words.Length; ++i)
            {
                // Keeps words up to the last one ending within the first page.
                if (textMesh.textInfo.wordInfo[i].lastCharacterIndex > textMesh.textInfo.pageInfo[0].lastCharacterIndex)
                {
                    break;
                }

                newRawWords.AddLast(words[i]);
            }

            // When the text spills over, the continue arrow is swapped in and trailing words are
            // dropped until the text with its arrow fits on one page and isn't empty. If no words
            // remain, the first word is kept alone.
            if (textMesh.textInfo.pageCount != 1)
            {
                int backup = arrowNumber;
                arrowNumber = continueArrow;
                textMesh.text = getText(string.Join(" ", newRawWords.ToArray()));
                textMesh.text = d.first;
                textMesh.ForceMeshUpdate();

                while (textMesh.textInfo.pageCount != 1 || d.first == string.Empty)
                {
                    if (newRawWords.Count == 0) { d.first = words[0]; newRawWords.AddLast(words[0]); break; }
                    newRawWords.RemoveLast();
                    d.first = string.Join(" ", newRawWords.ToArray());
                    textMesh.text = getText(d.first);
                    textMesh.ForceMeshUpdate();
                }
                // Example: for words a b c d with three fitting, first is "a b c" and last is "d";
                // words are rejoined with single spaces.
                d.last = string.Join(" ", words.Skip(newRawWords.Count()).ToArray());
                arrowNumber = backup;
            }
        }

        textMesh.text = copy;

        return d;
    }
}
