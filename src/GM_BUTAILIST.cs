/*
 * Drives a sliding panel that shows up to eight entries per page. The entries are either units
 * with HP and MP bars or command and character buttons, and the panel sits above a map mode that
 * it reads from and calls back into. changeStat records the next list and starts a Disappearing
 * slide; calcStatus, run every update, lowers the panel, rebuilds the slot sprites with setList
 * once it is hidden, and raises it again into the matching steady state. RefreshPage fills the
 * slots for the current page and stores each entry's absolute list index in its sprite's Value,
 * which hover and click handlers use to look the entry up. A click either builds a submenu, which
 * stores subjectBu and calls changeStat, or runs a map action that uses subjectBu.
 */
using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// stat decides what list holds and how it is drawn and clicked: states ordered before Command in
/// eBUTAILIST_STAT hold ButaiInfo entries, and the rest hold CommandInfo entries.
/// </summary>
public class GM_BUTAILIST : GameModeEx
{
	/// <summary>
	/// list is normally a private copy made by setList; nextlist is the list passed to changeStat,
	/// consumed when a Disappearing slide ends.
	/// </summary>
	private		ArrayList	list, nextlist;

	private		GM_MAP		map;

	/// <summary>
	/// nextstat is read only when a Disappearing slide finishes; changeStat sets it to one of the
	/// Appearing states.
	/// </summary>
	public		eBUTAILIST_STAT		stat, nextstat;

	/// <summary>
	/// Vertical slide offset added to the saved origin Y: 0 means fully shown, BIconW means fully
	/// lowered.
	/// </summary>
	private		int			offsetY;

	/// <summary>
	/// Unit whose submenu is open; the Make*SubMenu methods and the ImprConst command set it, and
	/// the summon, advance and improve handlers read it, so one of those must run first.
	/// </summary>
	private		ButaiInfo	subjectBu;

	/// <summary>
	/// Page is zero-based; MaxPage is a page count and is at least 1, even for an empty list.
	/// </summary>
	private		int			Page, MaxPage;

	/// <summary>
	/// Slot sprites made by setList and deleted by Clear or RemoveList.
	/// </summary>
	private		ArrayList	splist = new ArrayList();

	/// <summary>
	/// Origin captured in OnStart, so each slide step offsets from the same base instead of
	/// accumulating.
	/// </summary>
	private		SpriteInfo	orgModeInf = 
					new SpriteInfo();

	/// <summary>
	/// Slot width, also used for the slot pitch (width plus 8) and as the full slide distance.
	/// </summary>
	private		int			BIconW  = 64;
	private		int			BIconWL = 64;
	private		int			Margin = 32;
	private		int			cellW = 64;

	/// <summary>
	/// Pixels moved per update; with BIconW at 64, each slide takes five updates.
	/// </summary>
	private		int		speed = 16;

	public GM_BUTAILIST()
	{
		UID = 7f;
	}

	/// <summary>
	/// The origin must be captured here, before calcStatus starts moving the mode with
	/// setModeOrigin.
	/// </summary>
	public override void OnStart()
	{
		base.OnStart();
		stat = eBUTAILIST_STAT.None;

		map = (GM_MAP)gameMgr.GetMode(parentMode);
		orgModeInf.X = ModeInf.X;
		orgModeInf.Y = ModeInf.Y;
		getSpr("btnCancel").OnLClick	= OnCancelClick;
	}

	public override void OnUpdate()
	{
		calcStatus();
	}

	/// <summary>
	/// Drops the map's selection state and every unit's Checked flag, then reopens the unit panel
	/// on the map.
	/// </summary>
	public bool OnCancelClick(System.Object obj)
	{
		gameMgr.PlaySe("SE013", false);
		gameMgr.SM.SetVisible(getSpr("blFuki"), false);
		map.bRaised = false;
		map.collect.Clear();

		foreach(ButaiInfo bu in tohorategy.gi.butai){
			bu.Checked = false;
		}
		map.openButaiPanel();
		map.EraseSummonSprite();
		return false;
	}


