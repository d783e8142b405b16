/*
 * Runs a scripted dialogue scene as a game mode. SetScrCtrl attaches a ScriptCtrl and calls Init,
 * which registers the csf* handlers and the position constants. OnUpdate then calls execute every
 * frame while actMode is PROCESS. Of the handlers, wait, waitClick and ending return true and the
 * rest return false. Clicks, held Control, skip and auto timers move WAITUSER back to PROCESS.
 * When execute returns false the scene reports 0 and resumes the parent mode, and OnModeReturned
 * sends the system dialog's choices on to other overlaid modes.
 */
using UnityEngine;
using System;
using System.Collections;

public class GM_ADV : GameModeEx {
	//  変数
	//  スクリプト制御部
	private ScriptCtrl scrCtrl;
	//  動作モード保存
	private eAdvMode actMode;
	//  ログボタン動きを半透過
	private bool skipMode;
	//  オート送りモード
	//  autoMode<0:無効  autoMode<Time.timeで動作
	//
	private int bTrigSysCfg;
	//  左クリックでのみ
	private float reactTime = -1;
	/// <summary>
	/// Absolute Time.time deadline, read only when positive. For example, AUTOSPEED 8 gives a step
	/// every 8*0.25 = 2 seconds.
	/// </summary>
	private float autoMode = -1;
	/// <summary>
	/// Set by DrawMessage and cleared by OnStart. It decides whether the end of the script appends
	/// a separator to his.
	/// </summary>
	private bool bHistoried;

	//  --- モード開始 ---
	public GM_ADV() : base(){
		UID = 9f;
	}
	
	public override void OnStart() {
		base.OnStart();
		this.bHistoried = false;
	}
	//
	//
	//  毎フレームのアップデート処理
	//
	//  モードアップデート処理
	public override void OnUpdate() {
		//  システム設定は1フレーム遅れて表示
		if ( this.bTrigSysCfg > 0 ) {
			// bTrigSysCfg counts frames after SysBtn sets it to 1. This frame bumps 1 to 2. The
			// next frame sees 2, zeroes it, opens GM_SYSDLG, and the increment leaves it at 1
			// until OnModeReturned from GM_SYSDLG sets it to 0.
			if ( this.bTrigSysCfg>1 ) {
				this.bTrigSysCfg = 0;
				OverlapMode(eGAMEMODE.GM_SYSDLG, true);
			}
			this.bTrigSysCfg++;
		}

		// WAITUSER has no case here; only the auto, click and skip checks below leave it.
		switch (this.actMode) {
		case eAdvMode.PROCESS:
			((TOHORATEGY)gameMgr).gi.advLine = this.scrCtrl.globalLine;
			
			// gi.advLine is copied from globalLine just before each execute call, so it tracks the
			// script position frame by frame.
			if ( this.scrCtrl.execute() == true ) {
				//  ロード中
			} else {
				//  終了処理
				if ( this.bHistoried == true ) {
					string saBackLine = "－－－－－－－－－－－－－－－－－－－－－－－－－－－－－\r\n\r\n";
					((TOHORATEGY)gameMgr).his.Add(saBackLine);
				}
				// 0 marks a normal end of script, while csfWinGame reports 5 for the ending.
				gameMgr.returnValue.Value = 0;
				((TOHORATEGY)gameMgr).gi.advLine = -1;
				// Clearing skip and auto keeps them from carrying into the next scene.
				this.skipMode = false; this.autoMode = -1;
				ResumeMode();
			}
			break;
		case eAdvMode.WAITTIME:
			// reactTime is the deadline csfWait set; once passed, the script resumes on the next
			// frame.
			if ( Time.time > this.reactTime ) {
				this.reactTime = -1;
				this.actMode = eAdvMode.PROCESS;
			}
			break;
		}

		//  オートモードのチェック
		if ( this.autoMode > 0 && Time.time > this.autoMode && this.actMode == eAdvMode.WAITUSER ) {
			// Auto advance only fires while waiting for a click, then schedules the next step from
			// now.
			this.actMode = eAdvMode.PROCESS;
			this.autoMode = Time.time + gameMgr.sysInfo.AUTOSPEED*0.25f;
		}
		if ( Input.GetMouseButtonUp(0) ) {
			// Releases over a button sprite are left to OnLClick and do not advance the text.
			if ( gameMgr.nowSprite == null || gameMgr.nowSprite.Info.Type != eSpriteType.ST_BUTTON ) {
				if ( this.actMode == eAdvMode.WAITUSER ) {
					// After CloseBtn hides both frames, a click neither advances nor re-shows them
					// here.
					if ( getSpr("MsgFrame_0").Info.Visible == true || getSpr("MsgFrame_1").Info.Visible == true ) {
						this.actMode = eAdvMode.PROCESS;
						// A manual click cancels skip and auto modes.
						this.skipMode = false; this.autoMode = -1;
					} else {
						//  メッセージテキスト上でないためスルー
					}
				} else {
					//  セリフ表示中でないためスルー
				}
			}
		}
		// Holding LeftControl or skipMode advances on every frame spent in WAITUSER, without
		// clearing skipMode.
		if ( Input.GetKey(KeyCode.LeftControl)==true || this.skipMode==true ) {
			if ( this.actMode == eAdvMode.WAITUSER ) {
				this.actMode = eAdvMode.PROCESS;
			}
		}
	}

