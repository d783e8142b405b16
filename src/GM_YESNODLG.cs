/*
 * Asks a yes/no question and closes with `returnValue.Value` 0 for yes or 1 for no. Input can come
 * from mouse clicks or from the arrow keys and Space. `cursor` tracks the keyboard choice: -1
 * none, 0 yes, 1 no.
 */
using UnityEngine;

public class GM_YESNODLG : GameMode
{
	private int cursor = -1;

	public GM_YESNODLG()
	{
		UID = (float)eGAMEMODE.GM_YESNODLG;
	}

	public override void OnStart()
	{
	}

	public override void OnMouseMove(object obj)
	{
		base.OnMouseMove(obj);
		// Any mouse movement drops the keyboard highlight, so mouse hover takes over again.
		if (cursor >= 0)
		{
			getSpr("Btn_YES").Info.ButtonStat = eButtonState.NORMAL;
			getSpr("Btn_NO").Info.ButtonStat = eButtonState.NORMAL;
			cursor = -1;
		}
	}

	public override void OnUpdate()
	{
		// The arrow keys act only when no button is hovered by the mouse or a keyboard choice
		// already exists.
		if ((cursor == -1 && getSpr("Btn_YES").Info.ButtonStat == eButtonState.NORMAL && getSpr("Btn_NO").Info.ButtonStat == eButtonState.NORMAL) || cursor != -1)
		{
			if (Input.GetKey(KeyCode.LeftArrow) && getSpr("Btn_YES").Info.Visible)
			{
				getSpr("Btn_YES").Info.ButtonStat = eButtonState.HOVERED;
				getSpr("Btn_NO").Info.ButtonStat = eButtonState.NORMAL;
				cursor = 0;
			}
			if (Input.GetKey(KeyCode.RightArrow) && getSpr("Btn_NO").Info.Visible)
			{
				getSpr("Btn_NO").Info.ButtonStat = eButtonState.HOVERED;
				getSpr("Btn_YES").Info.ButtonStat = eButtonState.NORMAL;
				cursor = 1;
			}
		}
		// Space does nothing until an arrow key has chosen a button.
		if (Input.GetKey(KeyCode.Space) && cursor >= 0)
		{
			gameMgr.returnValue.Value = cursor;
			RemoveMode();
		}
	}

	public override void OnLClick(object obj)
	{
		Sprite sprite = (Sprite)obj;
		switch (sprite.Info.getName())
		{
		case "Btn_YES":
			gameMgr.returnValue.Value = 0;
			RemoveMode();
			break;
		case "Btn_NO":
			gameMgr.returnValue.Value = 1;
			RemoveMode();
			break;
		}
	}

	public void setText(string t)
	{
		getSpr("DLG_TEXT").Info.Text = t;
		getSpr("DLG_TEXT").Info.FontHeight = eFONTSIZE.FS_NORMAL;
	}
}
