/*
 * Groups the InputSpecialization components of a GameObject, sorted by descending priority, and
 * registers itself once with its scene's inputStack when enabled. It leaves that stack on destroy.
 * Enabling or disabling this component toggles all its specializations, unless skipNextEnabling
 * (consumed by the first enable) or skipAllEnabling says otherwise. Accessors call Awake so the
 * list is filled even if read before Unity's own Awake.
 */
using HedgehogTeam.EasyTouch;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class InputObject : MonoBehaviour
{
    public float priority;
    public bool skipNextEnabling = true;
    public bool skipAllEnabling;
    public bool rescanInEnabling;

    [HideInInspector]
    public bool locked;

    public InputSpecialization[] specializations;
    public bool match;
    public bool skipAutoEnabling;
    public bool reorderSpecializations;
    protected InputSpecialization oldSpecialization;
    protected InputSpecialization currentSpecialization;

    protected bool added;

    /// <summary>
    /// Yields specializations that are enabled and active, plus those locked individually; if this
    /// object is locked, it yields all of them.
    /// </summary>
    public IEnumerable<InputSpecialization> elements
    {
        get
        {
            Awake();
            foreach (var touch in specializations)
                if ((touch.gameObject.activeInHierarchy && touch.enabled) || touch.locked || locked)
                    yield return touch;
        }
    }

    public IEnumerable<InputSpecialization> getAllTheElements()
    {
        Awake();
        foreach (var touch in specializations)
            yield return touch;
    }

    protected void Awake()
    {
        if (this.specializations == null || this.specializations.Length == 0)
         {
            // Sorting by negated priority gives descending order, e.g. priorities 1, 3, 2 become
            // 3, 2, 1.
            this.specializations = this.GetComponents<InputSpecialization>().OrderBy(s => -s.priority).ToArray();
        }
        if (this.reorderSpecializations)
        {
            this.specializations = this.specializations.OrderBy(s => -s.priority).ToArray();
        }
    }

    protected void OnDestroy()
    {
        SwapScene.GetScene(this.transform).inputStack.removeInput(this);
    }

    protected void OnEnable()
    {
        Awake();

        // The added flag keeps repeated enable cycles from registering this object twice.
        if (!added)
        {
            SwapScene.GetScene(this.transform).inputStack.addInput(this);
            added = true;
        }

        if (rescanInEnabling)
            SendMessageUpwards("rescanInputStack");

        // With skipNextEnabling, the first enable leaves the specializations as they are.
        if (skipNextEnabling || skipAllEnabling)
        {
            skipNextEnabling = false;
            return;
        }

        foreach (var touch in specializations)
            touch.enabled = true;
    }

    protected void OnDisable()
    {
        Awake();

        if (skipAllEnabling)
            return;

        foreach (var touch in specializations)
            touch.enabled = false;
    }
}
