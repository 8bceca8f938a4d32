/*
 * Pushes a localized string into a font formatter. update looks up baseString for the language and
 * tags in the scene's internationalization database, can swap the renderer's shared material for
 * the font the database names, and writes the result to rawText.
 */
using UnityEngine;

public class SyncronizeText: MonoBehaviour {
    public bool setupMaterial=true;

    public InternationalizationBase database;
    public SwapScene scene;

    public string baseString;
    public Language language;

    public string[] tags;

    /// <summary>
    /// Copy of sharedMaterial
    /// </summary>
    protected Material oldMaterial;
    protected Renderer meshRenderer;

    /// <summary>
    /// Font used, if any.
    /// </summary>
    public FontFormatterBase formatter;

    /// <summary>
    /// If setupMaterial is false, it updates the material color.
    /// </summary>
    public bool setupColorInMaterial=true;
    public bool updateWithString;

    protected bool started;

    public void update() {
        // OnEnable runs before Start on first activation, so this guard skips that call until
        // Start has found the formatter and the renderer.
        if(!started)
            return;
        if(scene==null)
            scene=SwapScene.GetScene(transform);
        if(scene != null)
            database=scene.internationalization;

        string translatedText=baseString;

        if(!updateWithString)
            translatedText=database.getValue(baseString, language, tags);

        if(setupMaterial && !updateWithString && meshRenderer != null) {
            Material m=database.getFont(baseString, language, tags);
            // With no font entry, the material captured at Start is used instead.
            if(m == null)
                m = oldMaterial;
            if(setupColorInMaterial)
                m.color = meshRenderer.sharedMaterial.color;
            meshRenderer.sharedMaterial=m;
        }

        formatter.rawText=translatedText;
    }

    protected void Start() {
        started=true;
        if(formatter==null)
            formatter=GetComponent<FontFormatterBase>();

        //Copy current material on start.
        meshRenderer=formatter.GetComponent<MeshRenderer>();
        if(meshRenderer != null)
            oldMaterial=meshRenderer.sharedMaterial;
        update();
    }

    protected void OnEnable() {
        update();
    }

    protected void refresh() {
        update();
    }
}