	//
	//  左クリック
	//
	public override void OnLClick(object obj) {
		// obj must be a Sprite, or the cast throws.
		Sprite spr = (Sprite)obj;
		Debug.Log("OnLClick : " + spr.Info.Name);

		switch (spr.Info.getName()) {
		case "BackBtn":
			// OverlapMode must make GM_HISTORY the CurrentMode before the cast on the next line.
			OverlapMode(eGAMEMODE.GM_HISTORY, true);
		((GM_HISTORY)(gameMgr.CurrentMode)).setHistory(((TOHORATEGY)gameMgr).his);
			break;
		case "SkipBtn":
			this.skipMode = true;
			break;
		case "AutoBtn":
			// Starts auto mode and marks the button toggled.
			this.autoMode = Time.time + gameMgr.sysInfo.AUTOSPEED*0.25f;
			spr.Info.Toggled = true;
			break;
		case "SysBtn":
			string path = Application.persistentDataPath;
			// On Android the prefix is emptied, so the capture path starts at /GYDNSave.
			if(Application.platform == RuntimePlatform.Android) {
				path = string.Empty;
			}
			Application.CaptureScreenshot(path + "/GYDNSave/temp.", 1);
			gameMgr.Wait(1);
			// The dialog is not opened here; OnUpdate opens it a frame later through bTrigSysCfg.
			this.bTrigSysCfg = 1;
			break;
		case "CloseBtn":
			// The message windows are hidden only while a line waits for a click.
			if ( this.actMode == eAdvMode.WAITUSER ) {
				showMsgWindow(0, false);
				showMsgWindow(1, false);
			}
			break;
		}


	}

	//
	// 他モードからの返却
	//
	public override void OnModeReturned(object obj) {
		base.OnModeReturned(obj);

		// The system dialog returns 1 to 6 in returnValue.Value, and each value opens a different
		// overlay.
		if ( gameMgr.returnValue.From == eGAMEMODE.GM_SYSDLG ) {
			this.bTrigSysCfg = 0;
			switch (gameMgr.returnValue.Value) {
			case 1: /* SAVE */
				// Save mode passes false and also hooks onPreLoad to GM_MAP's PreLoad. Load mode,
				// below, calls prepareSave first and passes true.
				OverlapMode(eGAMEMODE.GM_SAVELOAD, true);
				((GM_SAVELOAD)(gameMgr.CurrentMode)).setSaveLoadMode(false);
				((GM_SAVELOAD)(gameMgr.CurrentMode)).onPreLoad = ((GM_MAP)gameMgr.GetMode(eGAMEMODE.GM_MAP)).PreLoad;
				break;
			case 2: /* LOAD */
				((GM_MAP)gameMgr.GetMode(eGAMEMODE.GM_MAP)).prepareSave();
				OverlapMode(eGAMEMODE.GM_SAVELOAD, true);
				((GM_SAVELOAD)(gameMgr.CurrentMode)).setSaveLoadMode(true);
				break;
			case 3: /* CONFIG */
				OverlapMode(eGAMEMODE.GM_CONFIG, true);
				break;
			case 4: /* RESET */
				// RESET triggers nothing from this mode.
				break;
			case 5: /* EXIT */
				// Exit asks for confirmation, and the answer comes back through the GM_YESNODLG
				// check below.
				OverlapMode(eGAMEMODE.GM_YESNODLG, true);
				((GM_YESNODLG)(gameMgr.CurrentMode)).setText("ゲームを中断しますか？");
				break;
			case 6: /* BACKLOG */
				OverlapMode(eGAMEMODE.GM_HISTORY, true);
				((GM_HISTORY)(gameMgr.CurrentMode)).setHistory(((TOHORATEGY)gameMgr).his);
				break;
			}
		}
		//  セーブ・ロードからの戻り、だが、リセットの可能性がある
//		　　　リセットはValueが100未満のため
		if ( gameMgr.returnValue.From == eGAMEMODE.GM_SAVELOAD && gameMgr.returnValue.Value > 99 ) {
			// Values above 99 end the scene with skip and auto cleared.
			this.skipMode = false; this.autoMode = -1;
			ResumeMode();
		}
		//  ゲーム終了からの戻り
		if ( gameMgr.returnValue.From == eGAMEMODE.GM_YESNODLG && gameMgr.returnValue.Value == 0 ) {
			this.skipMode = false; this.autoMode = -1;
			// A YESNODLG answer of 0 resumes with 5, the same code the ending uses, and clears
			// advLine.
			ResumeMode(5);
			((TOHORATEGY)gameMgr).gi.advLine = -1;
		}
	}
	
