/*
 * Makes a Light flicker by smoothing fresh random factors each frame and lerping the light's
 * colour and intensity between two endpoints.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Light))]
public class ManipulateFlameBirthday : MonoBehaviour {
    public Color colorA;
    public Color colorB;
    public float lightA;
    public float lightB;

    public float oldColorWeight = 0.2f;
    public float oldLightWeight = 0.2f;

	protected IEnumerator Start(){
        Light l = GetComponent<Light>();
        System.Random r = new System.Random();
        float colorFactor = (float) r.NextDouble();
        float lightFactor = (float) r.NextDouble();
        while (true) {
            // Exponential smoothing: with weight 0.2, an old value of 0.5 and a random value of
            // 1.0, the result is 0.8 + 0.1 = 0.9. Both inputs lie in [0,1), so the factor does
            // too.
            colorFactor = (float) r.NextDouble() * (1 - oldColorWeight) + colorFactor * oldColorWeight;
            lightFactor = (float) r.NextDouble() * (1 - oldLightWeight) + lightFactor * oldLightWeight;   
            l.color = Color.Lerp(colorA, colorB, colorFactor);
            l.intensity = Mathf.Lerp(lightA, lightB, lightFactor);
            // Resumes on the next frame, forever.
            yield return null;    
        }
	}
}
