/*
 * Returns the localized action text of one objective and, as a side effect, recolors the
 * objective's stroke, renderers and texts to show its state. The manager is found once among the
 * scene's Reference components by managerReference, then initialized on every call. The objective
 * comes from the current dynamic list by index or from the named map, and a parent color set is
 * copied at that moment unless colors are overridden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InternationalizationStringParameterFromObjective : InternationalizationStringParameter
{
    /// <summary>
    /// A non-negative value indexes currentDynamicObjectives; a negative value selects by
    /// objectiveName instead.
    /// </summary>
    public int @dynamic = -1;
    public int managerReference;
    public string objectiveName;
    public Color normalColor = Color.black;
    public Color endedColor = Color.black;
    public Color failedColor = Color.red;
    public Color earlyColorText = Color.grey;
    public Color normalColorText = Color.black;
    /// <summary>
    /// When true, the inspector colors are kept and no parent color set is read.
    /// </summary>
    public bool overrideColors;
    public SwapScene scene;
    public ObjectiveManager manager;
    public Objective objective;
    /// <summary>
    /// Filled on first use, so the stroke's children are not scanned again later.
    /// </summary>
    protected TextMeshPro[] textMeshes;

    public override string ToString()
    {
        if (scene == null)
            scene = SwapScene.GetScene(transform);

        if (manager == null)
        {
            foreach (var reference in scene.GetComponents<Reference>())
            {
                if (reference.reference == managerReference)
                {
                    manager = reference.referenced.GetComponent<ObjectiveManager>();

                    break;
                }
            }
        }

        // Runs before the objective lookup, so the manager's collections are ready when they are
        // read.
        manager.initialize();

        if (objective == null)
        {
            // If the lookup throws, the method returns an empty string and objective stays null,
            // so the next call tries again.
            try
            {
                if (@dynamic >= 0)
                    objective = manager.currentDynamicObjectives[@dynamic];
                else
                    objective = manager.objectives[objectiveName];

                if (!overrideColors)
                {
                    var colorSet = GetComponentInParent<InternationalizationObjectiveColors>();

                    if (colorSet != null)
                    {
                        normalColor = colorSet.normalColor;
                        endedColor = colorSet.endedColor;
                        failedColor = colorSet.failedColor;
                        earlyColorText = colorSet.earlyColorText;
                        normalColorText = colorSet.normalColorText;
                    }
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        var value = scene.internationalization.getValue(objective.showedObjective.actionString, null, null);

        // Copies actived onto the stroke before the stroke is enabled or disabled below.
        if (objective.stroke != null)
            objective.stroke.actived = objective.actived;

        Color color;

        // Done is checked before failed. An inactive objective takes the normal color with its
        // stroke hidden.
        if (objective.done && !objective.inactive())
        {
            color = endedColor;

            if (objective.stroke != null)
                objective.stroke.enabled = true;
        }
        else if (objective.failed && !objective.inactive())
        {
            color = failedColor;

            if (objective.stroke != null)
                objective.stroke.enabled = true;
        }
        else
        {
            color = normalColor;

            if (objective.stroke != null)
                objective.stroke.enabled = false;
        }

        if (objective.stroke != null)
            objective.stroke.line.material.color = color;

        // Text uses normalColorText once the objective has been reached (current, failed or done)
        // and is not inactive; otherwise it uses earlyColorText.
        Color colorText = (objective.current || objective.failed || objective.done) && !objective.inactive() ? normalColorText : earlyColorText;

        foreach (var r in objective.renderers)
            r.material.color = colorText;

        foreach (var t in objective.texts)
            t.color = colorText;

        foreach (var tPro in objective.textsPro)
            tPro.color = colorText;

        if (textMeshes == null)
            textMeshes = objective.stroke != null ? objective.stroke.GetComponentsInChildren<TextMeshPro>() : new TextMeshPro[0];

        foreach (var tPro in textMeshes)
            tPro.color = colorText;

        return value;
    }

    public void changeScene(SwapScene newScene)
    {
        scene = newScene;
    }
}
