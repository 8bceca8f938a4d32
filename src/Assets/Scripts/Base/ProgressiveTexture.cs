/*
 * Blends from top to bottom by a factor from 0 to 1. In canvas mode it only passes the factor to
 * the graphic's material as _SwapFactor. Otherwise it keeps a copy of top and overwrites its first
 * rows, or first columns when horizzontal, with the same pixels from bottom. Setting factor
 * updates at once, and the copy is made lazily by Awake or by the texture getter.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressiveTexture : MonoBehaviour {
	public Texture2D top;
	public Texture2D bottom;
	public bool canvas = true;
	public float realFactor;
	public bool horizzontal;
    public GUITexture updateGUITexture;
    [HideInInspector]
    public bool changed = true;

    protected int baseLines = 0;
	protected Material material;
	protected Texture2D baseTexture;

    public float factor
    {
        get
        {
            return realFactor;
        }

        set
        {
            realFactor = value;
            update();
        }
	}

    /// <summary>
    /// In canvas mode baseTexture is never created, so this returns null and runs Awake again on
    /// every access.
    /// </summary>
    public Texture2D texture
    {
        get
        {
            if (baseTexture == null)
            {
                Awake();
            }
            return baseTexture;
        }
    }

    protected void Awake()
    {
        if (baseTexture != null)
        {
            return;
        }
        if (canvas)
        {
            update();
        }
        else
        {
            baseTexture = Object.Instantiate(top);
            update();
        }
    }

    /// <summary>
    /// Example: top height 256 and factor 0.5 → 128 rows. A factor above 1 clamps to 256, and a
    /// negative factor clamps to 0.
    /// </summary>
    protected int currentBaseLines {
		get {
			int maxLegth = (!horizzontal) ? top.height : top.width;
            return (int)Mathf.Clamp(Mathf.Floor(realFactor * maxLegth), 0f, maxLegth);
		}
	}

    /// <summary>
    /// In canvas mode baseLines stays 0, so this is false unless top has zero size in that
    /// direction.
    /// </summary>
    public bool ended
    {
        get
        {
            int maxLegth = (!horizzontal) ? top.height : top.width;
            return baseLines == maxLegth;
        }
    }

    protected void update() {
		if (canvas) {
			if (material == null) {
				material = this.GetComponent<MaskableGraphic>().material;
			}
			material.SetFloat("_SwapFactor", realFactor);
		}else {
            if (baseTexture == null)
            {
                Awake();
            }
			int newBaseLines = currentBaseLines;
			// Pixels are rewritten and uploaded only when the whole-line count changes, so small
			// factor changes cost nothing.
			if (baseLines != newBaseLines) {
                baseLines = newBaseLines;
                if (horizzontal) {
					// Reads bottom using top's size, so bottom must be at least as large as top.
					baseTexture.SetPixels(0, 0, baseLines, top.height, bottom.GetPixels(0, 0, baseLines, top.height));
					baseTexture.SetPixels(baseLines, 0, top.width - baseLines, top.height, top.GetPixels(baseLines, 0, top.width - baseLines, top.height));
				}else {
					baseTexture.SetPixels(0, 0, top.width, baseLines, bottom.GetPixels(0, 0, top.width, baseLines));
					baseTexture.SetPixels(0, baseLines, top.width, top.height - baseLines, top.GetPixels(0, baseLines, top.width, top.height - baseLines));
				}
				// Apply(true) also rebuilds mipmaps before uploading to the GPU.
				baseTexture.Apply(true);
                if(updateGUITexture)
                {
                    updateGUITexture.texture = texture;
                }
                // Raised whenever new pixels are applied. It is never cleared here.
                changed = true;
            }
        }
	}
}
