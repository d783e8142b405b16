/*
 * Runs the map-selection screen. It unlocks campaign buttons from the player's clear flags, lists
 * a chosen campaign's maps, and offers a random-map panel whose settings and Base64 map key are
 * written into shared tohorategy debug fields. OnStart must run first, because it sizes bCBtn and
 * resets those fields. Every route into a game follows the same order: set gi.gameMode, clear game
 * state with InitilizeMap, stop the music, switch to GM_MAP, then call CreateMap on the new
 * current mode.
 */
using System;
using System.Collections;
using UnityEngine;

public class GM_MAPSELECT:GameModeEx
{
	private int nCampaign;
	/// <summary>
	/// One unlock flag per campaign, indexed from 0; PrepareCBtn fills it and updateCbtn reads it.
	/// </summary>
	private bool[] bCBtn;
	/// <summary>
	/// Index of the first campaign shown on the button row; buttons show campaigns topCBtn+1
	/// onward.
	/// </summary>
	private int topCBtn;
	private bool bDebugWin = false;
	private int MaxCBtn = 5;

	/// <summary>
	/// Seed taken from the current map key; EnableRandomMap, BTN_MAPRANDOnClick and
	/// btn_Rand2OnClick refresh it, and btn_Rand1OnClick passes it on to DbgSeed.
	/// </summary>
	private uint RandomSeed = 1;

	public GM_MAPSELECT()
	{
		UID = (float)eGAMEMODE.GM_MAPSELECT;
	}

	public override void OnStart()
	{
		base.OnStart();

		// Must be sized before PrepareCBtn, which writes into it by campaign index.
		bCBtn = new bool[tohorategy.campaign.Length];

		PrepareCBtn();
		// Resets the shared map parameters before the debug window or the random buttons change
		// them; the campaign slots keep 999999 unless a random start overwrites them.
		tohorategy.DbgSeed = tohorategy.DbgSize = -1f;
		tohorategy.DbgDiff = 1f;
		tohorategy.DbgCamp1 = tohorategy.DbgCamp2 = tohorategy.DbgCamp3 = tohorategy.DbgCamp4 = 999999f;

		gameMgr.bgmInfo.bgmname = "TOHO_BGM199";
		gameMgr.bgmInfo.inTime = 0;
		gameMgr.bgmInfo.outTime = 0;
		gameMgr.PlayBgm();
		getSpr("Btn_BACK").OnLClick = BackOnClick;

		tohorategy.SaveUserDeck();

		return;
	}
	public override void OnUpdate()
	{
		// GetKey is true on every frame the key is held, so this returns to the title as soon as
		// Space is down while the back button is visible.
		if((Input.GetKey(KeyCode.Space) == true) && (getSpr("Btn_BACK").Info.Visible == true)){
			BackOnClick(null);
		}
		// The debug window can only be toggled in debug mode, once per Escape release.
		if(Input.GetKeyUp(KeyCode.Escape) == true && gameMgr.isDebugMode() == true){
			bDebugWin = !bDebugWin;
		}
	}

	public override void OnGUI()
	{
		if(bDebugWin == true){
			GUI.Window(0, new Rect(0,0, 400, 300), DebugWinFunc, "Map Para");
		}
	}

