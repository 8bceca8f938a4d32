/*
 * Returns an objective's text: its parameterless ToString, or the string at stringIndex. The
 * manager is found once by reference id, and the objective is cached after its first lookup from
 * dynamicObjectives by index or from objectives by name.
 */
using UnityEngine;

public class InternationalizationStringParameterFromObjectiveString : InternationalizationStringParameter
{
    /// <summary>
    /// A non-negative value indexes dynamicObjectives; a negative value selects by objectiveName.
    /// </summary>
    public int @dynamic = -1;
    public int managerReference;
    public int stringIndex = -1;
    public string objectiveName;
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

        if (objective == null)
        {
            if (@dynamic >= 0)
                objective = manager.dynamicObjectives[@dynamic];
            else
                objective = manager.objectives[objectiveName];
        }

        // A negative stringIndex means the objective's parameterless ToString.
        if (stringIndex < 0)
            return objective.ToString();
        else
            return objective.ToString(stringIndex);
    }

    public void changeScene(SwapScene newScene)
    {
        scene = newScene;
    }
}
