using UnityEngine;
using TMPro;

/// <summary>
/// Stretches a separate line renderer horizontally to span this text and any extra renderers.
/// </summary>
public class FontStroke: MonoBehaviour {
    /// <summary>
    /// The Renderer of the underline.
    /// </summary>
    public Renderer line;

    public float pad = 0.1f;

    /// <summary>
    /// Sets if the line is being shown.
    /// </summary>
    public bool actived = true;
    public float pivot;
    /// <summary>
    /// If the script should extend the border using the extraDraws bounds as well.
    /// </summary>
    public Renderer[] extraDraws;

    public Renderer[] extraActiveDraws;

    public Renderer[] extraInactiveDraws;

    public bool debug;

    /// <summary>
    /// Variable used to measure the scale of the base.
    /// </summary>
    protected float baseW;

    /// <summary>
    /// Bounds computed of the mesh.
    /// </summary>
    protected Bounds bounds;

    //Since line's a separate object. If this parent gets disabled, the line will
    //still be there. This way it hides along the parent.
    protected void OnEnable() {
        line.enabled=true;
    }
    protected void OnDisable() {
        line.enabled=false;
    }

    /// <summary>
    /// Recomputes line properties.
    /// </summary>
    protected void setup() {
        //Keep enabled to get correct x
        bool a=line.enabled;
        line.enabled=true;
        // Width per unit of the line's current scale, padded. A 2-unit line with pad 0.1 gives
        // 0.55, so 4-unit-wide text scales it to 2.2.
        baseW=(1+pad)/line.bounds.size.x;
        //Restore state
        line.enabled=a;
    }

    protected void Start() {
        setup();
    }

    /// <summary>
    /// TextMeshPro bounds are local and only current after ForceMeshUpdate, so they are refreshed
    /// and moved to world space. Other renderers use their world bounds directly.
    /// </summary>
    protected Bounds getBounds(Renderer r) {
        TextMeshPro textTMP = r.GetComponent<TextMeshPro>();
        if (textTMP == null) {
            return r.bounds;
        }
        textTMP.ForceMeshUpdate();
        Vector3 center = r.transform.TransformPoint (textTMP.bounds.center);
        Vector3 size = r.transform.TransformVector(textTMP.bounds.size);
        return new Bounds(center, size);
    }

    protected void LateUpdate () {
        // Bounds are rebuilt from scratch each frame, then grown by the extra renderers.
        bounds=getBounds(GetComponent<Renderer>());

        foreach(Renderer r in extraDraws){
            bounds.Encapsulate(getBounds(r));
        }

        // actived chooses which of the two extra sets also counts toward the width.
        if(actived) {
            foreach(Renderer r in extraActiveDraws){
                bounds.Encapsulate(getBounds(r));
            }
        }
        else {
            foreach(Renderer r in extraInactiveDraws){
                bounds.Encapsulate(getBounds(r));
            }
        }

        //Normal text renderer is only updated correctly once it's seen.
        bool enabled = GetComponent<Renderer>().enabled;
        GetComponent<Renderer>().enabled=true;
        GetComponent<Renderer>().enabled=enabled;

        Vector3 center=bounds.center;
        center.x=bounds.center.x;
        // The line takes the full centre of the union bounds, including y and z.
        line.transform.position=center;
        Vector3 localScale=line.transform.localScale;
        // Only the x scale follows the text; y and z keep their set values.
        localScale.x=bounds.size.x*baseW;
        line.transform.localScale=localScale;
    }
}
