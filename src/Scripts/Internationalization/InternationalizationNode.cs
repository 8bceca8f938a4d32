/*
 * Builds the same name index as the group, but from named entries on the direct children of its
 * transform instead of on its own GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class InternationalizationNode : InternationalizationGroup
{
    protected override void start()
    {
        if (started)
            return;

        started = true;

        dictionary = new Dictionary<string, List<InternationalizationNamed>>();
        
        // Iterating a Transform visits only immediate children, so grandchildren and this object's
        // own components are not indexed.
        foreach (Transform child in transform)
        {
            foreach (var internationalization in child.GetComponents<InternationalizationNamed>())
            {
                if (!dictionary.ContainsKey(internationalization.propertyName))
                    dictionary[internationalization.propertyName] = new List<InternationalizationNamed>();

                dictionary[internationalization.propertyName].Add(internationalization);
            }
        }
    }
}
