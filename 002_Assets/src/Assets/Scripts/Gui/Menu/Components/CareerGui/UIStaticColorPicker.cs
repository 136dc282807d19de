/*
 * Lets the player pick one colour name by clicking sprites tinted from the current shirt colour.
 * Setup names and tints each sprite from a colour definition and preselects one colour. A click
 * changes the choice unless that colour is already chosen or matches ForbiddenColor. Both the
 * preselection and a changed click call OnColorPickerUpdate when it is set.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Color picker for UI assets that have no colours.
/// </summary>
public class UIStaticColorPicker: MonoBehaviour
{
	string m_chosenColor = string.Empty;
	private string m_forbiddenColor;
	
	public List<UISprite> m_colorableSprites = new List<UISprite>();
	public System.Action m_onColorPickerUpdate;
	
	public string ChosenColor
	{
		get
		{
			return m_chosenColor;
		}
	}
	
	public Action OnColorPickerUpdate
	{
		get { return m_onColorPickerUpdate; }
		set { m_onColorPickerUpdate = value; }
	}

	public string ForbiddenColor
	{
		get { return m_forbiddenColor; }
		set { m_forbiddenColor = value; }
	}
	
	void OnEnable()
	{
		foreach (var sprite in m_colorableSprites)
		{
			// The click handler reads each sprite's GameObject name, which Setup sets to the
			// colour name.
			UIEventListener.Get(sprite.gameObject).onClick += new UIEventListener.VoidDelegate(OnColorClicked);
		}
	}

	void OnDisable()
	{
		foreach (var sprite in m_colorableSprites)
		{
			UIEventListener.Get(sprite.gameObject).onClick -= new UIEventListener.VoidDelegate(OnColorClicked);
		}
	}
	
	public void Setup(List<ColorDefinition> colorDefinitions, int desiredColorIndex)
	{
		if (colorDefinitions == null)
		{
			return;
		}
			
		HSBColor shirtColor = PaletteColorizer.GetColorFromType(ESpriteKitColorType.Shirt);
		
		// Sprites beyond the number of definitions keep their old name and colour.
		for (int i = 0; i < m_colorableSprites.Count; i++)
		{
			if (i >= colorDefinitions.Count)
			{
				break;
			}
				
			ColorDefinition division = colorDefinitions[i];
			m_colorableSprites[i].name = division.name;
				
			// Each tint starts from a copy of the shirt colour and applies that definition's HSB
			// offset.
			HSBColor color = new HSBColor(ref shirtColor);
			division.colorOffset.OffsetHSBColor(ref color);
			m_colorableSprites[i].color = color.ToColor();	
		}
			
		// The desired index is used only when it is below the definition count; a larger index
		// keeps the previous choice and does not call the callback.
		if (colorDefinitions.Count > desiredColorIndex)
		{
			m_chosenColor = colorDefinitions[desiredColorIndex].name;
			if (m_onColorPickerUpdate != null)
			{
				m_onColorPickerUpdate();
			}
				
		}
	}
	
	void OnColorClicked(GameObject gameObject)
	{
		// Clicking the current colour or the forbidden colour changes nothing and does not call
		// the callback.
		if (m_chosenColor != gameObject.name && gameObject.name != m_forbiddenColor)
		{
			m_chosenColor = gameObject.name;
			if (m_onColorPickerUpdate != null)
			{
				m_onColorPickerUpdate();
			}
		}
	}
}
