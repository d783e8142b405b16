/*
 * Shows tutorial pages as a background image that the TAB buttons switch between pages 1 and
 * PageMax. Back or Escape returns to the title menu.
 */
using System;
using UnityEngine;

public class GM_TUTORIAL : GameModeEx
{
	public int NowPage;

	private string prefix = "TUTO";

	private int PageMax = 9;

	public GM_TUTORIAL()
	{
	}

	public override void OnStart()
	{
		base.OnStart();
		NowPage = 0;
		ChangeTutorialBG(1);
	}

	public override void OnUpdate()
	{
		if (Input.GetKey(KeyCode.Escape) && getSpr("Btn_BACK").Info.Visible)
		{
			ChangeMode(eGAMEMODE.GM_TITLEMENU);
		}
	}

	private void ChangeTutorialBG(int page)
	{
		if (0 < page && page <= PageMax)
		{
			// The texture entry "TUTO001" is reloaded in place. Page 4 loads "TUTO004" into it,
			// and the sprite is then given the new texture.
			gameMgr.ReloadTexture("TUTO001", prefix + page.ToString("D3"));
			getSpr("TUTO_BG").Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["TUTO001"];
		}
	}

	public override void OnLClick(object obj)
	{
		Sprite sprite = (Sprite)obj;
		Debug.Log("OnLClick : " + sprite.Info.Name);
		switch (sprite.Info.getName())
		{
		case "Btn_BACK":
			ChangeMode(eGAMEMODE.GM_TITLEMENU);
			break;
		}
		if (sprite.Info.getName().IndexOf("TAB") == 0)
		{
			// "TAB004" gives Substring(3, 3) = "004", so page 4. Out-of-range pages are ignored by
			// ChangeTutorialBG.
			int page = int.Parse(sprite.Info.getName().Substring(3, 3));
			ChangeTutorialBG(page);
		}
	}
}
