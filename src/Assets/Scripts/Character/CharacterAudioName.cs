/*
 * Pairs an animation name with the clip that CharacterAnimationAudio plays for it and with its
 * loop flag.
 */
using UnityEngine;
public class CharacterAudioName : MonoBehaviour
{
    public string audioName;
    public AudioClip audioClip;
    public bool loop;
}
