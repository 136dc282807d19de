using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manager for dealing with sprite kits.
/// </summary>
public class SpriteKitManager : MonoBehaviour
{
    /// <summary>
    /// Main material used on all sprite kits.
    /// Gets referenced when generating sprite kits.
    /// </summary>
    public Material m_kitMaterial;
    /// <summary>
    /// Main material used on all sprite kits.
    /// Gets referenced when generating sprite kits.
    /// </summary>
    public Material KitMaterial { get { return m_kitMaterial; } }
    /// <summary>
    /// Reference to the spritekit animation library
    /// </summary>
    public tk2dSpriteAnimation m_animationLibrary;
    /// <summary>
    /// Sprite kit list containing spritekit definitions.
    /// </summary>
    public List<SpriteKit> m_spriteKit = new List<SpriteKit>();

    /// <summary>
    /// Default sprite name handed to every kit in GetSpriteKit through SpriteKit.Initialize.
    /// </summary>
    public string m_uiSpriteName = "Formation_Card_TeamA";
    /// <summary>
    /// Get a spritekit definition by its key.
    /// If no spritekit with the given key exists, an error is logged and null is returned.
    /// </summary>
    /// <param name="spriteKitKey"></param>
    /// <returns></returns>
    public SpriteKit GetSpriteKit(string spriteKitKey)
    {
        // Find returns the first kit with a matching key, so later duplicates of a key are never
        // returned.
        SpriteKit returnKit = m_spriteKit.Find(s => s.SpriteKitKey == spriteKitKey);
        // Callers must handle a null result; the error is only logged.
        if (returnKit == null)
        {
            Debug.LogError("Error! Sprite kit with ID:" + spriteKitKey + ", does not exist!");
            // Returns null here, and the kit is not initialized.
            return returnKit;
        }
        //Initialize the spritekit
        returnKit.Initialize(m_animationLibrary, m_uiSpriteName);

        return returnKit;
    }

    /// <summary>
    /// Get a random shirt color.
    /// </summary>
    /// <param name="exclude">If you want to exclude a certain color in the random, add its ID here.</param>
    /// <returns>Returns its color name.</returns>
    public string GetRandomShirtColorName(string exclude)
    {
        return ColorSettings.Current.GetRandomShirtColorName(exclude);
    }

    /// <summary>
    /// Check if two colors matchs by comparing their IDs and matchingColor lists.
    /// </summary>
    /// <param name="define1"></param>
    /// <param name="define2"></param>
    /// <returns></returns>
    public bool DoesColorMatch(ColorDefinition define1, ColorDefinition define2)
    {
        // The check is symmetric: a match listed on either side counts. A null matchingColorIds
        // list is treated as empty.
        return define1.id == define2.id ||
            (define1.matchingColorIds != null && define1.matchingColorIds.Contains(define2.id)) ||
            (define2.matchingColorIds != null && define2.matchingColorIds.Contains(define1.id));
    }

    /// <summary>
    /// Replaces a certain color in a list with a new color, not matching the supplied "otherColorDefine".
    /// </summary>
    /// <param name="colorType"></param>
    /// <param name="otherColorDefine"></param>
    /// <param name="colorDictionary"></param>
    /// <returns></returns>
    public bool ReplaceColor(ESpriteKitColorType colorType, ColorDefinition otherColorDefine, ref Dictionary<ESpriteKitColorType, ColorDefinition> colorDictionary)
    {
        // The slot must already exist, because this replaces a value and never adds one. On
        // failure the dictionary is left unchanged.
        if (!colorDictionary.ContainsKey(colorType))
        {
            Debug.LogWarning("Does not contain type!");
            return false;
        }

        List<ColorDefinition> possibleShirts = new List<ColorDefinition>();
        Dictionary<string, ColorDefinition> allTypeColors = ColorSettings.Current.GetColors(colorType);
        //Loop through all the shirt colors to find all that wont match with the supplied color
        foreach (KeyValuePair<string, ColorDefinition> color in allTypeColors)
        {
            // A candidate is kept only if it is neither the same id nor listed as matching in
            // either direction.
            if (!DoesColorMatch(otherColorDefine, color.Value))
            {
                possibleShirts.Add(color.Value);
            }
        }

        //Make sure that at least one match was found
        if (possibleShirts.Count == 0)
        {
            Debug.LogWarning("Failed to replace shirt color!");
            return false;
        }

        colorDictionary[colorType] = possibleShirts.RandomElement();

        return true;
    }

    /// <summary>
    /// Fetches team colors from team data. 
    /// </summary>
    /// <param name="teamData"></param>
    /// <param name="isHomeTeam"></param>
    /// <param name="colorDictionary"></param>
    public void GetTeamColors(FullTeamData teamData, bool isHomeTeam, Dictionary<ESpriteKitColorType, ColorDefinition> colorDictionary)
    {
        if (isHomeTeam)
        {
            colorDictionary.Add(ESpriteKitColorType.Shirt,              ColorSettings.Current.GetShirtColor(teamData.homeKitShirt));
            colorDictionary.Add(ESpriteKitColorType.ShirtAdditions,     ColorSettings.Current.GetKitAdditionsColor(teamData.homeKitShirtAddition));
            colorDictionary.Add(ESpriteKitColorType.Shorts,             ColorSettings.Current.GetShortsColor(teamData.homeKitShorts));
            //Goal keeper
            colorDictionary.Add(ESpriteKitColorType.GKShirt,            ColorSettings.Current.GetShirtColor(teamData.goalkeeperHomeKitShirt));
            colorDictionary.Add(ESpriteKitColorType.GKShirtAdditions,   ColorSettings.Current.GetShirtColor(teamData.goalkeeperHomeKitShirtAddition));
            colorDictionary.Add(ESpriteKitColorType.GKShorts,           ColorSettings.Current.GetShirtColor(teamData.goalkeeperHomeKitShorts));
        }
        else
        {
            colorDictionary.Add(ESpriteKitColorType.Shirt,              ColorSettings.Current.GetShirtColor(teamData.awayKitShirt));
            colorDictionary.Add(ESpriteKitColorType.ShirtAdditions,     ColorSettings.Current.GetKitAdditionsColor(teamData.awayKitShirtAddition));
            colorDictionary.Add(ESpriteKitColorType.Shorts,             ColorSettings.Current.GetShortsColor(teamData.awayKitShorts));

            colorDictionary.Add(ESpriteKitColorType.GKShirt,            ColorSettings.Current.GetShirtColor(teamData.goalkeeperAwayKitShirt));
            colorDictionary.Add(ESpriteKitColorType.GKShirtAdditions,   ColorSettings.Current.GetShirtColor(teamData.goalkeeperAwayKitShirtAddition));
            colorDictionary.Add(ESpriteKitColorType.GKShorts,           ColorSettings.Current.GetShirtColor(teamData.goalkeeperAwayKitShorts));
        }
        // The ball entry is added for both home and away, so Ball is always present after this
        // call.
        colorDictionary.Add(ESpriteKitColorType.Ball, new ColorDefinition(-1, ColorType.Skin, "ballColor", new HSBOffset(-140, 50, 00), string.Empty));
    }
}
