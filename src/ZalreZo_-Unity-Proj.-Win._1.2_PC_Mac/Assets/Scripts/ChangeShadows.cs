using UnityEngine;

public class ChangeShadows : MonoBehaviour
{
    public Renderer[] renderers;

    public void castShadows(bool shadows)
    {
    }
}