	//  --- ジャンプ指定ラベルへ ---
	public void JumpLabel(string label) {
		// Setting PROCESS makes the next OnUpdate run from the label even if the scene was waiting
		// for a click or a timer.
		scrCtrl.Jump(label);
		actMode = eAdvMode.PROCESS;
	}
	
	public void GlobalJump(int line) {
		scrCtrl.GlobalJump(line);
		actMode = eAdvMode.PROCESS;
	}
	
	//  --- スクリプト制御クラスを紐づける ---
	public void SetScrCtrl(ScriptCtrl scr) {
		// This must be called before the first OnUpdate, since execute and every handler use
		// scrCtrl.
		scrCtrl= scr;
		
		Init();
		((TOHORATEGY)gameMgr).gi.advLine = 0;
	}

	//  --- 初期化 ---
	public void Init() {
		//  スクリプト制御部に文字列演算と判定処理、ファンク登録
		//  ログ出力
		scrCtrl.addFunc("log",new ScriptFunc(csfAddLine));
		scrCtrl.addFunc("logValue",new ScriptFunc(csfAddLineValue));
		//  立ち絵表示制御
		scrCtrl.addFunc("dispStd",new ScriptFunc(csfDispStd));
		//  メッセージ行名表示
		scrCtrl.addFunc("dispName",new ScriptFunc(csfDispName));
		//  セリフ表示制御
		scrCtrl.addFunc("dispSerif",new ScriptFunc(csfDispSerif));
		//  セリフ語のSE再生
		scrCtrl.addFunc("playSe",new ScriptFunc(csfDispSe));
		// wait and waitClick change actMode and return true. ending maps to csfWinGame, which
		// leaves the mode.
		scrCtrl.addFunc("wait",new ScriptFunc(csfWait));
		scrCtrl.addFunc("waitClick",new ScriptFunc(csfWaitClick));
		scrCtrl.addFunc("ending",new ScriptFunc(csfWinGame));
		scrCtrl.addFunc("colorStd",new ScriptFunc(csfColorStd));
		scrCtrl.addFunc("InstallAltar",new ScriptFunc(csfInstallAltar));
		// Script names AddCrad and AppendCrad are matched exactly as written.
		scrCtrl.addFunc("AddCrad",new ScriptFunc(csfAddCrad));
		scrCtrl.addFunc("AppendCrad",new ScriptFunc(csfAppendCrad));
		
		//  事前ロードすべきリソースを登録
		//  中心値の参照定数
		scrCtrl.setValue("bottom","0");	scrCtrl.setValue("top","1");	scrCtrl.setValue("middle","2");
		// With the previous line, these are names the handlers resolve through getValue before
		// int.Parse, so a layer argument can be a word. top and center both give 1, and middle and
		// left both give 2.
		scrCtrl.setValue("center","1");	scrCtrl.setValue("left","2");	scrCtrl.setValue("right","3");
		
		if ( gameMgr.isDebugMode() == true ) {
		}
	}
	//
	//
	//  セリフとネーム表示
	//
	public void DrawTalker(int layer,string text) {
		// Each layer has a normal sprite plus SU and SD variants, and all three get the same text
		// and visibility.
		Sprite TalkSpr,TalkSprS,TalkSprY;				///  通常、<　>状態
		TalkSpr = getSpr("NameLabel_"+layer);
		TalkSprS = getSpr("NameLabelSU_"+layer);
		TalkSprY = getSpr("NameLabelSD_"+layer);
		// Only the normal sprite is null-checked; the SU and SD sprites are used as found.
		if ( TalkSpr == null ) {
			return;
		}
		TalkSpr.Info.Text = text;
		TalkSprS.Info.Text = text;
		TalkSprY.Info.Text = text;

		// An empty name hides all three labels.
		if ( text.Length == 0 ) {
			TalkSpr.Info.Visible = false;
			TalkSprS.Info.Visible = false;
			TalkSprY.Info.Visible = false;
		} else {
			TalkSpr.Info.Visible = true;
			TalkSprS.Info.Visible = true;
			TalkSprY.Info.Visible = true;
		}
	}
	//
	//
	//  セリフ表示
	//
	public void DrawMessage(int layer,string text) {
		// Marks that at least one line was shown, so the end of the script adds a separator.
		this.bHistoried = true;
		Sprite TalkSpr,TalkSprS,TalkSprY;				///  通常、<　>状態
		TalkSpr = getSpr("Msg_"+layer);
		TalkSprS = getSpr("MsgSU_"+layer);
		TalkSprY = getSpr("MsgSD_"+layer);
		if ( TalkSpr == null ) {
			return;
		}
		TalkSpr.Info.Text = text;
		TalkSprS.Info.Text = text;
		TalkSprY.Info.Text = text;
		// Builds a history entry from the current name label and the new text, with <BR> turned
		// into line breaks. For example, name A with Hi<BR>there becomes A, Hi and there on
		// separate lines, followed by a blank line.
		string temp = getSpr("NameLabel_"+layer).Info.Text + "\r\n";
		temp = temp + getSpr("Msg_"+layer).Info.Text + "\r\n\r\n";
		temp = temp.Replace("<BR>","\r\n");
		((TOHORATEGY)gameMgr).his.Add(temp);
		// Empty text still adds an entry, but hides the whole window for that layer, stand picture
		// included.
		if ( text.Length == 0 ) {
			showMsgWindow(layer, false);
		} else {
			showMsgWindow(layer, true);
		}
	}
	//
	//
	//  立ち絵表示
	//
	public void DrawStand(string fname,int layer,int alpha) {
		string slot = "STD"+layer;
		string sname = "C000_"+layer;
		Sprite StandSpr;
		StandSpr = getSpr(slot);
		if ( StandSpr == null ) {
			return;
		}
		if ( fname.Length == 0 ) {
			StandSpr.Info.Visible = false;
		} else {
			// The texture is reloaded under the key C000_<layer> and then read back from texlist
			// under that key.
			gameMgr.ReloadTexture(sname,fname);
			StandSpr.Texture = (Texture2D)gameMgr.SM.texCtrl.texlist[sname];
			StandSpr.Info.UW = StandSpr.Texture.width;
			StandSpr.Info.VH = StandSpr.Texture.height;
			// Scale is sprite size over texture size; a 512 wide sprite showing a 1024 wide
			// texture gets 0.5.
			StandSpr.Info.scaleU = (float)StandSpr.Info.Width/(float)StandSpr.Info.UW;
			StandSpr.Info.scaleV = (float)StandSpr.Info.Height/(float)StandSpr.Info.VH;
			StandSpr.Info.Visible = true;
			// alpha is a percentage applied to red, green and blue as brightness, so 50 gives 0.5
			// each. The alpha channel is not set.
			StandSpr.Info.Red = (float)alpha/100;
			StandSpr.Info.Blue = (float)alpha/100;
			StandSpr.Info.Green = (float)alpha/100;
		}
	}
	//
	//  立ち絵カラー
	//
	public void ColorStand(int layer,int r,int g,int b) {
		string slot = "STD"+layer;
		string sname = "000_STD"+layer.ToString("000");
		Sprite StandSpr;
		StandSpr = getSpr(slot);
		if ( StandSpr == null ) {
			return;
		}
		// Channels in 0 to 255 become 0 to 1; 128 gives about 0.502.
		StandSpr.Info.Red = ((float)r)/255;
		StandSpr.Info.Green = ((float)g)/255;
		StandSpr.Info.Blue = ((float)b)/255;
	}
    //  ------------------------
    //  画面上のスプライトを消す
    //  ------------------------
	public void showMsgWindow(int n,bool tf) {
		// Only layers 0 and 1 exist; any other n changes nothing.
		if ( n==0 ) {
			getSpr("MsgFrame_0").Info.Visible = tf;
			getSpr("STD0").Info.Visible = tf;
			getSpr("NameLabelSU_0").Info.Visible = tf;
			getSpr("NameLabelSD_0").Info.Visible = tf;
			getSpr("NameLabel_0").Info.Visible = tf;
			getSpr("MsgSU_0").Info.Visible = tf;
			getSpr("MsgSD_0").Info.Visible = tf;
			getSpr("Msg_0").Info.Visible = tf;
		} if ( n==1 ) {
			getSpr("MsgFrame_1").Info.Visible = tf;
			getSpr("STD1").Info.Visible = tf;
			getSpr("NameLabelSU_1").Info.Visible = tf;
			getSpr("NameLabelSD_1").Info.Visible = tf;
			getSpr("NameLabel_1").Info.Visible = tf;
			getSpr("MsgSU_1").Info.Visible = tf;
			getSpr("MsgSD_1").Info.Visible = tf;
			getSpr("Msg_1").Info.Visible = tf;
		}
	}
    
