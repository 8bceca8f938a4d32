/*
 * Drives a button's texture from an objective's progress through a ProgressiveTexture. Each frame
 * the progress is fed in and, when the texture changes, it is copied to the button's pressed image
 * and its GUITexture. A non-negative progression field overrides the objective, and an objective
 * that shouldn't be current shows zero.
 */
using UnityEngine;

[RequireComponent(typeof(MyButton))]
[RequireComponent(typeof(GUITexture))]
[RequireComponent(typeof(ProgressiveTexture))]
public class FeedUpdater : MonoBehaviour
{

    public ObjectiveFeed objective;
    public Texture2D lastTexture;
    public GUIInfo guiInfo;

    protected MyButton button;
    protected ProgressiveTexture progressive;
    protected bool lastProgressiveEnded;

    public float progression = -1f;

    protected void Awake()
    {
        button = GetComponent<MyButton>();
        progressive = GetComponent<ProgressiveTexture>();
    }

    protected void Update()
    {
        float prog = progression >= 0f ? progression : objective.progression;

        if (!objective.shouldBeCurrent())
        {
            prog = 0f;
        }

        progressive.factor = prog;
        bool end = progressive.ended;
        bool change = progressive.changed;

        // Reaching 1 for the first time forces a final swap to lastTexture and a GUIInfo refresh,
        // even if ProgressiveTexture hasn't reported the end; lastProgressiveEnded stops this from
        // repeating.
        if (!lastProgressiveEnded && prog >= 1f)
        {
            change = true;
            end = true;
        }

        lastProgressiveEnded = prog >= 1f;

        if (change)
        {
            var tex = progressive.texture;

            if (end)
            {
                tex = lastTexture;

                if (guiInfo)
                {
                    guiInfo.change();
                }
            }

            button.pressedImage = tex;
            button.GetComponent<GUITexture>().texture = tex;

            progressive.changed = false;
        }
    }
}
