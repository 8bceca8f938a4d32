/*
 * Activates a model already in the scene and registers its Animation with the character, once, the
 * first time the modifier is both enabled and initialized; OnEnable and initialize both lead to
 * enable.
 */
using UnityEngine;

public class CharacterAddModel : CharacterModifier
{
    public Animation model;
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
        model.gameObject.SetActive(true);
        character.addModel(model);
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
