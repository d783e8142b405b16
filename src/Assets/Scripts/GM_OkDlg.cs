/*
 * Two dialog modes are stacked over another screen, and each removes itself when Btn_OK is clicked
 * or Space is held while that button is visible. GM_OKDLG only shows text passed through setText.
 * GM_ResultInfoDLG shows per-camp results that setMap reads from a GM_MAP and the shared
 * tohorategy.gi.
 */
using System.Collections.Generic;
using UnityEngine;

public class GM_OKDLG:GameMode
{
	private static Dictionary<string, int> ActionVal;

	public GM_OKDLG()
	{
		UID = (float)eGAMEMODE.GM_OKDLG;
	}

	public override void OnStart()
	{
	}

	public override void OnUpdate()
	{
		if((Input.GetKey(KeyCode.Space) == true) && (getSpr("Btn_OK").Info.Visible == true)){
			RemoveMode();
		}
	}

	public override void OnLClick(object obj)
	{
		Sprite s = (Sprite)obj;
		switch(s.Info.getName()){
			case "Btn_OK":
				RemoveMode();
				break;
		}
	}

	public void setText(string t)
	{
		getSpr("DLG_TEXT").Info.Text = t;
		// Also resets the font size to normal each time text is set.
		getSpr("DLG_TEXT").Info.FontHeight = eFONTSIZE.FS_NORMAL;
	}
}


public class GM_ResultInfoDLG:GameModeEx
{
	private static Dictionary<string, int> ActionVal;

	public GM_ResultInfoDLG()
	{
		UID = (float)eGAMEMODE.GM_ResultInfoDLG;
	}

	/// <summary>
	/// Shortcut to the shared game state that setMap reads.
	/// </summary>
	private GameInfo GI { get{ return tohorategy.gi; } }

	public override void OnStart()
	{
		base.OnStart();
	}

	public override void OnUpdate()
	{
		if((Input.GetKey(KeyCode.Space) == true) && (getSpr("Btn_OK").Info.Visible == true)){
			RemoveMode();
		}
	}

	public override void OnLClick(object obj)
	{
		Sprite s = (Sprite)obj;
		switch(s.Info.getName()){
			case "Btn_OK":
				RemoveMode();
				break;
		}
	}

	/// <summary>
	/// Fills the captions from the language table, then one row per camp: rows 1 and 2 always, rows
	/// 3 and 4 only when gi.camp has more than 2 or 3 entries.
	/// </summary>
	public void setMap(GM_MAP map)
	{
		getSpr("CAP_NAME").Info.Text = tohorategy.getLang(eLID.Txt, 115);
		getSpr("CAP_STAT").Info.Text = tohorategy.getLang(eLID.Txt, 114);
		getSpr("CAP_TUE").Info.Text = tohorategy.getLang(eLID.Txt, 121);
		getSpr("CAP_WED").Info.Text = tohorategy.getLang(eLID.Txt, 122);
		getSpr("CAP_THI").Info.Text = tohorategy.getLang(eLID.Txt, 123);
		getSpr("CAP_FRI").Info.Text = tohorategy.getLang(eLID.Txt, 124);
		getSpr("CAP_SAT").Info.Text = tohorategy.getLang(eLID.Txt, 125);
		getSpr("NUM_ALTAR").Info.Text = tohorategy.getLang(eLID.Txt, 126);
		getSpr("NUM_RUIN").Info.Text = tohorategy.getLang(eLID.Txt, 127);
		getSpr("NUM_SUMMON").Info.Text = tohorategy.getLang(eLID.Txt, 128);
		getSpr("NUM_DEFEAT").Info.Text = tohorategy.getLang(eLID.Txt, 129);
		CampInfo camp;
		int[] nButai = new int[4];
		foreach(ButaiInfo butai in this.GI.butai){
			// CampNo counts from 1, so camp 1 is counted in nButai[0]; there are 4 slots.
			nButai[butai.CampNo-1]++;
		}

		int[] nStatus1 = new int[4];
		int[] nStatus2 = new int[4];
		// Counts altar and power-spot cells per occupying camp, again counting from 1; a cell with
		// both is counted twice, and unoccupied cells (Ocp 0) are skipped.
		foreach(CellInfo cell in map.build){
			if(cell.getAltar() >= 0 && cell.Ocp>0){
				nStatus1[cell.Ocp-1] += 1;
			}
			if(cell.getPowerSpot() >= 0 && cell.Ocp>0){
				nStatus1[cell.Ocp-1] += 1;
			}
		}
		camp = map.CampNoData(0);
		getSpr("NAME_1").Info.Text = tohorategy.getLang(eLID.Cmp, camp.nID);

		getSpr("TUE_1").Info.Text = string.Format("{0}", camp.TUE);
		getSpr("WED_1").Info.Text = string.Format("{0}", camp.WED);
		getSpr("THI_1").Info.Text = string.Format("{0}", camp.THI);
		getSpr("FRI_1").Info.Text = string.Format("{0}", camp.FRI);
		getSpr("SAT_1").Info.Text = string.Format("{0}", camp.SAT);

		camp = map.CampNoData(1);
		getSpr("NAME_2").Info.Text = tohorategy.getLang(eLID.Cmp, camp.nID);

		getSpr("TUE_2").Info.Text = string.Format("{0}", camp.TUE);
		getSpr("WED_2").Info.Text = string.Format("{0}", camp.WED);
		getSpr("THI_2").Info.Text = string.Format("{0}", camp.THI);
		getSpr("FRI_2").Info.Text = string.Format("{0}", camp.FRI);
		getSpr("SAT_2").Info.Text = string.Format("{0}", camp.SAT);

		if(this.GI.camp.Count > 2){
			camp = map.CampNoData(2);
			getSpr("NAME_3").Info.Text = tohorategy.getLang(eLID.Cmp, camp.nID); 

			getSpr("TUE_3").Info.Text = string.Format("{0}", camp.TUE);
			getSpr("WED_3").Info.Text = string.Format("{0}", camp.WED);
			getSpr("THI_3").Info.Text = string.Format("{0}", camp.THI);
			getSpr("FRI_3").Info.Text = string.Format("{0}", camp.FRI);
			getSpr("SAT_3").Info.Text = string.Format("{0}", camp.SAT);
		}

		if(this.GI.camp.Count > 3){
			camp = map.CampNoData(3);
			getSpr("NAME_4").Info.Text = tohorategy.getLang(eLID.Cmp, camp.nID);

			getSpr("TUE_4").Info.Text = string.Format("{0}", camp.TUE);
			getSpr("WED_4").Info.Text = string.Format("{0}", camp.WED);
			getSpr("THI_4").Info.Text = string.Format("{0}", camp.THI);
			getSpr("FRI_4").Info.Text = string.Format("{0}", camp.FRI);
			getSpr("SAT_4").Info.Text = string.Format("{0}", camp.SAT);
		}
	}
}