	private void DebugWinFunc(int windowID)
	{
		GUI.Label(new Rect(25, 25, 40, 20),  "Seed");
		// Each slider writes straight into the shared tohorategy field on every GUI pass, so
		// values are already in place when a map is created.
		tohorategy.DbgSeed = GUI.HorizontalSlider(new Rect(50, 25, 200, 20), tohorategy.DbgSeed, 0, 1024);
		GUI.Label(new Rect(300, 25, 40, 20),  ((int)tohorategy.DbgSeed).ToString());

		GUI.Label(new Rect(25, 55, 40, 20),  "Height");
		tohorategy.DbgPara1 = GUI.HorizontalSlider(new Rect(50, 55, 200, 20), tohorategy.DbgPara1, 0, 65535);
		GUI.Label(new Rect(300, 55, 40, 20),  ((int)tohorategy.DbgPara1).ToString());

		GUI.Label(new Rect(25, 85, 40, 20),  "Water");
		tohorategy.DbgPara2 = GUI.HorizontalSlider(new Rect(50, 85, 200, 20), tohorategy.DbgPara2, 0, 65535);
		GUI.Label(new Rect(300, 85, 40, 20),  ((int)tohorategy.DbgPara2).ToString());

		GUI.Label(new Rect(25, 115, 40, 20),  "Hill");
		tohorategy.DbgPara3 = GUI.HorizontalSlider(new Rect(50, 115, 200, 20), tohorategy.DbgPara3, 0, 65535);
		GUI.Label(new Rect(300, 115, 40, 20),  ((int)tohorategy.DbgPara3).ToString());

		GUI.Label(new Rect(25, 145, 40, 20),  "Plain");
		tohorategy.DbgPara4 = GUI.HorizontalSlider(new Rect(50, 145, 200, 20), tohorategy.DbgPara4, 0, 65535);
		GUI.Label(new Rect(300, 145, 40, 20),  ((int)tohorategy.DbgPara4).ToString());

		tohorategy.DbgSight = GUI.Toggle(new Rect(25, 175, 40, 20), tohorategy.DbgSight, "Sight");
		// The Sight toggle is mirrored into sysInfo.Reveal as 1 or 0.
		tohorategy.sysInfo.Reveal = tohorategy.DbgSight ? (byte)1 : (byte)0;

		GUI.Label(new Rect(25, 205, 40, 20),  "MapSize");
		tohorategy.DbgSize = GUI.HorizontalSlider(new Rect(50, 205, 200, 20), tohorategy.DbgSize, 1, 4);
		// The cast applies before the multiplication, so a slider at 2.7 shows (int)2.7*25 = 50.
		GUI.Label(new Rect(300, 205, 40, 20),  ((int)tohorategy.DbgSize*25).ToString());

		return;
	}

	public bool CBtnOnClick(object obj)
	{
		gameMgr.PlaySe("SE099");

		// Hides the random-map panel so only the campaign's map buttons stay on screen.
		DisableRandomMap();

		// The button's Value holds the campaign number counted from 1, set by updateCbtn.
		setCampaignNo((int)((Sprite)obj).Info.Value);
		return true;
	}

	public bool MapBtnOnClick(object obj)
	{
		tohorategy.gi.gameMode = (int)eConst.StoryMode;

		gameMgr.PlaySe("SE099");
		InitilizeMap();
		gameMgr.StopBgm();
		ChangeMode(eGAMEMODE.GM_MAP);
		((GM_MAP)gameMgr.CurrentMode).CreateMap((int)((Sprite)obj).Info.Value-1);
		return true;
	}

	public bool MapBtnOnHover(object obj)
	{
		gameMgr.PlaySe("SE016");

		int mapno = (int)((Sprite)obj).Info.Value;

		// Shows the language-table text for the hovered map's ID.
		getSpr("DLG_TEXT").Info.Text = tohorategy.getLang(eLID.Srf,mapno);

		return true;
	}

	private void PrepareCBtn()
	{
		// The first campaign is always unlocked.
		bCBtn[0] = true;
		// The loop runs min(MaxCBtn, campaign count) times. Bit i of CLEARFLAG0 unlocks the
		// campaign after it: if bit 0 is set, bCBtn[1] and the second campaign button become
		// enabled.
		for(int i = 0; i < (MaxCBtn < bCBtn.Length ? MaxCBtn : bCBtn.Length); i++){
			int clear0 = tohorategy.UserPlayerInfo.CLEARFLAG0;
			Debug.Log("CLEARFLAG0 " + clear0);
			if((clear0 & (1 << i)) != 0){
				Debug.Log("キャンペーン Open " + (i+1));
				bCBtn[i+1] = true;
			}
		}

		{
			Sprite sp = getSpr("BTN_RND");
			sp.Info.Visible = true;
			sp.OnLClick = RandOnClick;
		}

		// Unlock flags must be filled before the buttons read them.
		updateCbtn();

		return;
	}

