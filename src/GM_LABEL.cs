/*
 * Shows a win or lose banner timed from OnStart. Over 0.5 s it fades in while sliding from its
 * layout X to the centre, then holds until 1 s and plays its sound once. It then fades while
 * sliding toward X 0, and after 1.5 s removes the mode with the label number as its result.
 */
using UnityEngine;

public class GM_LABEL : GameMode{
	float	sTime;
	Sprite	DispSpr;
	int		cx;
	int		c0;
	bool	bse=true;
	string	seFile;
	int		nLabel;

	public GM_LABEL(){
		UID=(float)eGAMEMODE.GM_LABEL;
	}

/********************************************/
// 初期化
/********************************************/
	public override void OnStart(){
		sTime=Time.time;
	}

/***************************************************/
// Update(毎フレーム毎に呼ばれる処理)
/***************************************************/
	public override void OnUpdate(){
		if(DispSpr==null){return;}
		float nowTime =Time.time;
		if(nowTime - sTime < 0.5f){
			DispSpr.Info.Alpha=(nowTime-sTime)/0.5f;
			// At 0.25 s alpha is 0.5, so X is halfway from c0 to cx.
			DispSpr.Info.X=(int)((cx-c0)*DispSpr.Info.Alpha+c0);
		}else if(nowTime - sTime < 1.0f){
			DispSpr.Info.Alpha=1.0f;
			DispSpr.Info.X=cx;
			if(bse){
				gameMgr.PlaySe(seFile,false);
				bse=false;
			}
		}else if(nowTime - sTime < 1.5f){
			DispSpr.Info.Alpha=(1.5f-nowTime+sTime)/0.5f;
			DispSpr.Info.X=(int)(cx*DispSpr.Info.Alpha);
		}else{
			RemoveMode(nLabel);
		}
	}

	public void setLabel(int n){
		bse=true;
		nLabel=n;
		if(n==0){
			DispSpr=getSpr("WinLbl");
			c0=DispSpr.Info.X;
			// Centres the sprite; e.g. idWidth 800 and width 200 give cx 300.
			cx=(gameMgr.idWidth-DispSpr.Info.Width)/2;
			seFile="se097";
			DispSpr.Info.Visible=true;
		}else if(n==1){
			DispSpr=getSpr("LoseLbl");
			c0=DispSpr.Info.X;
			cx=(gameMgr.idWidth-DispSpr.Info.Width)/2;
			seFile="se096";
			DispSpr.Info.Visible=true;
		}
	}
}
