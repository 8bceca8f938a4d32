/*
 * Sets up the buggy-opening interaction on start. It builds a 3D touch bank from the touch set and
 * camera, gathers four bone positions, and hands both, with the object's Animation, to an
 * OpenBuggyAutomata that is created and played at once.
 */
using UnityEngine;

public class OpenBuggy : MonoBehaviour
{
    public BonePositionInformations pos1;
    public BonePositionInformations pos2;
    public BonePositionInformations pos3;
    public AutomataBankBasicTouches touches;

    public Camera touchCamera;

    public OpenBuggyAutomata automata;

    // Use this for initialization
    private void Start()
    {
        // Falls back to a Camera on the same object when none is assigned.
        if (this.touchCamera == null)
        {
            this.touchCamera = this.GetComponent<Camera>();
        }
        AutomataBankTouch3D automataBankTouch3D = new AutomataBankTouch3D(
            touches, touchCamera, 0.3f, true);
        System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
        Vector3[] positions = new Vector3[] { pos1.positions[0], pos2.positions[0], 
            pos3.positions[0], pos3.positions[1] };
        arrayList.Add(automataBankTouch3D);
        automata = new OpenBuggyAutomata(arrayList, positions, touchCamera,
            this.GetComponent<Animation>());
        automata.Create();
        automata.Play();
    }
}
