/*
 * Per-language reveal content: a language code (empty means fallback), the objects to show, and
 * the share button with its text keys and links.
 */
using UnityEngine;

public class ObjectiveShowerLanguage : MonoBehaviour {
    public string language;
    public GameObject[] showed;
    public FacebookSimpleAction button;
    public string caption;
    public string description;
    public string name;
    public string image;
    public string link;
    public string iOSLink;
}
