/*
 * Fills a campaign-status dialog. setMap first writes the localized captions. It then counts, per
 * camp, the units in GI.butai and the map cells holding an altar or power spot that the camp
 * occupies. These counts are shown beside each camp's name, along with five per-day values from
 * map.CampNoData. Rows 1 and 2 are always filled; rows 3 and 4 are filled only when GI.camp has
 * more than two or three entries. The dialog closes on the OK button, or while Space is held with
 * that button visible.
 */
using UnityEngine;

public class GM_CampInfoDLG : GameModeEx {
	public GM_CampInfoDLG(){
		UID=14.0f;
	}

	/// <summary>
	/// Shortcut to the shared game state held by tohorategy.
	/// </summary>
	GameInfo GI{get{return tohorategy.gi;}}
	public override void OnStart(){
		base.OnStart();
	}

	// Update is called once per frame
	public override void OnUpdate(){
		if(Input.GetKey(KeyCode.Space) && getSpr("Btn_OK").Info.Visible){
			RemoveMode();
		}
	}

	public override void OnLClick(object obj){
		Sprite spr=(Sprite)obj;
		switch(spr.Info.getName()){
		case "Btn_OK":
			RemoveMode();
			break;
		}
	}

	public void setMap(GM_MAP map){
		getSpr("CAP_NAME").Info.Text=tohorategy.getLang(eLID.Txt,115);
		getSpr("CAP_OPE").Info.Text =tohorategy.getLang(eLID.Txt,116);
		getSpr("CAP_CHR").Info.Text =tohorategy.getLang(eLID.Txt,117);
		getSpr("CAP_ALT").Info.Text =tohorategy.getLang(eLID.Txt,118);
		getSpr("CAP_PS").Info.Text  =tohorategy.getLang(eLID.Txt,119);
		getSpr("CAP_TUE").Info.Text =tohorategy.getLang(eLID.Txt,121);
		getSpr("CAP_WED").Info.Text =tohorategy.getLang(eLID.Txt,122);
		getSpr("CAP_THI").Info.Text =tohorategy.getLang(eLID.Txt,123);
		getSpr("CAP_FRI").Info.Text =tohorategy.getLang(eLID.Txt,124);
		getSpr("CAP_SAT").Info.Text =tohorategy.getLang(eLID.Txt,125);

		// Counters are indexed by camp number minus one, so camp numbers must lie in 1..4; a unit
		// with CampNo 2 adds to chr[1].
		int[] chr=new int[4]{0,0,0,0};
		foreach(ButaiInfo bi in GI.butai){
			chr[bi.CampNo-1]++;
		}
		int[] ClantAlter=new int[4]{0,0,0,0};
		int[] ClantPowerSpot=new int[4]{0,0,0,0};
		foreach(CellInfo ci in map.build){
			// A cell counts only when Ocp is positive, and then adds to the tally of camp Ocp;
			// e.g. an altar cell with Ocp 3 adds to ClantAlter[2]. One cell can add to both
			// tallies.
			if(ci.getAltar()>=0 && ci.Ocp>0){
				ClantAlter[ci.Ocp-1]+=1;
			}
			if(ci.getPowerSpot()>=0 && ci.Ocp>0){
				ClantPowerSpot[ci.Ocp-1]+=1;
			}
		}
		CampInfo CI;
		CI=map.CampNoData(0);
		getSpr("NAME_1").Info.Text=tohorategy.getLang(eLID.Cmp,CI.nID);
		// The first row's operator text uses entry 110, while rows 2 to 4 all use 111.
		getSpr("OPE_1").Info.Text =tohorategy.getLang(eLID.Txt,110);
		getSpr("CHR_1").Info.Text =string.Format("{0}",chr[0]);
		getSpr("ALT_1").Info.Text =string.Format("{0}",ClantAlter[0]);
		getSpr("PS_1").Info.Text  =string.Format("{0}",ClantPowerSpot[0]);
		getSpr("TUE_1").Info.Text =string.Format("{0}",CI.TUE);
		getSpr("WED_1").Info.Text =string.Format("{0}",CI.WED);
		getSpr("THI_1").Info.Text =string.Format("{0}",CI.THI);
		getSpr("FRI_1").Info.Text =string.Format("{0}",CI.FRI);
		getSpr("SAT_1").Info.Text =string.Format("{0}",CI.SAT);
		CI=map.CampNoData(1);
		getSpr("NAME_2").Info.Text=tohorategy.getLang(eLID.Cmp,CI.nID);
		getSpr("OPE_2").Info.Text =tohorategy.getLang(eLID.Txt,111);
		getSpr("CHR_2").Info.Text =string.Format("{0}",chr[1]);
		getSpr("ALT_2").Info.Text =string.Format("{0}",ClantAlter[1]);
		getSpr("PS_2").Info.Text  =string.Format("{0}",ClantPowerSpot[1]);
		getSpr("TUE_2").Info.Text =string.Format("{0}",CI.TUE);
		getSpr("WED_2").Info.Text =string.Format("{0}",CI.WED);
		getSpr("THI_2").Info.Text =string.Format("{0}",CI.THI);
		getSpr("FRI_2").Info.Text =string.Format("{0}",CI.FRI);
		getSpr("SAT_2").Info.Text =string.Format("{0}",CI.SAT);
		// Rows 3 and 4 are written only when those camps exist; otherwise their sprites keep
		// whatever text they already had.
		if(GI.camp.Count>2){
			CI=map.CampNoData(2);
			getSpr("NAME_3").Info.Text=tohorategy.getLang(eLID.Cmp,CI.nID);
			getSpr("OPE_3").Info.Text =tohorategy.getLang(eLID.Txt,111);
			getSpr("CHR_3").Info.Text =string.Format("{0}",chr[2]);
			getSpr("ALT_3").Info.Text =string.Format("{0}",ClantAlter[2]);
			getSpr("PS_3").Info.Text  =string.Format("{0}",ClantPowerSpot[2]);
			getSpr("TUE_3").Info.Text =string.Format("{0}",CI.TUE);
			getSpr("WED_3").Info.Text =string.Format("{0}",CI.WED);
			getSpr("THI_3").Info.Text =string.Format("{0}",CI.THI);
			getSpr("FRI_3").Info.Text =string.Format("{0}",CI.FRI);
			getSpr("SAT_3").Info.Text =string.Format("{0}",CI.SAT);
		}
		if(GI.camp.Count>3){
			CI=map.CampNoData(3);
			getSpr("NAME_4").Info.Text=tohorategy.getLang(eLID.Cmp,CI.nID);
			getSpr("OPE_4").Info.Text =tohorategy.getLang(eLID.Txt,111);
			getSpr("CHR_4").Info.Text =string.Format("{0}",chr[3]);
			getSpr("ALT_4").Info.Text =string.Format("{0}",ClantAlter[3]);
			getSpr("PS_4").Info.Text  =string.Format("{0}",ClantPowerSpot[3]);
			getSpr("TUE_4").Info.Text =string.Format("{0}",CI.TUE);
			getSpr("WED_4").Info.Text =string.Format("{0}",CI.WED);
			getSpr("THI_4").Info.Text =string.Format("{0}",CI.THI);
			getSpr("FRI_4").Info.Text =string.Format("{0}",CI.FRI);
			getSpr("SAT_4").Info.Text =string.Format("{0}",CI.SAT);
		}
	}
}
