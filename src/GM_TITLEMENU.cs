/*
 * Runs the title screen. On start it loads system settings, game data and the player's deck, then
 * starts the title music and offers a patch when a newer version is online. Buttons start a new
 * game, open the save/load mode in load mode, open config or the tutorial, or quit. OnModeReturned
 * then acts on which overlay closed and what it returned.
 */
using System;
using Ionic.Zip;
using UnityEngine;

public class GM_TITLEMENU : GameModeEx
{
	private int stat;

	public GM_TITLEMENU()
	{
	}

	public override void OnStart()
	{
		base.OnStart();
		Debug.Log("OnStart " + ModeName);
		((TOHORATEGY)gameMgr).SysLoadData();
		((TOHORATEGY)gameMgr).LoadGameInfo();
		((TOHORATEGY)gameMgr).LoadParticleInfo();
		tohorategy.InitializeUserPlayer();
		// If no saved deck loads, the user deck is built from camp entry 1.
		if (!tohorategy.LoadUserDeck())
		{
			tohorategy.EntryDeckFromCampData(tohorategy.UserDeck, tohorategy.campInfo[1]);
		}
		gameMgr.bgmInfo.bgmname = "TOHO_BGM000";
		gameMgr.bgmInfo.inTime = 0f;
		gameMgr.bgmInfo.outTime = 0f;
		gameMgr.PlayBgm();
		// A yes/no dialog asks about the update; answering yes (0) reaches ExecuteUpdate through
		// OnModeReturned.
		if (checkUpdate())
		{
			gameMgr.setAlpha(1f);
			Debug.Log("最新のバージョンがあります");
			OverlapMode(eGAMEMODE.GM_YESNODLG, false);
			// The prompt text comes from language warning 4, with the online version put in its
			// placeholder.
			string text = string.Format(tohorategy.getLang(eLID.Wrn, 4), gameMgr.onlineVer);
			((GM_YESNODLG)gameMgr.CurrentMode).setText(text);
		}
		getSpr("Version").Info.Text = "Ver " + gameMgr.buildVersion;
	}

	public bool checkUpdate()
	{
		// Stores both versions on the game manager before checking, so the Version label and the
		// update prompt can show them.
		gameMgr.buildVersion = M2HPatcher_Runtime.GetThisVersion();
		gameMgr.onlineVer = M2HPatcher_Runtime.GetOnlineVersion();
		bool flag = M2HPatcher_Runtime.HasLoadedVersion();
		Debug.Log("buildVersion " + gameMgr.buildVersion + " onlineVer " + gameMgr.onlineVer);
		if (M2HPatcher_Runtime.HasLoadedVersion())
		{
			Debug.Log("HasLoadedVersion is true");
			if (M2HPatcher_Runtime.NeedUpdate())
			{
				Debug.Log("NeedUpdate is true");
				return true;
			}
		}
		return false;
	}

	public override void OnUpdate()
	{
		// Editor-only: F1 resets the system settings to fixed defaults and saves them.
		if (Application.isEditor && Input.GetKey(KeyCode.F1))
		{
			gameMgr.sysInfo.BGM_Volume = 3;
			gameMgr.sysInfo.SE_Volume = 3;
			gameMgr.sysInfo.Language = eLangMsg.Japanese;
			gameMgr.sysInfo.floatVar[0] = 0.5f;
			gameMgr.sysInfo.intVar[0] = 5;
			((TOHORATEGY)gameMgr).SysSaveData();
			Debug.Log("SystemInfo Inited.");
		}
		if (gameMgr.isDebugMode())
		{
			if (Input.GetKey(KeyCode.F11))
			{
				gameMgr.scrCtrl.setValue("debugmode", "1");
			}
		}
	}

	public override void OnLClick(object obj)
	{
		Sprite sprite = (Sprite)obj;
		switch (sprite.Info.getName())
		{
		case "NewGame":
		{
			stat = 0;
			setAlphaAll(0.5f);
			((TOHORATEGY)gameMgr).LoadGameInfo();
			gameMgr.LoadGame = false;
			gameMgr.PlaySe("se099");
			tohorategy.InitializePlayer(0);
			gameMgr.StopBgm();
			// ChangeMode must come first, because setDefaultCampaign is called on whatever
			// CurrentMode is after the switch.
			ChangeMode(eGAMEMODE.GM_MAPSELECT);
			((GM_MAPSELECT)gameMgr.CurrentMode).setDefaultCampaign();
			break;
		}
		case "LoadGame":
			gameMgr.PlaySe("se099");
			// The music stops here, so the branch below that handles a return without a load
			// restarts it.
			gameMgr.StopBgm();
			OverlapMode(eGAMEMODE.GM_SAVELOAD, true);
			((GM_SAVELOAD)gameMgr.CurrentMode).setSaveLoadMode(false);
			break;
		case "Config":
			gameMgr.PlaySe("se099");
			OverlapMode(eGAMEMODE.GM_CONFIG, true);
			break;
		case "Tutorial":
			gameMgr.PlaySe("se099");
			gameMgr.StopBgm();
			ChangeMode(eGAMEMODE.GM_TUTORIAL);
			break;
		case "Exit":
			gameMgr.PlaySe("se099");
			OverlapMode(eGAMEMODE.GM_OKDLG, true);
			((GM_OKDLG)gameMgr.CurrentMode).setText("ゲームを終了します。");
			break;
		}
	}

	public override void OnModeReturned(object obj)
	{
		base.OnModeReturned(obj);
		Debug.Log("gameMgr.returnValue.From " + gameMgr.returnValue.From);
		switch (gameMgr.returnValue.From)
		{
		// The OK dialog is opened only by Exit, so its return always quits.
		case eGAMEMODE.GM_OKDLG:
			Debug.Log("Game Terminated.");
			Application.Quit();
			break;
		case eGAMEMODE.GM_SAVELOAD:
			setAlphaAll(1f);
			// GM_SAVELOAD returns selslot + 100 after a confirmed load, so any value above 99
			// means game state is loaded and the map can start.
			if (gameMgr.returnValue.Value > 99)
			{
				gameMgr.LoadGame = true;
				Debug.Log("BORAD WILL START");
				ChangeMode(eGAMEMODE.GM_MAP);
			}
			else
			{
				gameMgr.bgmInfo.bgmname = "TOHO_BGM000";
				gameMgr.bgmInfo.inTime = 0f;
				gameMgr.bgmInfo.outTime = 0f;
				gameMgr.PlayBgm();
			}
			break;
		// The only yes/no dialog opened here is the update prompt, so yes (0) starts the patcher.
		case eGAMEMODE.GM_YESNODLG:
			Debug.Log("from GM_YESNODLG");
			if (gameMgr.returnValue.Value == 0)
			{
				ExecuteUpdate();
			}
			break;
		}
	}

	public void ExecuteUpdate()
	{
		Debug.Log("QuitAndStartPatcher");
		M2HPatcher_Runtime.QuitAndStartPatcher();
	}
}
