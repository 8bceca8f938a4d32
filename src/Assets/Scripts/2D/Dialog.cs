/*
 * Fades a dialog in and out and moves input to it while it is shown. start enables its behaviours,
 * hands input to the dialog's own inputs and raises renderer alpha. stop lowers the alpha and,
 * once it reaches zero, disables the behaviours, re-enables inputs and tells its DialogStack to
 * move on. The fade value t is kept between runs, so reversing mid-fade continues from the current
 * alpha.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(GUITexture))]
public class Dialog : MonoBehaviour
{

    public Renderer[] renderers;
    public MonoBehaviour[] behaviours;
    public float transitionTime = 1;
    public InputObject[] inputs;

    [HideInInspector]
    public DialogStack dialogStack;
    protected float t;
    protected InputStack inputStack;
    public TextMesh[] meshes;

    public void start()
    {
        StopAllCoroutines();
        StartCoroutine(swap(true));
    }

    public void stop()
    {
        StopAllCoroutines();
        StartCoroutine(swap(false));
    }


    protected IEnumerator swap(bool starting)
    {
        if (inputStack == null)
        {
            // Looked up lazily from the enclosing scene on first use.
            inputStack = SwapScene.GetScene(transform).inputStack;
        }

        if (starting)
        {
            foreach (MonoBehaviour m in behaviours)
            {
                m.enabled = true;
            }

            inputStack.disableInputs(inputs, true);
        }
        else
        {
            inputStack.disableInputs((List<InputObject>) null, true);
        }

        while (true)
        {
            // t moves by frame time divided by transitionTime; with transitionTime 1 at 60 fps it
            // changes by about 0.017 per frame.
            float delta = Time.deltaTime / transitionTime;
            bool end = false;

            if (starting)
            {
                t += delta;

                if (t > 1f)
                {
                    t = 1f;
                    end = false;
                }
            }
            else
            {
                t -= delta;

                if (t < 0)
                {
                    t = 0;
                    end = true;
                }
            }

            foreach (Renderer r in renderers)
            {
                Color c = r.material.color;
                // Alpha is half of t, so a fully shown dialog sits at 0.5 alpha.
                c.a = t / 2;
                r.material.color = c;
            }

            if (end)
            {
                break;
            }

            yield return null;
        }

        if (!starting)
        {
            foreach (MonoBehaviour m in behaviours)
            {
                m.enabled = false;
            }

            inputStack.enableInputs();
            dialogStack.removeDialog();
        }
    }
}
