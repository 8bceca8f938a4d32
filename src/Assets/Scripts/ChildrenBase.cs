/*
 * Stores the character passed to initialize; the enable and disable hooks call startBase and
 * stopBase, which do nothing.
 */
using UnityEngine;

public class ChildrenBase : CharacterModifier
{
    protected Character character;

    public override void initialize(Character _character)
    {
        character = _character;
    }

    protected void Start()
    {
    }

    protected void OnEnable()
    {
        startBase();
    }

    protected void OnDisable()
    {
        stopBase();
    }

    public void startBase()
    {
    }

    public void stopBase()
    {
    }
}
