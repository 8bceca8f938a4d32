/*
 * For the component's lifetime, re-checks the objective every checkingTime seconds, hiding target
 * while the objective is inactive and showing it otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class HideWithObjectiveInactive : MonoBehaviour
{
    public GameObject target;
    public float checkingTime;
    public Objective objective;

    protected IEnumerator Start()
    {
        while (true)
        {
            target.SetActive(!objective.inactive());

            yield return new WaitForSeconds(checkingTime);
        }
    }
}