	private void updateCbtn()
	{
		// Lays out MaxCBtn buttons starting at topCBtn; buttons past the last campaign are hidden.
		for(int i = 0; i < MaxCBtn; i++){
			Sprite sp = getSpr("BTN_CMPN" + (i+1));
			if(topCBtn + i < bCBtn.Length){
				sp.Info.Visible = true;
				// The atlas cell is recomputed only when the campaign on the button changes. The
				// atlas has 5 icons per row, so campaign index 7 gives x = 2, y = 1, U = Width*2,
				// V = Height.
				if(sp.Info.Value != topCBtn + i + 1){
					sp.Info.Value = topCBtn + i + 1;
					int x = (topCBtn+i) % 5;
					int y = (topCBtn+i) / 5;
					sp.Info.U = sp.Info.Width * x;
					sp.Info.V = sp.Info.Height * y;
				}
				// A button stays visible when locked but is disabled.
				sp.setEnabled(bCBtn[topCBtn + i]);
				sp.OnLClick = CBtnOnClick;
			}else{
				sp.Info.Visible = false;
			}
		}
		return;
	}

	public void setDefaultCampaign()
	{
		setCampaignNo(tohorategy.gi.capNo);
	}

	public void setCampaignNo(int no){
		Debug.Log("setCampaignNo = " + no );

		// The campaign number counts from 1, so campaign 3 reads campaign[2].
		CampaignInfo cInfo = tohorategy.campaign[no-1];

		ArrayList mapInfos = new ArrayList();
		// Each nonzero MAP slot is a map ID counted from 1; zero slots are skipped, so the list
		// keeps slot order without gaps.
		if(cInfo.MAP0 > 0) mapInfos.Add(tohorategy.map[cInfo.MAP0-1]);
		if(cInfo.MAP1 > 0) mapInfos.Add(tohorategy.map[cInfo.MAP1-1]);
		if(cInfo.MAP2 > 0) mapInfos.Add(tohorategy.map[cInfo.MAP2-1]);
		if(cInfo.MAP3 > 0) mapInfos.Add(tohorategy.map[cInfo.MAP3-1]);
		if(cInfo.MAP4 > 0) mapInfos.Add(tohorategy.map[cInfo.MAP4-1]);
		if(cInfo.MAP5 > 0) mapInfos.Add(tohorategy.map[cInfo.MAP5-1]);
		if(cInfo.MAP6 > 0) mapInfos.Add(tohorategy.map[cInfo.MAP6-1]);
		if(cInfo.MAP7 > 0) mapInfos.Add(tohorategy.map[cInfo.MAP7-1]);

		// The campaign's background is loaded into the bg_Cmpn001 texture key, which DLG_BG then
		// reads; number 3 gives bg_Cmpn003.
		gameMgr.ReloadTexture("bg_Cmpn001", "bg_Cmpn" + no.ToString("000"));
		getSpr("DLG_BG").Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["bg_Cmpn001"];

		bool[] bMap = new bool[64];
		int clear1 = tohorategy.UserPlayerInfo.CLEARFLAG1;
		bMap[0] = true;

		Debug.Log("setCampaignNo now CLEARFLAG1= " + clear1);

		for(int i = 0; i < tohorategy.map.Length; i++){
			// Bit i of CLEARFLAG1 sets bMap[i+1], and a map with ID n is checked through
			// bMap[n-1]. So map 1 is always open and map 3 opens when bit 1 is set.
			if((clear1 & (1 << i)) != 0){
				Debug.Log("bMap[ " + (i+1) + " ]=true");
				bMap[i+1] = true;
			}
		}
		int newestMapNo = 0;
		// All eight map buttons are hidden first so none from a previously shown campaign stay
		// visible.
		for(int idx = 1; idx < 9; idx++){
			getSpr("BTN_MAP" + idx).Info.Visible = false;
		}

		int map_cnt = 0;
		foreach(MapInfo mInfo in mapInfos){
			map_cnt++;
			// Buttons are filled in list order, BTN_MAP1 upward.
			Sprite sp = getSpr("BTN_MAP" + map_cnt);

			Debug.Log("BTN_MAP" + map_cnt + " " + mInfo.ID + " " + bMap[int.Parse(mInfo.ID)-1]);

			sp.Info.Visible = true;
			sp.Info.X = mInfo.X;
			sp.Info.Y = mInfo.Y;
			sp.Info.Col = 4;
			sp.Info.Value = int.Parse(mInfo.ID);
			sp.OnLClick = MapBtnOnClick;
			sp.OnMouseHover = MapBtnOnHover;
			// A locked map uses the icon cell 16 further on and cannot be clicked. newestMapNo
			// ends as the last unlocked map in list order.
			if(bMap[int.Parse(mInfo.ID)-1]){
				sp.Info.Cell = mInfo.ICON;
				newestMapNo = int.Parse(mInfo.ID);
				sp.Info.Enabled = true;
			}else{
				sp.Info.Cell = mInfo.ICON + 16;
				sp.Info.Enabled = false;
			}
		}

		Debug.Log("newest MapNo " + newestMapNo);
		// With no maps listed, the dialog text is left as it was.
		if(mapInfos.Count != 0){
			getSpr("DLG_TEXT").Info.Text = tohorategy.getLang(eLID.Srf,newestMapNo);
		}


	}

