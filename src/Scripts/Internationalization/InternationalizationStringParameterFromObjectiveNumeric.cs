/*
 * Counts how many of the listed objectives are done and returns that count as text; for example,
 * two done gives "2". It also colors a stroke and texts by the group's combined state. The manager
 * is found once by reference id and initialized on every call.
 */
using UnityEngine;

public class InternationalizationStringParameterFromObjectiveNumeric : InternationalizationStringParameter
{
    public int managerReference;
    public string[] objectiveNames;
    public Color normalColor = Color.black;
    public Color endedColor = Color.black;
    public Color failedColor = Color.red;
    public Color earlyColorText = Color.grey;
    public Color normalColorText = Color.black;
    public SwapScene scene;
    public ObjectiveManager manager;
    public Objective objective;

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

        manager.initialize();

        int done = 0;
        int failed = 0;
        int current = 0;
        // This local hides the objective field. After the loop it holds the last listed objective,
        // whose stroke, renderers and texts are then styled.
        Objective objective = null;

        foreach (var objName in objectiveNames)
        {
            objective = manager.objectives[objName];

            if (objective.done)
                done = done + 1;
            if (objective.failed)
                failed = failed + 1;
            if (objective.current || objective.failed || objective.done)
                current = current + 1;
        }

        var value = done.ToString();

        Color color;

        // The ended color applies only when every listed objective is done. For example, names {a,
        // b, c} with two done and one failed match neither this test nor the failed test, so the
        // normal color is used.
        if (done == objectiveNames.Length)
        {
            color = endedColor;

            if (objective.stroke != null)
                objective.stroke.enabled = true;
        }
        else if (failed == objectiveNames.Length)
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

        if (objective.stroke)
            objective.stroke.line.material.color = color;

        // The normal text color requires every listed objective to be current, failed or done.
        Color colorText = current == objectiveNames.Length ? normalColorText : earlyColorText;

        foreach (var r in objective.renderers)
            r.material.color = colorText;

        foreach (var t in objective.texts)
            t.color = colorText;

        return value;
    }

    public void changeScene(SwapScene newScene)
    {
        scene = newScene;
    }
}
