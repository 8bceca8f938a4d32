/*
 * Activates the listed game objects once, the first time the modifier is both initialized with a
 * character and enabled; OnEnable and initialize both go through enable, and firstTime stops
 * repeats.
 */
using UnityEngine;

public class CharacterActivate : CharacterModifier
{
    public GameObject[] gameObjects;
    protected Character character;
    protected bool firstTime = true;

    protected void enable()
    {
        if (!firstTime)
        {
            return;
        }
        if (character == null)
        {
            return;
        }
        firstTime = false;
        foreach (GameObject o in gameObjects)
        {
            o.SetActive(true);
        }
    }

    protected void OnEnable()
    {
        enable();
    }

    public override void initialize(Character _character)
    {
        character = _character;
        if (enabled)
        {
            enable();
        }
    }
}