	private void DisableRandomMap()
	{
		getSpr("btn_Rand1").Info.Visible = false;
		getSpr("btn_Rand2").Info.Visible = false;
		getSpr("MAPNO_BG").Info.Visible = false;
		getSpr("MAPNO").Info.Visible = false;
		getSpr("BTN_MAPRAND").Info.Visible = false;
		getSpr("txtTeam").Info.Visible = false;
		getSpr("cbTeam1").Info.Visible = false;
		getSpr("cbTeam2").Info.Visible = false;
		getSpr("cbTeam3").Info.Visible = false;
		getSpr("cbTeam4").Info.Visible = false;
		getSpr("cbMapsize").Info.Visible = false;
		getSpr("cbDifficult").Info.Visible = false;
		getSpr("txtMap").Info.Visible = false;
		getSpr("txtDifficult").Info.Visible = false;
		getSpr("txtMapKey").Info.Visible = false;

		return;
	}

	private void EnableRandomMap()
	{
		getSpr("btn_Rand1").Info.Visible = true;
		getSpr("btn_Rand2").Info.Visible = true;
		getSpr("MAPNO_BG").Info.Visible = true;
		getSpr("MAPNO").Info.Visible = true;
		getSpr("BTN_MAPRAND").Info.Visible = true;
		getSpr("txtTeam").Info.Visible = true;
		getSpr("cbTeam1").Info.Visible = true;
		getSpr("cbTeam2").Info.Visible = true;
		getSpr("cbTeam3").Info.Visible = true;
		getSpr("cbTeam4").Info.Visible = true;
		getSpr("cbMapsize").Info.Visible = true;
		getSpr("cbDifficult").Info.Visible = true;
		getSpr("txtMap").Info.Visible = true;
		getSpr("txtDifficult").Info.Visible = true;
		getSpr("txtMapKey").Info.Visible = true;

		// A new map key is made and shown on every open of the panel.
		string base64str = Common.getRandomString(12);
		getSpr("MAPNO").Info.Text = base64str;
		byte[] data = System.Convert.FromBase64String(base64str);
		// A 12-character Base64 key decodes to 9 bytes. The first 4 are read as an Int32 in the
		// machine's byte order, and masking with Int32.MaxValue clears the sign bit, giving a seed
		// from 0 to 2147483647.
		RandomSeed = (uint)(BitConverter.ToInt32(data, 0) & Int32.MaxValue);

		Debug.Log("Seed = " + getSpr("MAPNO").Info.Text);

		getSpr("btn_Rand1").OnLClick = btn_Rand1OnClick;
		getSpr("btn_Rand2").OnLClick = btn_Rand2OnClick;
		getSpr("BTN_MAPRAND").OnLClick = BTN_MAPRANDOnClick;

		// Combo entry i matches tCampNo[i] in the start handlers, and the labels use the same IDs:
		// 1, 2, 9, 5. cb2 adds a fifth entry that maps to 10000.
		GUIContent[] cb = new GUIContent[4];
		cb[0] = new GUIContent(tohorategy.getLang(eLID.Cmp, 1));
		cb[1] = new GUIContent(tohorategy.getLang(eLID.Cmp, 2));
		cb[2] = new GUIContent(tohorategy.getLang(eLID.Cmp, 9));
		cb[3] = new GUIContent(tohorategy.getLang(eLID.Cmp, 5));
		GUIContent[] cb2 = new GUIContent[5];
		cb2[0] = new GUIContent(tohorategy.getLang(eLID.Cmp, 1));
		cb2[1] = new GUIContent(tohorategy.getLang(eLID.Cmp, 2));
		cb2[2] = new GUIContent(tohorategy.getLang(eLID.Cmp, 9));
		cb2[3] = new GUIContent(tohorategy.getLang(eLID.Cmp, 5));
		cb2[4] = new GUIContent(tohorategy.getLang(eLID.Txt, 149));

		getSpr("cbTeam1").Info.obj = cb;
		getSpr("cbTeam1").Info.Value = 0;
		((ComboBox)getSpr("cbTeam1").ctrlobj).setSelectedItemIndex((int)getSpr("cbTeam1").Info.Value);
		getSpr("cbTeam2").Info.obj = cb;
		getSpr("cbTeam2").Info.Value = 1;
		((ComboBox)getSpr("cbTeam2").ctrlobj).setSelectedItemIndex((int)getSpr("cbTeam2").Info.Value);
		getSpr("cbTeam3").Info.obj = cb2;
		// Teams 3 and 4 default to index 4, the extra cb2 entry.
		getSpr("cbTeam3").Info.Value = 4;
		((ComboBox)getSpr("cbTeam3").ctrlobj).setSelectedItemIndex((int)getSpr("cbTeam3").Info.Value);
		getSpr("cbTeam4").Info.obj = cb2;
		getSpr("cbTeam4").Info.Value = 4;
		((ComboBox)getSpr("cbTeam4").ctrlobj).setSelectedItemIndex((int)getSpr("cbTeam4").Info.Value);

		GUIContent[] cbsize = new GUIContent[3];
		cbsize[0] = new GUIContent(tohorategy.getLang(eLID.Txt, 154));
		cbsize[1] = new GUIContent(tohorategy.getLang(eLID.Txt, 155));
		cbsize[2] = new GUIContent(tohorategy.getLang(eLID.Txt, 156));
		getSpr("cbMapsize").Info.obj = cbsize;
		getSpr("cbMapsize").Info.Value = 0;

		GUIContent[] cbdifficult = new GUIContent[3];
		cbdifficult[0] = new GUIContent(tohorategy.getLang(eLID.Txt, 157));
		cbdifficult[1] = new GUIContent(tohorategy.getLang(eLID.Txt, 158));
		cbdifficult[2] = new GUIContent(tohorategy.getLang(eLID.Txt, 159));
		getSpr("cbDifficult").Info.obj = cbdifficult;
		getSpr("cbDifficult").Info.Value = 0;

		getSpr("txtTeam").Info.Text = tohorategy.getLang(eLID.Txt, 106);
		getSpr("txtMap").Info.Text = tohorategy.getLang(eLID.Txt, 107);
		getSpr("txtDifficult").Info.Text = tohorategy.getLang(eLID.Txt, 108);
		getSpr("txtMapKey").Info.Text = tohorategy.getLang(eLID.Txt, 109);

		getSpr("DLG_TEXT").Info.Text = tohorategy.getLang(eLID.Srf,0);

		return;
	}