    /// <summary>
    /// Writes the raw argument to the Unity log and lets the script continue.
    /// </summary>
    public bool csfAddLine(string argv) {
		Debug.Log(argv);
		return false;
	}
    /// <summary>
    /// Logs the value of the named script variable, not the name itself.
    /// </summary>
    public bool csfAddLineValue(string argv) {
		Debug.Log(scrCtrl.getValue(argv));
		return false;
	}
    public bool csfAddCrad(string argv) {
		// Does nothing when isAlready returns true.
		if ( tohorategy.isAlready() == true ) {
			return false;
		}
		
		// Splits on single spaces and drops empty pieces, so repeated spaces are tolerated.
		string[] saArgv = argv.Split(new char[] { ' ' });
		ArrayList TokenCode = new ArrayList();
		foreach (string s in saArgv) {
			if (0 != s.Length) {
				TokenCode.Add(s);
			}
		}
		// Only an owner of USER, in any case, is handled. Fewer than two tokens makes the
		// ArrayList index throw.
		if ( ((string)TokenCode[0]).ToUpper() == "USER" ) {
			string CardName = ((string)TokenCode[1]).ToUpper();
			Debug.Log("csfAddCrad " + CardName);
			tohorategy.UserDeck.AddNew(tohorategy.CharaData(CardName));
		}
		return false;
	}
    public bool csfAppendCrad(string argv) {
		if ( tohorategy.isAlready() == true ) {
			return false;
		}
		
		string[] saArgv = argv.Split(new char[] { ' ' });
		ArrayList TokenCode = new ArrayList();
		foreach (string s in saArgv) {
			if (0 != s.Length) {
				TokenCode.Add(s);
			}
		}
		if ( ((string)TokenCode[0]).ToUpper() == "USER" ) {
			string BasCardName = ((string)TokenCode[1]).ToUpper();
			string AppendCardName = ((string)TokenCode[2]).ToUpper();
			// Finds the base card's index, adds the new card, then links them with Append(cardsn,
			// appendsn, -1).
			int cardsn = tohorategy.UserDeck.Indexof(BasCardName);
			Debug.Log("csfAddCrad " + cardsn + " " + AppendCardName);
			int appendsn = tohorategy.UserDeck.AddNew(tohorategy.CharaData(AppendCardName));
			tohorategy.UserDeck.Append(cardsn, appendsn, -1);;
		}
		return false;
	}

