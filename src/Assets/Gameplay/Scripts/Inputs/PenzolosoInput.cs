/*
 * Turns drag gestures into forces on the sibling Penzoloso component. Each drag callback turns the
 * pointer's movement since the previous callback into scaled horizontal and vertical values. It
 * pairs them with the previous callback's values and passes both to Penzoloso.addForce, together
 * with radii and intensities drawn from a seeded generator. After the first callback that reports
 * a stopped drag, the linked SequenceWait is marked terminated once waitAfterTime has passed.
 */
using UnityEngine;

[RequireComponent(typeof(Penzoloso))]
public class PenzolosoInput : MonoBehaviour, DragGesture.IDragGesture
{
    public float extraArea = .01f;
    public Transform center;
    public Transform reference;
    public float horizontalStrength = 10f;
    public float verticalStrength = 40f;
    public Camera inputCamera;
    public SequenceWait wait;
    public float waitAfterTime = 5f;

    protected Penzoloso penzoloso;

    protected bool firstTime = true;

    protected float oldHorizontal;
    protected float oldVertical;
    protected Vector2 oldPosition;

    protected void Awake()
    {
        penzoloso = GetComponent<Penzoloso>();
    }

    protected void setWait()
    {
        wait.terminated = true;
    }

    void DragGesture.IDragGesture.drag(DragGesture.DragInfo info)
    {
        // A new generator is seeded from getSeed on every callback, and four draws follow in a
        // fixed order: radius X, radius Y, vertical intensity, horizontal intensity. The same seed
        // therefore yields the same four values.
        System.Random random = new System.Random(penzoloso.seedGenerator.getSeed());
        float newradiusX = Mathf.Lerp(penzoloso.minRadius, penzoloso.maxRadius, (float)random.NextDouble());
        float newradiusY = Mathf.Lerp(penzoloso.minRadius, penzoloso.maxRadius, (float)random.NextDouble());

        Vector2 original;
        // The first callback of a gesture uses the gesture's own delta, because oldPosition still
        // holds the last endPos of the previous gesture. Later callbacks measure from the previous
        // endPos.
        if (info.start) {
            original = info.delta;
        } else {
            original = info.endPos - oldPosition;
        }

        // The y axis is inverted and weighted more heavily. With the defaults, a movement of (0.2,
        // 0.1) at deltaTime 0.02 gives horizontal 0.04 and vertical -0.08.
        float horizontal = original.x * horizontalStrength * Time.deltaTime;
        float vertical = original.y * (-verticalStrength) * Time.deltaTime;

        // Seeding the previous values with the current ones makes both forces point the same way
        // on a gesture's first callback.
        if (info.start) {
            oldHorizontal = horizontal;
            oldVertical = vertical;
        }

        oldPosition = info.endPos;

        float intensityVertical = Mathf.Lerp(penzoloso.minForceIntensity, penzoloso.maxForceIntensity, (float)random.NextDouble());
        float intensityHorizontal = Mathf.Lerp(penzoloso.minForceIntensity, penzoloso.maxForceIntensity, (float)random.NextDouble());

        // Components are ordered (vertical, horizontal). forceX is built from the previous
        // callback's values and forceY from the current ones.
        Vector2 forceX = new Vector2(oldVertical, oldHorizontal)* intensityVertical;
        Vector2 forceY = new Vector2(vertical, horizontal)* intensityHorizontal;

        oldHorizontal = horizontal;
        oldVertical = vertical;

        penzoloso.addForce(Time.deltaTime, forceX, forceY, newradiusX, newradiusY);

        // firstTime is never set back to true, so only the first stopping callback schedules
        // setWait.
        if (wait != null && info.stop && firstTime) {
            Invoke("setWait", waitAfterTime);
            firstTime = false;
        }
    }
}