	public bool btn_Rand1OnClick(object obj)
	{
		// Index 4 only appears in btn_Rand2OnClick through the fifth combo entry; here rnd stays
		// within 0 to 3.
		int[] tCampNo = new int[5]{ 1, 2, 9, 5, 10000};
		gameMgr.PlaySe("SE099");

		int[] rnd = new int[4];
		for(int i = 0; i < 4; i++){
			rnd[i] = i;
		}
		// Swaps each position with a random one, so rnd ends as an ordering of 0 to 3.
		for(int i = 0; i < 4; i++){
			Common.Swap(ref rnd[i], ref rnd[UnityEngine.Random.Range(0, 4)]);
		}

		// Range with int bounds excludes the maximum, so ntm is 2, 3 or 4: 3 also fills DbgCamp3,
		// and 4 fills DbgCamp3 and DbgCamp4. Slots left unfilled keep their earlier values.
		int ntm = UnityEngine.Random.Range(2,5);

		// The first camp's number is stored negated.
		tohorategy.DbgCamp1 = tCampNo[rnd[0]] * -1;
		tohorategy.DbgCamp2 = tCampNo[rnd[1]];
		if(2 < ntm && ntm <= 4){
			tohorategy.DbgCamp3 = tCampNo[rnd[2]];
		}
		if(ntm == 4){
			tohorategy.DbgCamp4 = tCampNo[rnd[3]];
		}

		// DbgSize is 1 to 3, the same range as btn_Rand2OnClick's map-size index + 1; DbgDiff is 0
		// to 2.
		tohorategy.DbgSize = UnityEngine.Random.Range(1, 4);
		tohorategy.DbgDiff = UnityEngine.Random.Range(0, 3);

		tohorategy.DbgSeed = RandomSeed;
		gameMgr.StopBgm();

		tohorategy.gi.gameMode = (int)eConst.RandomMode;
		Debug.Log("Seed = " + getSpr("MAPNO").Info.Text );
		InitilizeMap();

		ChangeMode(eGAMEMODE.GM_MAP);
		((GM_MAP)gameMgr.CurrentMode).CreateMap(1);
		return false;
	}

