/*
 * Drives the start-up sequence as a per-frame state machine over step. It plays the logo movie,
 * loads the warning image and fades it in over one second, holds it for one more, and fades it out
 * over a second. It then plays the opening movie and switches to the title menu. If either movie
 * fails to load, its wait is skipped. A mouse press during the opening movie, or Escape in debug
 * mode at any step, jumps to the final two steps. The START handler sends an account-creation or
 * login request through tohorategy.DB.
 */
using UnityEngine;

public class GM_LOGO : GameMode {
	//ロゴ表示のステップ
	eLOGO_STEP step;
	float timer;
	MovieTexture movTexture;
	TOHORATEGY tohorategy;
	public GM_LOGO(){
	}

/***************************************************/
// 初期化
/***************************************************/
	public override void OnStart(){
		// gameMgr is cast to TOHORATEGY here so the START handler can reach its DB.
		tohorategy=(TOHORATEGY)gameMgr;
//	最初はLOGOを表示
		step=eLOGO_STEP.lsDISP_LOGO;

		timer=Time.time;
		getSpr("LOGO").Info.Visible=false;
		
		movTexture=(MovieTexture)Resources.Load("Movie/sw_logo");
		// Returning early leaves movTexture null, which the lsDISP_LOGO step treats as a finished
		// movie.
		if(movTexture==null){
			Debug.Log ("movTexture is null");
			return;
		}
		gameMgr.setMovieTexture(movTexture);
		
		movTexture.Play ();
		gameMgr.audio.Play();
	}

/***************************************************/
// Update(毎フレーム毎に呼ばれる処理)
/***************************************************/
	// Update is called once per frame
	public override void OnUpdate(){
		float nowTime =Time.time;
		if(Input.GetMouseButton(0) && step==eLOGO_STEP.lsWAIT_MOVIE){
			movTexture.Stop ();
			gameMgr.audio.Stop();
			step=eLOGO_STEP.lsCHECKING;
			timer=Time.time;
		}
		if(gameMgr.isDebugMode() && Input.GetKey(KeyCode.Escape)){
			step=eLOGO_STEP.lsCHECKING;
		}
		
		switch(step){
//初のLOGOムービー再生が終了したか？
		case eLOGO_STEP.lsDISP_LOGO:
			if(movTexture==null || !movTexture.isPlaying){
				step=eLOGO_STEP.lsDISP_WARNING;
				gameMgr.ReloadTexture("LOGO", "WARNING");
				getSpr("LOGO").Texture=(Texture2D)gameMgr.SM.texCtrl.texlist["LOGO"];
				getSpr("LOGO").Info.Visible=true;
				gameMgr.setAlpha(0.0f);
				timer=nowTime;
			}
			break;
		
//毎度のOPムービー再生開始
		case eLOGO_STEP.lsPLAY_MOVIE:
			movTexture=(MovieTexture)Resources.Load("Movie/opmv");
			if(movTexture==null){
				step=eLOGO_STEP.lsCHECKING;
				break;
			}
			gameMgr.setMovieTexture(movTexture);
			movTexture.Play ();
			gameMgr.audio.Play();
			step=eLOGO_STEP.lsWAIT_MOVIE;
			break;
//毎度のOPムービー再生が終了したか？
		case eLOGO_STEP.lsWAIT_MOVIE:
			if(!movTexture.isPlaying){
				// モービーが終了した
				step=eLOGO_STEP.lsCHECKING;
				timer=nowTime;
			}
			break;
//警告とかを表示する
		case eLOGO_STEP.lsDISP_WARNING:
			if(nowTime - timer < 1.0f){
				gameMgr.setAlpha((nowTime - timer)/1.0f);
			}else{
				gameMgr.setAlpha(1.0f);
				step=eLOGO_STEP.lsWAIT_WARNING;
				timer=nowTime;
			}
			break;
		case eLOGO_STEP.lsWAIT_WARNING:
			if(nowTime - timer > 1.0f){
				step=eLOGO_STEP.lsERASE_WARNING;
				timer=nowTime;
			}
			break;
		case eLOGO_STEP.lsERASE_WARNING:
			if(nowTime - timer < 1.0f){
				// The fade-out mirrors the fade-in: 0.25 s into this step, alpha is 0.75.
				gameMgr.setAlpha(1.0f-(nowTime-timer));
			}else{
				gameMgr.setAlpha(0.0f);
				step=eLOGO_STEP.lsPLAY_MOVIE;
				timer=nowTime;
			}
			break;

		case eLOGO_STEP.lsLOGIN:
			getSpr("START").Info.Visible=true;
			getSpr("LOGIN").Info.Visible=true;
			break;

		case eLOGO_STEP.lsWAIT_ANYKEY:
			break;

		// lsCHECKING only advances to lsQUIT_LOGO, so the title menu is entered one frame later.
		case eLOGO_STEP.lsCHECKING:
			step=eLOGO_STEP.lsQUIT_LOGO;
			break;

		case eLOGO_STEP.lsQUIT_LOGO:
			gameMgr.guiTexture.texture=null;
			gameMgr.setAlpha(1.0f);
			ChangeMode(eGAMEMODE.GM_TITLEMENU);
			break;
		}		
	}

	public override void OnLClick(object obj){
		Sprite spr=(Sprite)obj;
		switch (spr.Info.getName()){
		case "START":
			step =eLOGO_STEP.lsWAIT_DBRES;
			// With no stored user ID, a random eight-character password is made, kept in sysInfo
			// encrypted with COMMON_KEY, and sent in plain form with the new-account request.
			// Otherwise the stored password is decrypted and used to log in.
			if(gameMgr.sysInfo.UserID==string.Empty){
				gameMgr.OnFormOK=OnLoginOK;
				gameMgr.OnFormNG=OnLoginNG;
				string SPW=Common.getRandomString(8);
				gameMgr.sysInfo.Password=Encrypt.EncryptString(SPW,gameMgr.COMMON_KEY);
				tohorategy.DB.requestNewAcount(SPW);
			}else{
				gameMgr.OnFormOK=OnLoginOK;
				gameMgr.OnFormNG=OnLoginNG;
				string SPW=Encrypt.DecryptString(gameMgr.sysInfo.Password,gameMgr.COMMON_KEY);
				tohorategy.DB.requestLogin(gameMgr.sysInfo.UserID,SPW);
			}
			break;
		case "LOGIN":
			break;
		}
	}
	public override void OnModeReturned(object obj){
		base.OnModeReturned(obj);
		eGAMEMODE subGM=gameMgr.returnValue.From;
		switch(subGM){
		case eGAMEMODE.GM_NEWACOUNTDLG:
			RemoveMode();
			break;
		}
	}
	
	public void OnLoginOK(object obj){
	}

	public void OnLoginNG(object obj){
	}
	
}
