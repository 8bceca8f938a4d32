/*
 * Shows extra text for an ObjectViewerInfo when a condition holds. match stores the info,
 * evaluates matchCondition (true when unset) and activates. Activation pushes each computed value
 * into a named internationalization parameter, broadcasts setupOverlayText, toggles the listed
 * renderers and TextMeshPro objects, and refreshes the optional synchroniser.
 */
using UnityEngine;
using System.Globalization;

public class ExtraText : MonoBehaviour
{

    public InfoBoolValue matchCondition;
    public InfoValue[] values;
    public string[] parameters;
    public Renderer[] renderers;
    public TMPro.TextMeshPro[] textMeshesPro;
    public SyncronizeOverText syncronizer;

    public bool matched { get; protected set; }

    protected ObjectViewerInfo currentInfo;

    public void activate(bool doActive)
    {
        if (doActive)
        {
            update();
            BroadcastMessage("setupOverlayText", null, SendMessageOptions.DontRequireReceiver);
        }

        foreach (var r in renderers)
        {
            // Objects are shown only when the last match succeeded and activation is requested;
            // activate(false) hides them regardless.
            r.gameObject.SetActive(matched && doActive);
        }

        foreach (var t in textMeshesPro)
        {
            t.gameObject.SetActive(matched && doActive);
        }

        if (syncronizer != null)
        {
            syncronizer.update();
        }
    }

    public bool match(ObjectViewerInfo info)
    {
        currentInfo = info;

        matched = (matchCondition != null) ? matchCondition.computeValue(info) : true;
        activate(true);
        return matched;
    }

    public void update()
    {
        // Clones the invariant format and sets a space as group separator, so numbers don't follow
        // the device locale.
        NumberFormatInfo myFormat = (NumberFormatInfo) CultureInfo.InvariantCulture.NumberFormat.Clone();
        myFormat.NumberGroupSeparator = " ";

        // Pairs values and parameters by index; extra entries in the longer array are ignored.
        for (int i = 0; i < Mathf.Min(values.Length, parameters.Length); i++)
        {
            InternationalizationNamedParameter.setupValue(parameters[i], values[i].computeValue(currentInfo).ToString(myFormat));
        }

        if (syncronizer != null)
        {
            syncronizer.update();
        }
    }
}