	public bool btn_Rand2OnClick(object obj)
	{
		gameMgr.PlaySe("SE099");
		int[] tCampNo = new int[5]{ 1, 2, 9, 5, 10000};
		tohorategy.DbgCamp1 = tCampNo[(int)getSpr("cbTeam1").Info.Value] * -1;
		tohorategy.DbgCamp2 = tCampNo[(int)getSpr("cbTeam2").Info.Value];
		tohorategy.DbgCamp3 = tCampNo[(int)getSpr("cbTeam3").Info.Value];
		tohorategy.DbgCamp4 = tCampNo[(int)getSpr("cbTeam4").Info.Value];
		// If team 3 is set to the fifth entry, team 4 moves up into slot 3 and slot 4 gets 10000,
		// so slot 3 is never the empty one while slot 4 is filled.
		if(tohorategy.DbgCamp3 == 10000){
			tohorategy.DbgCamp3 = tohorategy.DbgCamp4;
			tohorategy.DbgCamp4 = 10000;
		}
		tohorategy.DbgSize = getSpr("cbMapsize").Info.Value + 1;
		tohorategy.DbgDiff = getSpr("cbDifficult").Info.Value;
		// The key is re-read from MAPNO so a displayed or edited key decides the seed. Text that
		// is not valid Base64 makes FromBase64String throw a FormatException.
		byte[] data = System.Convert.FromBase64String(getSpr("MAPNO").Info.Text);
		RandomSeed = (uint)(BitConverter.ToInt32(data, 0) & Int32.MaxValue);
		tohorategy.DbgSeed = RandomSeed;

		Debug.Log("Seed = " + getSpr("MAPNO").Info.Text + " num " + RandomSeed );
		gameMgr.StopBgm();

		tohorategy.gi.gameMode = (int)eConst.RandomMode;
		InitilizeMap();

		ChangeMode(eGAMEMODE.GM_MAP);
		((GM_MAP)gameMgr.CurrentMode).CreateMap(1);
		return false;
	}

	public bool BTN_MAPRANDOnClick(object obj)
	{
		gameMgr.PlaySe("SE099");
		// Rolls a new key and seed without starting a map.
		string base64str = Common.getRandomString(12);
		Debug.Log("MAPKEY = " + base64str);
		getSpr("MAPNO").Info.Text = base64str;
		byte[] data = System.Convert.FromBase64String(base64str);
		RandomSeed = (uint)(BitConverter.ToInt32(data, 0) & Int32.MaxValue);

		return false;
	}

	public bool BackOnClick(object obj)
	{
		gameMgr.PlaySe("SE099");
		gameMgr.StopBgm();
		ChangeMode(eGAMEMODE.GM_TITLEMENU);
		return false;
	}

	public bool RandOnClick(object obj)
	{
		gameMgr.PlaySe("SE099");
		// Loads bg_Cmpn000 into the shared bg_Cmpn001 key used by setCampaignNo.
		gameMgr.ReloadTexture("bg_Cmpn001", "bg_Cmpn000" );
		getSpr("DLG_BG").Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["bg_Cmpn001"];

		for(int idx = 1; idx < 9; idx++){
			getSpr("BTN_MAP" + idx).Info.Visible = false;
		}

		EnableRandomMap();

		return false;
	}

	public void InitilizeMap()
	{
		// Clears the camp, unit and dev lists and the counters so the next CreateMap starts from
		// empty state, with a new zeroed ButaiCount of MaxCamp entries.
		tohorategy.gi.camp.Clear();
		tohorategy.gi.butai.Clear();
		tohorategy.gi.devInfo.Clear();
		tohorategy.gi.TimeCount = 1;
		tohorategy.gi.WaitCount = 0;
		tohorategy.gi.ButaiCount = new int[(int)eConst.MaxCamp];
	}
}
