using UnityEngine;

/** This components generate the input.
 * Exemple : It takes the touch input and transforms into drag, swipe, ...
 * This must be placed between the sensor and the dispatcher.
 * caution there can be a chain of generators
 * The last in the chain is the closest to the dispatcher.
 */
public class InputGeneratorChain : MonoBehaviour
{
    public InputGenerator[] generators;
    public bool multiTouchAtStart = true;

    /// <summary>
    /// Wraps Unity's global Input.multiTouchEnabled, so it affects every chain, not just this one.
    /// </summary>
    public bool multiTouch
    {
        get { return Input.multiTouchEnabled;}
        set { Input.multiTouchEnabled = value; }
    }

    private void Awake()
    {
        multiTouch = multiTouchAtStart;
    }

    private void Update ()
    {
        int? mask = null;
        // The mask flows from each generator to the next in array order. Inactive or disabled
        // generators are skipped and leave it unchanged.
        foreach (var generator in generators)
            if (generator.gameObject.activeInHierarchy && generator.enabled)
                mask = generator.step(mask, Time.deltaTime);
    }
}
