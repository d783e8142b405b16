/*
 * Shows a scrolling log. setHistory takes a list of strings and starts at the last four entries,
 * and UpdateHistory concatenates every entry from nowLine to the end into HIS_TEXT. Scrolling
 * comes from the up and down buttons, or from a vertical drag whose length becomes momentum that
 * OnUpdate spends one line per frame.
 */
using System;
using System.Collections;
using UnityEngine;

public class GM_HISTORY : GameMode {
	ArrayList his;
	int		nowLine;
	float	decay=2.0f;
	Vector3	accel;
	Vector3	posStart;
/***************************************************/
// 初期化
/***************************************************/
	public GM_HISTORY(){
		UID=(float)eGAMEMODE.GM_HISTORY;
	}

	public override void OnStart(){
		getSpr("HIS_TEXT").Info.FontHeight=eFONTSIZE.FS_LARGE;
		getSpr("HIS_TEXT").OnLButtonDown   =new Sprite._OnButtonDown(OnBGButtonDown);
		getSpr("HIS_TEXT").OnLButtonUp     =new Sprite._OnButtonUp(OnBGButtonUp);
	}

	public override void OnUpdate(){
		if(Input.GetKey(KeyCode.Escape) && getSpr("Btn_BACK").Info.Visible){
			RemoveMode();
		}
		if(Input.GetKey(KeyCode.F12) && gameMgr.isDebugMode()){
			Debug.Log(getSpr("HIS_TEXT").Info.Text);
		}
		// Only y survives in accel, so positive y scrolls down. A drag of 60 units down gives
		// accel.y 6: frames step down at 6 and at 4, leaving 2, which no longer exceeds decay, so
		// two lines scroll.
		if(accel.magnitude>decay){
			if(accel.y<0){
				DoUp();
				accel.y+=decay;
			}else{
				DoDown();
				accel.y-=decay;
			}
		}
	}

	public override void OnLClick(object obj){
		Sprite spr=(Sprite)obj;
		switch(spr.Info.getName()){
		case "Btn_UP":
			DoUp();
			break;
		case "Btn_DOWN":
			DoDown();
			break;
		case "Btn_BACK":
			RemoveMode();
			break;
		}
	}

	public bool OnBGButtonDown(object obj){
		posStart=gameMgr.nowCursor;
		return true;
	}

	public bool OnBGButtonUp(object obj){
		accel=gameMgr.nowCursor-posStart;
		accel.x=0;
		accel.z=0;
		accel/=10.0f;
		return true;
	}
	public void setHistory(ArrayList al){
		his=al;
		nowLine=Math.Max(0,al.Count-4);
		UpdateHistory();
	}

	void DoUp(){
		nowLine--;
		if(nowLine<0){
			nowLine=0;
			accel=Vector3.zero;
		}
		UpdateHistory();
	}

	void DoDown(){
		nowLine++;
		if(nowLine>=his.Count){
			nowLine=his.Count-1;
			accel=Vector3.zero;
		}
		UpdateHistory();
	}

	void UpdateHistory(){
		getSpr("HIS_TEXT").Info.Text=string.Empty;
		for(int i=nowLine;i<his.Count;i++){
			getSpr("HIS_TEXT").Info.Text+=(string)his[i];
		}
	}

}
