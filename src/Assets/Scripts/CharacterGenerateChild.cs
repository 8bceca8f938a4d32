/*
 * Builds a baby character's look from its BabyData: hair model and texture, eye texture, body skin
 * texture, deformations and an optional cap. initialize runs once, guarded by the initialized
 * flag, and calls setupHair. hairGroup and setupHair call initialize themselves, so they work in
 * either order. Hair numbers are stored relative to per-sex static bases, which the texture names
 * and changeHair add or subtract.
 */
using System;
using UnityEngine;

public class CharacterGenerateChild : CharacterModifier
{
    /// <summary>
    /// Shared offsets that turn a baby's stored hair number into an absolute texture index;
    /// normalizedHairNumber and changeHair use the same bases.
    /// </summary>
    public static int maleHairsBase;
    public static int femaleHairsBase;

    public string maleHairs;
    public string femaleHairs;
    public int maleHairsNumber;
    public int femaleHairsNumber;
    public string eyes;
    public int eyesBase = 1;
    public CharacterSetTexture[] hairSetTextures;
    public CharacterAddInstance maleHairAdd;
    public CharacterAddInstance femaleHairAdd;
    public CharacterMaterialReferenceFromInstance hairMaterialReference;
    public Renderer[] eyeRenderers;
    public Transform hairMaleModel;
    public Transform hairFemaleModel;
    public CharacterAddInstance hairModel;
    public CharacterMaterialReferenceFromInstance hairMaterial;
    public string hairTargetMale;
    public string hairTargetFemale;
    public Transform[] extraModelsMale;
    public Transform[] extraModelsFemale;
    public int[] extraModelsMaleHairs;
    public int[] extraModelsFemaleHairs;
    public string blackTexture;
    public string whiteTexture;
    public string brownTexture;
    public CharacterDeformations deformator;
    public int[] whiteMaleHairs;
    public int[] whiteFemaleHairs;
    public int[] blackMaleHairs;
    public int[] blackFemaleHairs;
    public CharacterSetTexture[] bodyTextures;
    public CharacterAddInstance capModel;
    public bool initialized;
    public BabyData babyData = new BabyData();

    protected CharacterManageDresses dresses;
    protected CharacterHairSetup[] hairGroups;

    public CharacterHairSetup hairGroup()
    {
        if (!initialized)
        {
            initialize(null);
        }

        if (hairGroups == null)
        {
            hairGroups = GetComponents<CharacterHairSetup>();
        }

        foreach (CharacterHairSetup group in hairGroups)
        {
            // Returns the first group whose sex matches and whose hairColors contain the hair
            // number, or null if none does.
            if (group.male == babyData.male && Array.IndexOf(group.hairColors, babyData.hairNumber) > -1)
            {
                return group;
            }
        }

        return null;
    }

    public static int normalizedHairNumber(BabyData babyData)
    {
        return babyData.hairNumber + (babyData.male ? maleHairsBase : femaleHairsBase);
    }

    public void showHair(bool show)
    {
        hairModel.show(show);
    }

    public void hideHair(int layer)
    {
        hairModel.hide(layer);
    }

    public void setupHair()
    {
        if (!initialized)
        {
            initialize(null);
        }

        string hairTextureName = string.Empty;
        Transform previousModel = hairModel.model;

        if (babyData.male)
        {
            // A hair number listed in extraModelsMaleHairs selects the model at the same index in
            // extraModelsMale; any other number uses the default male model.
            int extraIndex = Array.IndexOf(extraModelsMaleHairs, babyData.hairNumber);
            if (extraIndex < 0)
            {
                hairModel.model = hairMaleModel;
            }
            else
            {
                hairModel.model = extraModelsMale[extraIndex];
            }

            hairMaterial.targetName = hairTargetMale;
            maleHairAdd.enabled = true;
            hairMaterialReference.instance = maleHairAdd;
            // Example: a format of "hair_{0}" with hairNumber 2 and maleHairsBase 10 loads
            // hair_12.
            hairTextureName = string.Format(maleHairs, babyData.hairNumber + maleHairsBase);
        }
        else
        {
            int extraIndex = Array.IndexOf(extraModelsFemaleHairs, babyData.hairNumber);
            if (extraIndex < 0)
            {
                hairModel.model = hairFemaleModel;
            }
            else
            {
                hairModel.model = extraModelsFemale[extraIndex];
            }

            hairMaterial.targetName = hairTargetFemale;
            femaleHairAdd.enabled = true;
            hairMaterialReference.instance = femaleHairAdd;
            hairTextureName = string.Format(femaleHairs, babyData.hairNumber + femaleHairsBase);
        }

        Texture hairTexture = Resources.Load(hairTextureName) as Texture;

        // The hair instance is rebuilt only when the model actually changed.
        if (previousModel != hairModel.model)
        {
            hairModel.reinit();
        }

        foreach (CharacterSetTexture setTexture in hairSetTextures)
        {
            setTexture.texture = hairTexture;
            setTexture.enabled = true;
        }

        // dresses is assigned by this point on every path, because initialize sets it before
        // calling setupHair, and a direct call runs initialize first.
        dresses.actuate();
    }

    public void changeHair(int hair)
    {
        // Takes an absolute hair index and stores it relative to the sex's base, so 12 with base
        // 10 stores 2, then saves the change and rebuilds the hair.
        babyData.hairNumber = hair - (babyData.male ? maleHairsBase : femaleHairsBase);
        babyData.change();
        setupHair();
    }

    public override void initialize(Character character)
    {
        if (initialized)
        {
            return;
        }

        dresses = GetComponent<CharacterManageDresses>();
        // The flag is set before setupHair because setupHair calls initialize while the flag is
        // false, which would otherwise recurse.
        initialized = true;
        setupHair();

        if (babyData.cap)
        {
            capModel.enabled = true;
        }

        // With the default eyesBase, eye textures use a 1-based index, so eyeNumber 0 formats as
        // 1.
        string eyesTextureName = string.Format(eyes, babyData.eyeNumber + eyesBase);
        Texture eyesTexture = Resources.Load(eyesTextureName) as Texture;

        deformator.values = babyData.deformations;

        string bodyTextureName;
        // color 0 is white and 1 is brown; any other value falls back to black.
        switch (babyData.color)
        {
            case 0:
                bodyTextureName = whiteTexture;
                break;
            case 1:
                bodyTextureName = brownTexture;
                break;
            default:
                bodyTextureName = blackTexture;
                break;
        }

        Texture bodyTexture = Resources.Load(bodyTextureName) as Texture;

        foreach (CharacterSetTexture setTexture in bodyTextures)
        {
            setTexture.texture = bodyTexture;
        }

        foreach (Renderer eyeRenderer in eyeRenderers)
        {
            // Reading Renderer.material creates a per-renderer material instance, so other objects
            // sharing the original material keep their texture.
            eyeRenderer.material.mainTexture = eyesTexture;
        }
    }
}