	public bool csfInstallAltar(string argv) {
		string[] saArgv = argv.Split(new char[] { ' ' });
		ArrayList TokenCode = new ArrayList();
		foreach (string s in saArgv) {
			if (0 != s.Length) {
				TokenCode.Add(s);
			}
		}
		// Each token is a variable name resolved through getValue before parsing. Unparsable
		// values throw FormatException.
		int campid = int.Parse(scrCtrl.getValue((string)TokenCode[0]));
		int levid = int.Parse(scrCtrl.getValue((string)TokenCode[1]));
		int heart = int.Parse(scrCtrl.getValue((string)TokenCode[2]));

		// campid counts from 1, so camp 1 is element 0.
		CampInfo CmpInf = (CampInfo)((TOHORATEGY)gameMgr).gi.camp[campid-1];
		((GM_MAP)(gameMgr.GetMode(parentMode))).InstallAltar(campid, levid, heart, CmpInf.Capital.x, CmpInf.Capital.y);
		return false;
	}
    public bool csfColorStd(string argv) {
		string[] saArgv = argv.Split(new char[] { ' ' });
		ArrayList TokenCode = new ArrayList();
		foreach (string s in saArgv) {
			if (0 != s.Length) {
				TokenCode.Add(s);
			}
		}
		// Expects four tokens: layer, then red, green and blue in 0 to 255.
		int layer = int.Parse(scrCtrl.getValue((string)TokenCode[0]));
		int r = int.Parse(scrCtrl.getValue((string)TokenCode[1]));
		int g = int.Parse(scrCtrl.getValue((string)TokenCode[2]));
		int b = int.Parse(scrCtrl.getValue((string)TokenCode[3]));
		ColorStand(layer, r, g, b);
		return false;
	}
    public bool csfDispStd(string argv) {
		string[] saArgv = argv.Split(new char[] { ' ' });
		ArrayList TokenCode = new ArrayList();
		foreach (string s in saArgv) {
			if (0 != s.Length) {
				TokenCode.Add(s);
			}
		}
		int layer = int.Parse(scrCtrl.getValue((string)TokenCode[0]));
		// The file name is taken literally, not through getValue. Because empty tokens are
		// dropped, it is never empty here.
		string fname = (string)TokenCode[1];
		int alpha = int.Parse(scrCtrl.getValue((string)TokenCode[2]));
		DrawStand(fname,layer,alpha);
		return false;
	}
    public bool csfDispName(string argv) {
		string[] saArgv = argv.Split(new char[] { ' ' });
		ArrayList TokenCode = new ArrayList();
		foreach (string s in saArgv) {
			if (0 != s.Length) {
				TokenCode.Add(s);
			}
		}
		int layer = int.Parse(scrCtrl.getValue((string)TokenCode[0]));
		// Text is a single token, so a name containing a space keeps only its first word.
		string text = (string)TokenCode[1];
		DrawTalker(layer,text);
		return false;
	}
    public bool csfDispSerif(string argv) {
		string[] saArgv = argv.Split(new char[] { ' ' });
		ArrayList TokenCode = new ArrayList();
		foreach (string s in saArgv) {
			if (0 != s.Length) {
				TokenCode.Add(s);
			}
		}
		int layer = int.Parse(scrCtrl.getValue((string)TokenCode[0]));
		// As with names, only the first space-free token is shown. Line breaks in the text must be
		// written as <BR>.
		string text = (string)TokenCode[1];
		DrawMessage(layer,text);
		return false;
	}
    public bool csfDispSe(string argv) {
		gameMgr.PlaySe(argv.Trim(), false);
		return false;
	}
    public bool csfWait(string argv) {
		this.actMode = eAdvMode.WAITTIME;
		// The argument is seconds; 1.5 resumes the script 1.5 seconds after this call.
		this.reactTime = Time.time + float.Parse(argv);
		return true;
	}
    public bool csfWaitClick(string argv) {
		this.actMode = eAdvMode.WAITUSER;
		return (true);
	}
    public bool csfWinGame(string argv) {
		string[] saArgv = argv.Split(new char[] { ' ' });
		ArrayList TokenCode = new ArrayList();
		foreach (string s in saArgv) {
			if (0 != s.Length) {
				TokenCode.Add(s.ToLower());
			}
		}
		((TOHORATEGY)gameMgr).SysSaveData();
		// 5 tells the parent the game was won, unlike the 0 of a normal script end.
		gameMgr.returnValue.Value = 5;
		((TOHORATEGY)gameMgr).gi.advLine = -1;
		this.skipMode = false; this.autoMode = -1;
		ResumeMode();
		return (true);
	}
}
