/*
 * Sends newCharacterAnimation up the hierarchy with the animation name, but only when it differs
 * from the previous name. setupAnimations causes one newAnimation call per model, and this check
 * makes those calls send a single message.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class CharacterAnimationBroadcast : CharacterModifier
{
    protected Character character;
    protected string lastAnimation = string.Empty;

    public override void initialize(Character _character)
    {
        character = _character;
    }

    public override void newAnimation(string name)
    {
        string last = lastAnimation;
        lastAnimation = name;
        if (last == name)
        {
            return;
        }
        SendMessageUpwards("newCharacterAnimation", name, SendMessageOptions.DontRequireReceiver);
    }
}
