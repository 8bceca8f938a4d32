using UnityEngine;

/// <summary>
/// Opens the box when this component is enabled and closes it when disabled.
/// </summary>
public class HideDrLiveHelper : MonoBehaviour {
    public HideDrLive box;

    protected void OnEnable() {
        box.enable();
    }
    protected void OnDisable() {
        box.disable();
    }
}
