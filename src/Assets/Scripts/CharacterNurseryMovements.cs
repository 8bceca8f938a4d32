/*
 * Plays randomly chosen idle animations on a nursery baby until its CharacterBase is enabled.
 * initialize starts either the quiet or the active coroutine, depending on isQuiet. Both
 * coroutines seed their random source from seedGenerator, so a given seed repeats the same
 * sequence. stop halts them and blocks later restarts.
 */
using UnityEngine;

public class CharacterNurseryMovements : CharacterModifier
{
    public string[] quietAnimations;
    public string[] activeAnimations;
    public SeedGenerator seedGenerator;

    public bool isQuiet = true;
    public float minimumTime = 2f;
    public float maximumTime = 100f;
    public float meanTime = 20f;
    public float standardDeviation = 10f;
    public float linearForce = 0.3f;
    public float startLinear = 2f;
    public float stopLinear = 20f;

    protected bool stopped;

    public override void initialize(Character character)
    {
        if (seedGenerator == null || stopped)
        {
            return;
        }

        if (isQuiet)
        {
            StartCoroutine("doAnimationQuiet", character);
        }
        else
        {
            StartCoroutine("doAnimationActive", character);
        }
    }

    public void stop()
    {
        stopped = true;
        StopAllCoroutines();
    }

    protected System.Collections.IEnumerator doAnimationQuiet(Character character)
    {
        System.Random rand = new System.Random(seedGenerator.getSeed());

        bool first = true;
        string currentAnimation = string.Empty;

        while (true)
        {
            if (GetComponentInChildren<CharacterBase>().enabled)
            {
                yield break;
            }

            string newAnimation;
            // Redraws so the same quiet animation never plays twice in a row, except when only one
            // is listed.
            do
            {
                newAnimation = quietAnimations[rand.Next(quietAnimations.Length)];
            }
            while (newAnimation == currentAnimation && quietAnimations.Length > 1);

            character.resetAnimations();
            character.appendAnimation(newAnimation, first ? 0 : -1, 0f, false);

            first = false;
            currentAnimation = newAnimation;

            float v1 = (float)rand.NextDouble();
            float v2 = (float)rand.NextDouble();
            // The Box-Muller transform turns two uniform values into a standard normal sample.
            float normal = Mathf.Sqrt(-2f * Mathf.Log(v1)) * Mathf.Sin(2f * Mathf.PI * v2);

            float value = meanTime + standardDeviation * normal;
            float linear = (float)rand.NextDouble() * (stopLinear - startLinear) + startLinear;

            // The wait blends the normal sample with a uniform one: with the defaults, a normal
            // value of 20 and a linear value of 10 give 20 * 0.7 + 10 * 0.3 = 17 seconds, which is
            // then clamped to 2..100.
            value *= 1f - linearForce;
            value += linear * linearForce;

            yield return new WaitForSeconds(Mathf.Clamp(value, minimumTime, maximumTime));
        }
    }

    protected System.Collections.IEnumerator doAnimationActive(Character character)
    {
        System.Random rand = new System.Random(seedGenerator.getSeed());

        bool first = true;

        while (true)
        {
            // Unlike the quiet loop, this checks CharacterBase on this object only.
            if (GetComponent<CharacterBase>().enabled)
            {
                yield break;
            }

            string newAnimation = activeAnimations[rand.Next(activeAnimations.Length)];
            float length = character.animationLength(newAnimation);

            float start = 0f;
            if (first)
            {
                // Only the first active animation starts at a random offset within its length, and
                // the wait then covers just the remaining part.
                start = Mathf.Min((float)rand.NextDouble() * length, length);
            }

            character.resetAnimations();
            character.appendAnimation(newAnimation, first ? 0 : -1, start, false);

            first = false;

            yield return new WaitForSeconds(length - start);
        }
    }
}
