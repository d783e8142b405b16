/*
 * Shows a system menu that closes itself after storing a code in `gameMgr.returnValue.Value`: 1
 * load, 2 save, 3 config, 4 back, 5 title, 6 log. Escape gives the same code 4 as the Back button,
 * but only while that button is visible.
 */
using Ionic.Zip;
using UnityEngine;

public class GM_SYSDLG : GameModeEx
{
	public GM_SYSDLG()
	{
		UID = (float)eGAMEMODE.GM_SYSDLG;
	}

	public override void OnStart()
	{
		base.OnStart();
	}

	public override void OnUpdate()
	{
		if (Input.GetKey(KeyCode.Escape) && getSpr("Btn_BACK").Info.Visible)
		{
			gameMgr.returnValue.Value = 4;
			RemoveMode();
		}
	}

	public override void OnLClick(object obj)
	{
		gameMgr.PlaySe("se099");
		Sprite sprite = (Sprite)obj;
		// Every click plays the sound, even on sprites that match no case and leave the dialog
		// open.
		Debug.Log(sprite.Info.Name);
		switch (sprite.Info.getName())
		{
		case "Btn_LOAD":
			gameMgr.returnValue.Value = 1;
			RemoveMode();
			break;
		case "Btn_SAVE":
			gameMgr.returnValue.Value = 2;
			RemoveMode();
			break;
		case "Btn_CONFIG":
			gameMgr.returnValue.Value = 3;
			RemoveMode();
			break;
		case "Btn_BACK":
			gameMgr.returnValue.Value = 4;
			RemoveMode();
			break;
		case "Btn_TITLE":
			gameMgr.returnValue.Value = 5;
			RemoveMode();
			break;
		case "Btn_LOG":
			gameMgr.returnValue.Value = 6;
			RemoveMode();
			break;
		}
	}
}
