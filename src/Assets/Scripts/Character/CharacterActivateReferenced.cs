/*
 * Activates the objects loaded by the listed CharacterAddReferencedModel components once, when
 * both initialized and enabled. Reading reference makes each of those components load its model
 * first if it has not already.
 */
using UnityEngine;

public class CharacterActivateReferenced : CharacterModifier
{
    public CharacterAddReferencedModel[] gameObjects;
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
        foreach (CharacterAddReferencedModel o in gameObjects)
        {
            o.reference.SetActive(true);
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