	/// <summary>
	/// Appearing states subtract speed and clamp only once offsetY drops below 0. From 64 it goes
	/// 48, 32, 16, 0, then -16 is clamped to 0 and the state switches on the fifth update;
	/// Disappearing mirrors this, going 16 to 80 and clamping to 64.
	/// </summary>
	void calcStatus()
	{
		switch(stat) {
		case eBUTAILIST_STAT.AppearingButaiList:
			offsetY -= speed;
			if(offsetY < 0) {
				offsetY = 0;
				stat = eBUTAILIST_STAT.ButaiList;
			}
			setModeOrigin(orgModeInf.X, (orgModeInf.Y + offsetY));
			getSpr("blFuki").updateChildPosition(ModeInf.X, ModeInf.Y);
			// Unit lists have no cancel button, so it is hidden on every frame of this slide.
			getSpr("btnCancel").Info.Visible = false;
			break;
		case eBUTAILIST_STAT.AppearingResident:
			offsetY -= speed;
			if(offsetY < 0) {
				offsetY = 0;
				stat = eBUTAILIST_STAT.Resident;
			}
			setModeOrigin(orgModeInf.X, (orgModeInf.Y + offsetY));
			getSpr("blFuki").updateChildPosition(ModeInf.X, ModeInf.Y);
			break;
		case eBUTAILIST_STAT.AppearingCommand:
			offsetY -= speed;
			if(offsetY < 0) {
				offsetY = 0;
				stat = eBUTAILIST_STAT.Command;
			}
			setModeOrigin(orgModeInf.X, (orgModeInf.Y + offsetY));
			getSpr("blFuki").updateChildPosition(ModeInf.X, ModeInf.Y);
			break;
		case eBUTAILIST_STAT.AppearingSummonSub:
			offsetY -= speed;
			if(offsetY < 0) {
				offsetY = 0;
				stat = eBUTAILIST_STAT.SummonSub;
			}
			setModeOrigin(orgModeInf.X, (orgModeInf.Y + offsetY));
			getSpr("blFuki").updateChildPosition(ModeInf.X, ModeInf.Y);
			break;
		case eBUTAILIST_STAT.AppearingImproveSub:
			offsetY -= speed;
			if(offsetY < 0) {
				offsetY = 0;
				stat = eBUTAILIST_STAT.ImproveSub;
			}
			setModeOrigin(orgModeInf.X, (orgModeInf.Y + offsetY));
			getSpr("blFuki").updateChildPosition(ModeInf.X, ModeInf.Y);
			break;
		case eBUTAILIST_STAT.AppearingAdvanceSub:
			offsetY -= speed;
			if(offsetY < 0) {
				offsetY = 0;
				stat = eBUTAILIST_STAT.AdvanceSub;
			}
			setModeOrigin(orgModeInf.X, (orgModeInf.Y + offsetY));
			getSpr("blFuki").updateChildPosition(ModeInf.X, ModeInf.Y);
			break;
		case eBUTAILIST_STAT.AppearingAdvanceSelfSub:
			offsetY -= speed;
			if(offsetY < 0) {
				offsetY = 0;
				stat = eBUTAILIST_STAT.AdvanceSelfSub;
			}
			setModeOrigin(orgModeInf.X, (orgModeInf.Y + offsetY));
			getSpr("blFuki").updateChildPosition(ModeInf.X, ModeInf.Y);
			break;

		case eBUTAILIST_STAT.Disappearing:
			offsetY += speed;
			if(offsetY > BIconW) {
				offsetY = BIconW;
				// stat must be set before setList runs, because setList and RefreshPage pick the
				// unit or command layout from stat; the rebuild happens only once the panel is
				// fully lowered.
				stat = nextstat;
				Clear();
				setList(nextlist);
				// setList copied nextlist, so clearing it leaves list intact.
				nextlist.Clear();
				// The caption follows the new state; the ButaiList case leaves the previous
				// caption.
				switch(stat) {
				case eBUTAILIST_STAT.ButaiList:
					break;
				case eBUTAILIST_STAT.AppearingButaiList:
					setCaption(map.getLang(eLangTxt.キャラリスト));
					break;
				case eBUTAILIST_STAT.AppearingResident:
					setCaption(map.getLang(eLangTxt.出撃キャラリスト));
					break;
				case eBUTAILIST_STAT.AppearingCommand:
					setCaption(map.getLang(eLangTxt.コマンド));
					break;
				case eBUTAILIST_STAT.AppearingSummonSub:
					setCaption(map.getLang(eLangTxt.召喚キャラリスト));
					break;
				case eBUTAILIST_STAT.AppearingImproveSub:
					setCaption(map.getLang(eLangTxt.強化項目リスト));
					break;
				case eBUTAILIST_STAT.AppearingAdvanceSub:
				case eBUTAILIST_STAT.AppearingAdvanceSelfSub:
					setCaption(map.getLang(eLangTxt.進化キャラリスト));
					break;
				}
			}
			setModeOrigin(orgModeInf.X, (orgModeInf.Y + offsetY));
			getSpr("blFuki").updateChildPosition(ModeInf.X, ModeInf.Y);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Font height is reset to normal on every call.
	/// </summary>
	public void setCaption(System.String t)
	{
		getSpr("ListCaption").Info.Text = t;
		getSpr("ListCaption").Info.FontHeight 
						= eFONTSIZE.FS_NORMAL;
	}

	/// <summary>
	/// Deletes only the sprites held in splist, exactly as Clear does.
	/// </summary>
	public void RemoveList()
	{
		foreach(Sprite sp in splist) {
			gameMgr.deleteSprite(sp);
		}
		splist.Clear();
	}

	/// <summary>
	/// Redraws the current page, for use after list has been replaced in place.
	/// </summary>
	public void RefreshPage()
	{
		RefreshPage(Page);
	}
	// 8 ヒット以内にする必要あり
	private void RefreshPage(int pageno)
	{
		// Slot i on page p shows entry p*8+i; for example, page 2 slot 3 shows entry 19. Both bars
		// are hidden first and shown again only for unit entries.
		for(int i = 0; i < 8; i++) {
			Sprite	spIcon = getSpr("bl_" + i.ToString("D4"));
			Sprite	spCmd  = getSpr("cmd_" + i.ToString("D4"));

			Sprite spbarHp = getSpr( "bl_" + i.ToString("D4") + "Hpbar");
			Sprite spbarMp = getSpr( "bl_" + i.ToString("D4") + "Mpbar");

			if(spbarHp != null) {
				spbarHp.Info.Visible = false;
			}
			if(spbarMp != null) {
				spbarMp.Info.Visible = false;
			}

			if((((pageno * 8) + i) < list.Count)) {
				DebugLog("RefreshPage stat : "+stat.ToString());

				if(stat < eBUTAILIST_STAT.Command) {
					ButaiInfo	bu = (ButaiInfo)list[(pageno * 8) + i];
					Deck		deck = tohorategy.deck[bu.CampNo-1];
					UserCardInfo	card = deck[bu.UID];
					string		s = card.ID;

					// Texture keys Thmn/C000 to Thmn/C007 belong to slots and are shared by unit
					// and command sprites; the entry's thumbnail is reloaded into the slot's key.
					gameMgr.ReloadTexture("Thmn/C"+i.ToString("D3"), "Thmn/" + s);
					spIcon.Texture 
						= (Texture2D)gameMgr.SM.texCtrl.texlist["Thmn/C"+i.ToString("D3")];

					spIcon.Info.Value = ((pageno * 8) + i);
					spIcon.Info.Visible = true;

					DebugLog("bar bl_" + i.ToString("D4") + "Hpbar");

					// Bars span 0 to 50 pixels with integer truncation: HP 30 of 120 gives
					// 1500/120 = 12.
					int w = (bu.HP * 50)/bu.getMaxHP();
					
					spbarHp.Info.Width = w;
					spbarHp.Info.UW = w;
					spbarHp.Info.scaleU = 1.0f;
					spbarHp.Info.Visible = true;

					w = ( bu.MP* 50)/bu.getMaxMP();

					spbarMp.Info.Width = w;
					spbarMp.Info.UW = w;
					spbarMp.Info.scaleU = 1.0f;
					spbarMp.Info.Visible = true;
				}
				else {
					CommandInfo com = (CommandInfo)list[(pageno * 8) + i];
					// Commands ordered before Yokai use a two-column button texture named by the
					// three-digit command number, so command 5 loads btn_cmd005. Later entries are
					// characters, drawn with the thumbnail of their CID.
					if(com.com < eCommandBtn.Yokai) {
						spCmd.Info.Type = eSpriteType.ST_BUTTON;
						spCmd.Info.Col = 2;
						string s = ((int)(com.com)).ToString("D3");
						gameMgr.ReloadTexture(
							"Thmn/C"+i.ToString("D3"), "btn_cmd"+s);
						spCmd.Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["Thmn/C"+i.ToString("D3")];
					} else {
						spCmd.Info.Type = eSpriteType.ST_PLANE;
						spCmd.Info.Col = 1;
						if((stat == eBUTAILIST_STAT.AdvanceSub) && (com.bu.nSummon >= (int)eConst.MaxSummon)) {
							com.Enabled = false; // 召喚数最大の種類は進化不能
						}
						gameMgr.ReloadTexture(
							"Thmn/C"+i.ToString("D3"), "Thmn/"+com.CID);
						spCmd.Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["Thmn/C"+i.ToString("D3")];
					}
					// Applies com.Enabled, including the flag cleared just above for AdvanceSub.
					spCmd.setEnabled( com.Enabled );
					spCmd.Info.Value = ((pageno * 8) + i);
					spCmd.Info.Visible = true;
				}
			}
			else {
				// Null checks let this run before the slot sprites exist.
				if(spIcon != null) {
					spIcon.Info.Visible = false;
				}
				if(spCmd != null) {
					spCmd.Info.Visible = false;
				}
			}
		}

		Sprite	btnL = getSpr("btnL");
		Sprite	btnR = getSpr("btnR");

		// The right button shows whenever there is more than one page, even on the last; the left
		// one shows only past page 0. Page is clamped after the left check.
		MaxPage = (list.Count - 1) / 8 + 1;
		btnL.Info.Visible = false;
		btnR.Info.Visible = false;

		if(Page > 0)
		{
			btnL.Info.Visible = true;
		}

		if(Page >= MaxPage)
		{
			Page = MaxPage - 1;
		}

		if(MaxPage > 1)
		{
			btnR.Info.Visible = true;
		}
	}

	// スクロール関数たち
	public bool PageDown(System.Object obj)
	{
		// Stops at page 0 but still redraws.
		if(0 <= (Page-1))
		{
			Page--;
		}
		RefreshPage(Page);
		return false;
	}

	public bool PageUp(System.Object obj)
	{
		// Stops at MaxPage-1 but still redraws.
		if((Page+1) < MaxPage)
		{
			Page++;
		}
		RefreshPage(Page);
		return false;
	}

	/// <summary>
	/// Deletes the current slot sprites, then rebuilds them for the unchanged stat.
	/// </summary>
	public void updateList(ArrayList al)
	{
		RemoveList();

		setList(al);

	}
	// 実質 コストマップのコマンド用
	// 変更 スロットについてると　ボタン
	public void setList(ArrayList al)
	{
		// The copy lets the caller clear its list afterwards, as the Disappearing step does.
		list = new ArrayList();
		foreach(System.Object o in al) {
			list.Add(o);
		}

		splist = new ArrayList();

		gameMgr.SM.SetVisible(getSpr("blFuki"), false);

		Sprite btnL = getSpr("btnL");
		Sprite btnR = getSpr("btnR");
		// スクロールボタンの座標初期化
		btnL.OnLClick	= PageDown;
		btnR.OnLClick	= PageUp;

		// Integer division truncates toward zero: 0 entries give (-1)/8 = 0, so 1 page; 8 entries
		// give 1 page; 9 give 2.
		MaxPage = (al.Count - 1) / 8 + 1;

		if(Page > 0)
		{
			btnL.Info.Visible = true;
		}

		if(Page >= MaxPage)
		{
			Page = MaxPage - 1;
		}

		if(MaxPage > 1)
		{
			btnR.Info.Visible = true;
		}

		DebugLog(stat.ToString() + " ListSize= " + al.Count);
		if(stat < eBUTAILIST_STAT.Command)
		{
			for(int i = 0; i < 8; i++)
			{
				SpriteInfo	si = new SpriteInfo();

				si.Name = "bl_" + i.ToString("D4");
				si.Visible = false;
				si.Enabled = true;
				// Slots are 72 pixels apart starting at Margin, so X runs from 32 for slot 0 to
				// 536 for slot 7.
				si.X = i * (BIconW + 8) + Margin;
				si.Y = -24;
				si.Type = eSpriteType.ST_PLANE;
				si.File = "Thmn/C" + i.ToString("D3");
				si.Width = BIconW;
				si.Height = BIconW;
				si.Col = 1;
				si.Enabled = true;
				si.Cell = 0;
				si.Z = i + 10000000;
				Sprite sp = gameMgr.preCreateSprite(selfMode, si);
				gameMgr.createNewSprite(selfMode, sp, false);
				si.UW = cellW;
				// cellW is divided by the integer width-to-height ratio of the texture, so a 128
				// by 64 texture gives 64/2 = 32; this is written to si after the sprite is
				// created.
				si.VH = cellW/((sp.Texture.width)/(sp.Texture.height));

				sp.OnMouseHover	= OnMouseHover;
				sp.OnMouseOut	= OnMouseOut;
				sp.OnLClick		= OnLClick;

				splist.Add(sp);

				// HP and MP bars are children of the slot sprite, 7 pixels right of it and 8 and 4
				// pixels above its Y.
				MakeSprite( "bl_" + i.ToString("D4")+"Hpbar", "FrmSlg", 
					7+si.X, -8+si.Y, 0, 4, 458, 152, 0, 4,	
					0, 0, false, sp, eGAMEMODE.BUTAILIST);
				MakeSprite( "bl_" + i.ToString("D4")+"Mpbar", "FrmSlg", 
					7+si.X, -4+si.Y, 0, 4, 458, 156, 0, 4,	
					0, 0, false, sp, eGAMEMODE.BUTAILIST);
			}
		} else {
			for(int i = 0; i < 8; i++)
			{
				SpriteInfo	si = new SpriteInfo();
				// j always equals i here, because splist was reset above and gains one sprite per
				// pass.
				int	j = splist.Count;
				si.Name = "cmd_" + i.ToString("D4");
				si.Type = eSpriteType.ST_PLANE;
				si.File = "Thmn/C" + i.ToString("D3");
				si.Col = 1;
				si.UW = 64;
				si.VH = 64;
				si.Width = 64;
				si.Height = 64;
				si.bTip = true;
				si.Visible = true;
				si.Value = j;
				si.X = j * (BIconW+8) + Margin;
				si.Y = -24;
				si.Z = j + 10000000;

				Sprite sp = gameMgr.preCreateSprite(selfMode, si);
				gameMgr.createNewSprite(selfMode, sp, false);

				sp.OnMouseHover = OnMouseHover;
				sp.OnMouseOut	= OnMouseOut;
				sp.OnLClick		= OnLClick;
				splist.Add(sp);
			}
			getSpr("btnCancel").Info.Visible = true;
		}

		RefreshPage(Page);
	}

	/// <summary>
	/// nextlist is stored first. A requested state different from stat, including its own Appearing
	/// phase, starts a Disappearing slide. If stat already equals the request, only SummonSub swaps
	/// the list and redraws; other states keep showing their current list.
	/// </summary>
	public void changeStat(eBUTAILIST_STAT st, ArrayList l)
	{
		DebugLog("nextstat " + st);
		nextlist = l;
		switch(st) {
		case eBUTAILIST_STAT.ButaiList:
			if(stat != st) {
				stat = eBUTAILIST_STAT.Disappearing;
				nextstat = eBUTAILIST_STAT.AppearingButaiList;
			}
			break;
		case eBUTAILIST_STAT.Resident:
			if(stat != st) {
				stat = eBUTAILIST_STAT.Disappearing;
				nextstat = eBUTAILIST_STAT.AppearingResident;
			}
			break;
		case eBUTAILIST_STAT.Command:
			if(stat != st) {
				stat = eBUTAILIST_STAT.Disappearing;
				nextstat = eBUTAILIST_STAT.AppearingCommand;
			}
			break;
		case eBUTAILIST_STAT.SummonSub:
			if(stat != st) {
				stat = eBUTAILIST_STAT.Disappearing;
				nextstat = eBUTAILIST_STAT.AppearingSummonSub;
			} else {
				list.Clear();
				// list and nextlist now refer to the same ArrayList; no sprites are rebuilt, so
				// the eight slots stay.
				list = nextlist;
				RefreshPage();
			}
			break;
		case eBUTAILIST_STAT.ImproveSub:
			if(stat != st) {
				stat = eBUTAILIST_STAT.Disappearing;
				nextstat = eBUTAILIST_STAT.AppearingImproveSub;
			}
			break;
		case eBUTAILIST_STAT.AdvanceSub:
			if(stat != st) {
				stat = eBUTAILIST_STAT.Disappearing;
				nextstat = eBUTAILIST_STAT.AppearingAdvanceSub;
			}
			break;
		case eBUTAILIST_STAT.AdvanceSelfSub:
			if(stat != st) {
				stat = eBUTAILIST_STAT.Disappearing;
				nextstat = eBUTAILIST_STAT.AppearingAdvanceSelfSub;
			}
			break;
		default:
			break;
		}
	}

	public void Clear()
	{
		foreach(Sprite sp in splist)
		{
			gameMgr.deleteSprite(sp);
		}
		splist.Clear();
	}

	/// <summary>
	/// value is the absolute index from the clicked sprite. Submenu commands open a new list
	/// through changeStat, ImprConst acts at once on the command's unit, and any other command goes
	/// to map.OnCommandClick.
	/// </summary>
	private void processCommand(int value)
	{
		gameMgr.PlaySe("SE013", false);
		CommandInfo	com = ((CommandInfo)list[value]);
		eCommandBtn	btn = com.com;
		switch(btn) {
		case eCommandBtn.Summon:
			MakeSummonSubMenu(com.bu);
			break;
		case eCommandBtn.ImprConst:
			subjectBu = com.bu;
			processImprove(value);
			break;
		case eCommandBtn.UpgChara:
			MakeUpgCharaSubMenu(com.bu);
			break;
		case eCommandBtn.ImprSkillAtk:
			MakeSkillSubMenuAtk(com.bu);
			break;
		case eCommandBtn.ImprSkillDef:
			MakeSkillSubMenuDef(com.bu);
			break;
		case eCommandBtn.ImprSkillSpd:
			MakeSkillSubMenuSpd(com.bu);
			break;
		case eCommandBtn.UpgSelf:
			MakeUpgSelfCharaSubMenu(com.bu);
			break;
		default:
			map.OnCommandClick(com);
			break;
		}
	}

	private void processOther(int value)
	{
		gameMgr.PlaySe("SE013", false);
		ButaiInfo	bu = ((ButaiInfo)list[value]);
		// A resident unit is flagged PREPARING with its move and action amounts zeroed before the
		// map handles the click.
		if((bu.STAT & eSTAT.RESIDENT) == eSTAT.RESIDENT) {
			bu.STAT |= eSTAT.PREPARING;
			bu.MoveAmount = 0;
			bu.ActAmount = 0;
		}
		map.OnCharaClick(bu);
		map.setMapFocus(bu.X, bu.Y);
		map.updateMap();
	}

	private void processSummon(int value)
	{
		gameMgr.PlaySe("SE013", false);
		// Summons the clicked entry's CID for subjectBu, which MakeSummonSubMenu set.
		map.SummonMode(subjectBu, ((CommandInfo)list[value]).CID, true);
	}

	private void processAdvance(int value)
	{
		gameMgr.PlaySe("SE013", false);
		// Applies the chosen development to subjectBu, then returns to the unit panel.
		map.DevelopChara(subjectBu, ((CommandInfo)list[value]).CID);
		map.openButaiPanel();
	}

	private void processAdvanceSelf(int value)
	{
		gameMgr.PlaySe("SE013", false);
		map.UpgradeChara(subjectBu, ((CommandInfo)list[value]).CID);
		map.openButaiPanel();
	}

	/// <summary>
	/// Reached from an ImproveSub entry, or directly from the ImprConst command with the command's
	/// own index; either way the entry's command is applied to subjectBu.
	/// </summary>
	private void processImprove(int value)
	{
		DebugLog("processImprove[PLAYER] CampNo= " + subjectBu.CampNo + " BID= " 
				+ subjectBu.ID + " CID=" + subjectBu.getCharaData().ID);
		gameMgr.PlaySe("SE013", false);
		map.ImproveSkill(subjectBu, ((CommandInfo)list[value]).com);
		map.openButaiPanel();
	}

	public bool OnLClick(System.Object obj)
	{

		Sprite	sp = (Sprite)obj;
		DebugLog("GM_BUTAILIST OnLClick listcount=" + list.Count + " stat: " + stat);
		if(list.Count == 0) {
			return false;
		}
		// Appearing states dispatch like their steady states, so clicks work while the panel
		// rises. The default branch covers unit lists and None.
		switch(stat) {
		case eBUTAILIST_STAT.Command:

		case eBUTAILIST_STAT.AppearingCommand:
			processCommand((int)sp.Info.Value);
			break;
		case eBUTAILIST_STAT.SummonSub:
		case eBUTAILIST_STAT.AppearingSummonSub:
			processSummon((int)sp.Info.Value);
			break;
		case eBUTAILIST_STAT.AdvanceSub:
		case eBUTAILIST_STAT.AppearingAdvanceSub:
			processAdvance((int)sp.Info.Value);
			break;
		case eBUTAILIST_STAT.AdvanceSelfSub:
		case eBUTAILIST_STAT.AppearingAdvanceSelfSub:
			processAdvanceSelf((int)sp.Info.Value);
			break;
		case eBUTAILIST_STAT.ImproveSub:
		case eBUTAILIST_STAT.AppearingImproveSub:
			processImprove((int)sp.Info.Value);
			break;
		default:
			// アニメ中は処理しない
			if(stat != eBUTAILIST_STAT.Disappearing) {
				processOther((int)sp.Info.Value);
			}
			break;
		}
		return false;
	}

	public void EraseFuki()
	{
		gameMgr.SM.SetVisible(getSpr("blFuki"), false);
	}

	/// <summary>
	/// The balloon moves to the hovered slot's X. The third line is cleared first and refilled only
	/// by some entries.
	/// </summary>
	public bool OnMouseHover(System.Object obj)
	{
		gameMgr.PlaySe("SE017", false);
		Sprite	sp = (Sprite)obj;
		int		idx = (int)sp.Info.Value;

		DebugLog("OnMouseHover " + sp.Info.Value);
		Sprite	fuki = getSpr("blFuki");
		gameMgr.SM.SetVisible(fuki, true);
		fuki.Info.X = sp.Info.X;

		fuki.updateChildPosition();

		DebugLog("listcount=" + list.Count);
		if(list.Count == 0) {
			return false;
		}
		getSpr("blFukiTxt3").Info.Text = System.String.Empty;
		if(stat >= eBUTAILIST_STAT.Command) {
			CommandInfo	com = ((CommandInfo)list[idx]);
			int		com_no = (int)com.com;
			ButaiInfo	bu = com.bu;
			string		s;
			if(com_no < (int)eCommandBtn.Yokai) {
				// Title and description texts are 50+2n-2 and 50+2n-1 for command number n, so n =
				// 3 reads texts 54 and 55.
				s = map.getLang(eLID.Txt, 50+com_no*2-2);
				getSpr("blFukiTxt1").Info.Text = s;
				s = map.getLang(eLID.Txt, 50+com_no*2-1);
				if(com_no == (int)eCommandBtn.Summon) {
					// Appends the unit's remaining summons: MaxSummon minus nSummon.
					s = s+"\n"+System.String.Format(map.getLang(eLID.Wrn, 3), (int)eConst.MaxSummon-bu.nSummon);
				} else if(((int)eCommandBtn.Build <= com_no)&&(com_no <= (int)eCommandBtn.BuildAltar)) {
					// Build commands append the five costs of the building upgrade at the unit's
					// position, formatted with text 48.
					BuildInfo	build = map.getUpgradeBuildNo(bu.X, bu.Y, (eCommandBtn)com_no);
					s = s + "\n"
						+ System.String.Format(map.getLang(eLID.Txt, 48),
										build.TUE, 
										build.WED, 
										build.THI,
										build.FRI,
										build.SAT
										);
				}
				getSpr("blFukiTxt2").Info.Text = s;

				// Research commands append the current and next level to the title and the
				// research cost to the description.
				if((com_no == (int)eCommandBtn.ImprConst)
				|| (((int)eCommandBtn.ImprAtkHu <= com_no)
				 && (com_no <= (int)eCommandBtn.ImprSpdGd))) {
					CampInfo camp = (CampInfo)tohorategy.gi.camp[bu.CampNo-1];
					int		lv = camp.getResarchLevel(com_no);

					s = map.getLang(eLID.Txt, 45);
					getSpr("blFukiTxt1").Info.Text += System.String.Format(s, lv, lv+1);

					DebugLog(getSpr("blFukiTxt1").Info.Text);

					int		tue = 0, wed = 0, thi = 0, fri = 0, sat = 0;

					camp.getResarchCost(com_no, ref tue, ref wed, ref thi, ref fri, ref sat);

					s = map.getLang(eLID.Txt, 48);
					getSpr("blFukiTxt2").Info.Text += "\n"
					+ System.String.Format(s, tue, wed, thi, fri, sat);
				}
			} else {
				// Maps a card's ATTR value by position to an attribute group: entries 0 to 5 are
				// HUMAN and entries 16 and 17 are GHOST; the group's value offsets text 172 below.
				eATTRIB[] ATTRS = 
				{
					eATTRIB.HUMAN,
					eATTRIB.HUMAN,
					eATTRIB.HUMAN,
					eATTRIB.HUMAN,
					eATTRIB.HUMAN,
					eATTRIB.HUMAN,
					eATTRIB.AYAKASHI, // 召喚獣ここから
					eATTRIB.AYAKASHI,
					eATTRIB.AYAKASHI,
					eATTRIB.AYAKASHI,
					eATTRIB.AYAKASHI,
					eATTRIB.AYAKASHI,
					eATTRIB.AYAKASHI,
					eATTRIB.AYAKASHI,
					eATTRIB.AYAKASHI,
					eATTRIB.AYAKASHI,
					eATTRIB.GHOST, 
					eATTRIB.GHOST,
					eATTRIB.KAMI, 
					eATTRIB.KAMI,
					eATTRIB.KAMI,
					eATTRIB.KAMI,
					eATTRIB.AYAKASHI,
				};
				CommandInfo		cmd = (CommandInfo)list[idx];
				CardInfo		ci = tohorategy.CharaData(cmd.CID);
				s = map.getLang(cmd.CID);
				// Summon lists show remaining summons and the card's costs unchanged. Advance
				// lists show costs times ten, so a TUE cost of 3 shows as 30.
				if(!((stat == eBUTAILIST_STAT.AdvanceSub) 
					||(stat == eBUTAILIST_STAT.AppearingAdvanceSub)
					||(stat == eBUTAILIST_STAT.AdvanceSelfSub)
					||(stat == eBUTAILIST_STAT.AppearingAdvanceSelfSub))) {
					s += map.getLang(eLID.Txt, 49);							// 召喚獣
					getSpr("blFukiTxt3").Info.Text 
									+= System.String.Format(map.getLang(eLID.Wrn, 3), ((int)eConst.MaxSummon-bu.nSummon));
					getSpr("blFukiTxt1").Info.Text = s;
					s = map.getLang(eLID.Txt, 48);
					getSpr("blFukiTxt2").Info.Text 
														= System.String.Format(s, ci.TUE, ci.WED, ci.THI, ci.FRI, ci.SAT);
				} else {
					s += map.getLang(eLID.Txt, 176);							// 進化
					getSpr("blFukiTxt1").Info.Text = s;
					s = map.getLang(eLID.Txt, 48);
					getSpr("blFukiTxt2").Info.Text 
														= System.String.Format(s, ci.TUE*10, ci.WED*10, ci.THI*10, ci.FRI*10, ci.SAT*10);
				}
				int			attr = (int)ATTRS[(int)(ci.ATTR)];
				string	attrtx = map.getLang(eLID.Txt, 172+attr);				// 人間
				s = map.getLang(eLID.Txt, 177);									// 属性字1xx HP:zx MP:9x Atk:1x Def:8x
				getSpr("blFukiTxt2").Info.Text += "\n"+System.String.Format(s, attrtx, ci.HP, ci.MP, ci.ATK_1, ci.DF_1);
			}
		} else {
			// A unit entry shows its card name, then its location or goal, then HP and MP as
			// current/max.
			ButaiInfo	bu = ((ButaiInfo)list[idx]);
			Deck		deck = tohorategy.deck[bu.CampNo-1];
			UserCardInfo	card = deck[bu.UID];
			string		s = card.ID;

			s = map.getLang(s);

			getSpr("blFukiTxt1").Info.Text = s;

			if((bu.STAT & eSTAT.RESIDENT) == eSTAT.RESIDENT) {
				s = map.getLang(eLangTxt.駐留中) 
				+ "=(" + bu.X + "," + bu.Y + ")";
			} else {
				// A chase target takes precedence, then a negative DY, then plain destination
				// coordinates; the building note applies only to non-resident units.
				if(bu.isChasing()) {
					s = map.getLang(eLangTxt.目標) + " "
					+ (map.getButaiInfo(bu.Dest)).CallSign;
				}
				else if(bu.DY < 0) {
					s = map.getLang(eLangTxt.目標) + " "
					+ map.getLang(eLangTxt.TXT037);
				}
				else {
					s = map.getLang(eLangTxt.目標) + " (" + bu.DX + "," + bu.DY + ")";
				}
				if((bu.STAT & eSTAT.BUILDING) == eSTAT.BUILDING) {
					s += " " + map.getLang(eLangTxt.TXT028);
				}
			}

			getSpr("blFukiTxt2").Info.Text = s;
			s = "HP:"+bu.HP+"/"+bu.getMaxHP()
			   +" MP:"+bu.MP+"/"+bu.getMaxMP();
			getSpr("blFukiTxt3").Info.Text = s;
		}
		return false;
	}

	public bool OnMouseOut(System.Object obj)
	{
		gameMgr.PlaySe("SE018", false);
		Sprite	sp = (Sprite)obj;
		gameMgr.SM.SetVisible(getSpr("blFuki"), false);

		return false;
	}

	/// <summary>
	/// Adds the four consecutive commands starting at ImprAtkHu, each enabled per index by the map;
	/// the Def and Spd builders below follow the same pattern.
	/// </summary>
	public void MakeSkillSubMenuAtk(ButaiInfo bu)
	{
		ArrayList	al = new ArrayList();
		subjectBu = bu;
		for(int i = 0; i < 4; i++) {
			al.Add(new CommandInfo(eCommandBtn.ImprAtkHu+i, bu, map.isEnableImproveAtk(bu.CampNo, i)));
		}

		changeStat(eBUTAILIST_STAT.ImproveSub, al);
	}



	public void MakeSkillSubMenuDef(ButaiInfo bu)
	{
		ArrayList	al = new ArrayList();
		subjectBu = bu;
		for(int i = 0; i < 4; i++) {
			al.Add(new CommandInfo(eCommandBtn.ImprDefHu+i, bu, map.isEnableImproveDef(bu.CampNo, i)));
		}

		changeStat(eBUTAILIST_STAT.ImproveSub, al);
	}



	public void MakeSkillSubMenuSpd(ButaiInfo bu)
	{
		ArrayList	al = new ArrayList();
		subjectBu = bu;
		for(int i = 0; i < 4; i++) {
			al.Add(new CommandInfo(eCommandBtn.ImprSpdHu+i, bu, map.isEnableImproveSpd(bu.CampNo, i)));
		}

		changeStat(eBUTAILIST_STAT.ImproveSub, al);
	}



	/// <summary>
	/// Lists one entry per id from map.CollectDevelopment, each enabled by
	/// map.isEnableUpgradeChara.
	/// </summary>
	public void MakeUpgCharaSubMenu(ButaiInfo bu)
	{
		ArrayList	al = new ArrayList();
		subjectBu = bu;

		foreach(string s in map.CollectDevelopment(bu.CampNo)) {
			bool	bEnabled = map.isEnableUpgradeChara(bu.CampNo, s);
			CommandInfo cmd = new CommandInfo(s, bu, bEnabled);
			al.Add(cmd);
		}
		// コマンドメニュー
		changeStat(eBUTAILIST_STAT.AdvanceSub, al);
	}



	/// <summary>
	/// Like MakeUpgCharaSubMenu, but the ids come from map.CollectUpgrade for this unit and the
	/// target state is AdvanceSelfSub.
	/// </summary>
	public void MakeUpgSelfCharaSubMenu(ButaiInfo bu)
	{
		ArrayList	al = new ArrayList();
		subjectBu = bu;

		foreach(string s in map.CollectUpgrade(bu)) {
			bool	bEnabled = map.isEnableUpgradeChara(bu.CampNo, s);
			CommandInfo cmd = new CommandInfo(s, bu, bEnabled);
			al.Add(cmd);
		}
		// コマンドメニュー
		changeStat(eBUTAILIST_STAT.AdvanceSelfSub, al);
	}



	/// <summary>
	/// Adds at most one entry, "_" plus the slot number, for the first of four append slots with a
	/// positive id, because of the break. It then adds each card whose TYPE equals the unit's SMON
	/// and whose DevelopList entry at the same index is Developed.
	/// </summary>
	public void MakeSummonSubMenu(ButaiInfo bu)
	{
		ArrayList	al = new ArrayList();
		subjectBu = bu;
		UserCardInfo	uci = tohorategy.deck[bu.CampNo-1][bu.UID];

		for(int i = 0; i < 4; i++) {
			int			ucid = uci.getAppend(i); // この召喚獣枠を使う
			if(ucid > 0) {													// 召喚獣枠に代入
				UserCardInfo	sub = tohorategy.deck[bu.CampNo-1][ucid];

				DebugLog("キャラ所有召喚獣：" + sub.ID);
				bool	bEnabled = map.isEnableToSummon(bu.CampNo, sub.ID, subjectBu);

				al.Add(new CommandInfo("_"+i, bu, bEnabled));
				break;
			}
		}
		CampInfo	camp = (CampInfo)tohorategy.gi.camp[bu.CampNo-1];
		for(int i = 0; i < tohorategy._cardInfo.Length; i++) {				// 召喚獣リストを付加
			CardInfo	ci = tohorategy._cardInfo[i];
			DevelopInfo	info = camp.DevelopList[i];
			if((ci.TYPE == uci.SMON)
			&& (info.Developed)) {
				bool	bEnabled = map.isEnableToSummon(bu.CampNo, ci.ID, subjectBu);
				DebugLog("開発済み召喚獣：" + ci.ID);
				al.Add(new CommandInfo(ci.ID, bu, bEnabled));
			}
		}
		// コマンドメニュー
		changeStat(eBUTAILIST_STAT.SummonSub, al);
	}

	/// <summary>
	/// Shows or hides the caption, cancel button and both page buttons together.
	/// </summary>
	public void setPanelVisible(bool b)
	{
		getSpr("ListCaption").Info.Visible = b;
		getSpr("btnCancel").Info.Visible = b;
		getSpr("btnL").Info.Visible = b;
		getSpr("btnR").Info.Visible = b;
	}
}
