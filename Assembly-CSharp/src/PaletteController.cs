/*
 * Sets up the colour palette for the level chosen in the menu and loads the colouring scene for a
 * picked colour. Start shows the palette_N sprite and hides the extra PaletteButton objects. Each
 * Scene method stores a colour in GameColors.CurrentColor and then loads ColorGame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Палитра
/// Палитра сохраняет выбранный обьект для раскраски.
/// </summary>
public class PaletteController : MonoBehaviour
{	
	
	void Start ()
	{
		tk2dSprite spr = GetComponent<tk2dSprite>();
		spr.SetSprite(string.Format("palette_{0}", MenuController.diffLevel));
		
#pragma warning disable 0162
		// Buttons are ordered by name, so each index follows that string order. With diffLevel 7
		// the first seven stay visible and every later one is hidden.
		List<GameObject> colors = GameObject.FindGameObjectsWithTag("PaletteButton").OrderBy (x => x.name).ToList ();
		
		for (int i = MenuController.diffLevel; i < colors.Count(); i++) {
			colors.ElementAt(i).SetActive(false);
		}
		
		// For 4 colours the third and fourth buttons are swapped for the eleventh and twelfth, so
		// at least twelve tagged buttons must exist.
		if(MenuController.diffLevel == 4)
		{
			colors[2].SetActive(false);
			colors[3].SetActive(false);
			
			colors[10].SetActive(true);
			colors[11].SetActive(true);
		}
#pragma warning restore 0162
	}
	
	public void SceneColorBk()
	{
		LoadColorGameScene(GameColors.Colors.bk);
	}
	
	public void SceneColorBl()
	{	
		LoadColorGameScene(GameColors.Colors.bl);
	}
	
	public void SceneColorBr()
	{	
		LoadColorGameScene(GameColors.Colors.br);
	}
	
	public void SceneColorGr()
	{
		LoadColorGameScene(GameColors.Colors.gr);
	}
	
	public void SceneColorLb()
	{
		LoadColorGameScene(GameColors.Colors.lb);
	}
	
	public void SceneColorOr()
	{
		LoadColorGameScene(GameColors.Colors.or);
	}
	
	public void SceneColorPu()
	{
		LoadColorGameScene(GameColors.Colors.pu);
	}
	
	public void SceneColorRe()
	{
		LoadColorGameScene(GameColors.Colors.re);
	}
	
	public void SceneColorWh()
	{
		LoadColorGameScene(GameColors.Colors.wh);
	}
	
	public void SceneColorYl()
	{	
		LoadColorGameScene(GameColors.Colors.yl);
	}
	
	public void SceneRndColor()
	{
		// The integer Range excludes its maximum, so diffLevel 7 picks a colour from 0 to 6.
		LoadColorGameScene((GameColors.Colors)(UnityEngine.Random.Range(0, MenuController.diffLevel)));
	}
	
	public void SceneMainMenu()
	{ 
		Application.LoadLevel("MainMenu");
	}
	
	private void LoadColorGameScene(GameColors.Colors sceneColor)
	{
		// Stored statically so it outlives the scene load.
		GameColors.CurrentColor = sceneColor;
		Application.LoadLevel("ColorGame");
	}
}
