/*
 * Fills a text component with a localized string, looked up by baseString, language and tags in
 * the scene's internationalization database and optionally upper-cased. update finds the scene,
 * the database and the text target lazily, preferring a TextMeshPro text over a TextMesh. It then
 * asks a resizeText component, if there is one, to regenerate its rect. Enabling the component
 * runs update on the current frame and the next two.
 */
using UnityEngine;
using System.Collections;

public class SyncronizeOverText : MonoBehaviour {
    public InternationalizationBase database;
    public SwapScene scene;
    public string baseString;
    public Language language;
    public string[] tags;
    public TextMesh textMesh;
    public bool upperCase;

    protected bool _updated = false;

    protected TMPro.TMP_Text textMeshPro;

    public bool updated {
        get {
            return _updated;
        }

        protected set {
            _updated = value;
        }
    }

    public void update() {
        // Set before any early return, so updated becomes true even when no database is found.
        updated = true;
        if (scene == null) {
            scene = GetComponentInParent<SwapScene>();
        }
        // A parent scene replaces database on every call. The assigned value is used only when no
        // SwapScene is found among the parents.
        if (scene != null) {
            database = scene.internationalization;
        }
        if (database == null) {
            return;
        }
        if ((this.textMesh == null) && (this.textMeshPro == null))
        {
            textMeshPro = this.GetComponent<TMPro.TMP_Text>();
            if(textMeshPro == null)
            {
                textMesh = GetComponent<TextMesh>();
            }
        }
        string computedString;
        // An empty baseString leaves the text as it is, but the resize step below still runs.
        if (!string.IsNullOrEmpty(baseString))
        {
            computedString = database.getValue(baseString, language, tags);
            if (upperCase)
            {
                computedString = computedString.ToUpper();
            }
            if (textMeshPro != null)
            {
                textMeshPro.text = computedString;
            }
            else if (this.textMesh != null)
            {
                textMesh.text = computedString;
            }
        }
        resizeText rt = GetComponent<resizeText>();
        if (rt != null) {
            rt.generateRect(false);
        }
    }

	protected void OnEnable() {
		StartCoroutine(enable());
	}

	protected IEnumerator enable() {
		for (int i = 0; i < 3; i++) {
			update();
			yield return null;
		}
	}
}
