/*
 * Runs the settings screen. Four sliders cover music volume, sound-effect volume, speed and auto
 * speed. Each slider is bound to two sprites, seeded from gameMgr.sysInfo and wired to a change
 * handler that writes the slider value straight back into sysInfo. Nothing is persisted while
 * sliding: tohorategy.SysSaveData runs only when the OK button is clicked, or Escape is held while
 * that button is visible, and then the mode removes itself. The mouse-button handlers keep slider
 * dragging confined to the slider that was pressed.
 */
using UnityEngine;

public class GM_CONFIG : GameModeEx {
	private bool bChrno=false;
	private float startChrno;
	CtrlSlider sliderBGM =new CtrlSlider();
	CtrlSlider sliderSE  =new CtrlSlider();
	CtrlSlider sliderSPEED=new CtrlSlider();
	CtrlSlider sliderAUTO =new CtrlSlider();

/********************************************/
// 初期化
/********************************************/

	public GM_CONFIG(){
		UID=(float)eGAMEMODE.GM_CONFIG;
	}

	public override void OnStart(){
		base.OnStart();

// 音量設定
		RegistCtrl(sliderBGM);
		Debug.Log ("OnStart:"+getSpr("SliderBG_BGM").Info.Name);
		sliderBGM.RegistSpr(getSpr("SliderBG_BGM").Info.Name,eCtrl.BG);
		sliderBGM.RegistSpr(getSpr("Slider_BGM").Info.Name  ,eCtrl.Slider);
		sliderBGM.value=gameMgr.sysInfo.BGM_Volume;
		sliderBGM.Init();
		sliderBGM.OnChange=BGMonChange;

// 音量設定
		RegistCtrl(sliderSE);
		sliderSE.RegistSpr(getSpr("SliderBG_SE").Info.Name,eCtrl.BG);
		sliderSE.RegistSpr(getSpr("Slider_SE").Info.Name  ,eCtrl.Slider);
		sliderSE.value=gameMgr.sysInfo.SE_Volume;
		sliderSE.Init();
		sliderSE.OnChange=SEonChange;

// スピード設定
		RegistCtrl(sliderSPEED);
		sliderSPEED.RegistSpr(getSpr("SliderBG_SPEED").Info.Name,eCtrl.BG);
		sliderSPEED.RegistSpr(getSpr("Slider_SPEED").Info.Name  ,eCtrl.Slider);
		sliderSPEED.value=gameMgr.sysInfo.SPEED;
		sliderSPEED.Init();
		sliderSPEED.OnChange=SPEEDonChange;

		RegistCtrl(sliderAUTO);
		sliderAUTO.RegistSpr(getSpr("SliderBG_AUTO").Info.Name,eCtrl.BG);
		sliderAUTO.RegistSpr(getSpr("Slider_AUTO").Info.Name  ,eCtrl.Slider);
		sliderAUTO.value=gameMgr.sysInfo.AUTOSPEED;
		sliderAUTO.Init();
		sliderAUTO.OnChange=AUTOonChange;

		getSpr("Lbl_BGM").Info.Text        =tohorategy.getLang(eLID.Txt,41);
		getSpr("Lbl_BGM").Info.FontHeight  =eFONTSIZE.FS_NORMAL;
		getSpr("Lbl_SE").Info.Text         =tohorategy.getLang(eLID.Txt,42);
		getSpr("Lbl_SE").Info.FontHeight   =eFONTSIZE.FS_NORMAL;
		getSpr("Lbl_SPEED").Info.Text      =tohorategy.getLang(eLID.Txt,43);
		getSpr("Lbl_SPEED").Info.FontHeight=eFONTSIZE.FS_NORMAL;
		getSpr("Lbl_AUTO").Info.Text      =tohorategy.getLang(eLID.Txt,44);
		getSpr("Lbl_AUTO").Info.FontHeight=eFONTSIZE.FS_NORMAL;
	}

/***************************************************/
// Update(毎フレーム毎に呼ばれる処理)
/***************************************************/
	// Update is called once per frame
	public override void OnUpdate(){
		float nowTime =Time.time;
		// Escape counts only while Btn_OK is shown, so it saves and closes by the same path as
		// clicking OK.
		if(Input.GetKey(KeyCode.Escape) && getSpr("Btn_OK").Info.Visible){
			tohorategy.SysSaveData();
			gameMgr.PlaySe("se099");
			RemoveMode();
		}
	}

	public override void OnLClick(object obj){
		Sprite spr=(Sprite)obj;
		switch (spr.Info.getName()){
		case "Btn_OK":
			tohorategy.SysSaveData();
			gameMgr.PlaySe("se099");
			RemoveMode();
			break;
		}
	}

	public override void OnLButtonUp(object obj){
		Sprite spr=(Sprite)obj;
		// Releasing the button anywhere ends the drag on every slider, since the release may land
		// outside the slider being dragged.
		sliderBGM.SliderOnButtonUp(null);
		sliderSE.SliderOnButtonUp(null);
		sliderSPEED.SliderOnButtonUp(null);
		sliderAUTO.SliderOnButtonUp(null);
	}

	public override void OnLButtonDown(object obj){
		Sprite spr=(Sprite)obj;
		if(getSpr("Chirno")==spr){
			startChrno=Time.time;
		}
		// Pressing anything other than a given slider's knob releases that slider, so at most the
		// pressed slider stays in a drag state before the base handler runs.
		if(spr!=getSpr("Slider_BGM")){
			sliderBGM.SliderOnButtonUp(null);
		}
		if(spr!=getSpr("Slider_SE")){
			sliderSE.SliderOnButtonUp(null);
		}
		if(spr!=getSpr("Slider_SPEED")){
			sliderSPEED.SliderOnButtonUp(null);
		}
		if(spr!=getSpr("Slider_AUTO")){
			sliderAUTO.SliderOnButtonUp(null);
		}
		base.OnLButtonDown(obj);
	}

	/// <summary>
	/// Music volume is the only setting applied at once, through SetBGMVolume; the other three
	/// handlers only store the value.
	/// </summary>
	void BGMonChange(object obj){
		// The slider value is narrowed to short for storage in sysInfo.
		gameMgr.sysInfo.BGM_Volume=(short)sliderBGM.value;
		gameMgr.SetBGMVolume(sliderBGM.value);
	}
	void SEonChange(object obj){
		gameMgr.sysInfo.SE_Volume=(short)sliderSE.value;
	}
	void AUTOonChange(object obj){
		gameMgr.sysInfo.AUTOSPEED=(short)sliderAUTO.value;
	}
	void SPEEDonChange(object obj){
		gameMgr.sysInfo.SPEED=(short)sliderSPEED.value;
	}

	public override void OnModeReturned(object obj){
		base.OnModeReturned(obj);
		eGAMEMODE subGM=gameMgr.returnValue.From;
		switch(subGM){
		case eGAMEMODE.GM_OKDLG:
			break;
		}
	}

}
