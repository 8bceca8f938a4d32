/*
 * Renders the attached camera once with baseShader as a replacement into a temporary render
 * texture of the camera's pixel size, with a 16-bit depth buffer and depth or default format. Each
 * getTexture call first releases the previous texture, so a returned texture stays valid only
 * until the next getTexture or cleanUp.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class RenderWithMaterialCamera : MonoBehaviour {
    public Shader baseShader;
    public bool depth;

    protected RenderTexture renderTexture;

    public RenderTexture getTexture()
    {
        cleanUp();
        RenderTextureFormat format = depth ? RenderTextureFormat.Depth : RenderTextureFormat.Default;
        renderTexture = RenderTexture.GetTemporary(GetComponent<Camera>().pixelWidth, GetComponent<Camera>().pixelHeight, 16, format);
        // targetTexture is left pointing at this texture after the call.
        GetComponent<Camera>().targetTexture = renderTexture;
        GetComponent<Camera>().RenderWithShader(baseShader, null);
        return renderTexture;
    }

    public void cleanUp()
    {
        if (renderTexture != null)
        {
            RenderTexture.ReleaseTemporary(renderTexture);
        }
        renderTexture = null;
    }
}
