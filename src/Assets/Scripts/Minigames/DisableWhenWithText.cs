/*
 * Every frame, enables the target behaviour only while the TextMeshPro text is null or empty.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshPro))]
public class DisableWhenWithText : MonoBehaviour {
    public MonoBehaviour disable;
    protected TextMeshPro meshPro;

    protected void Start() {
        meshPro = GetComponent<TextMeshPro>();
    }

    protected void Update() {
        disable.enabled = string.IsNullOrEmpty(meshPro.text);
    }
}
