/*
 * Lets the player pick a save slot, confirm through a yes/no dialog, and then either write the
 * current game state to that slot or read it back. Slots are shown a page at a time, and `Page`
 * plus the page-local `selslot` give the absolute save number `selslot + Page * SlotInPage`. Each
 * slot is the XML file `SaveNN` plus a thumbnail `ThumbNN.` in the GYDNSave folder under the
 * persistent data path. The caller must call `setSaveLoadMode` after pushing this mode, and a
 * confirmed load returns `selslot + 100` to the caller.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Ionic.Zip;
using UnityEngine;

public class GM_SAVELOAD : GameModeEx
{
	/// <summary>
	/// Zero-based page index. Sprite names are one-based, so page 0 is "Page1".
	/// </summary>
	private int Page;
	/// <summary>
	/// True when saving and false when loading. It is set only by setSaveLoadMode.
	/// </summary>
	private bool bSave;
	/// <summary>
	/// Scratch copy filled by LoadData(n, false) so a slot caption can be read without touching the
	/// live game state.
	/// </summary>
	public GameInfo gameInfo;
	/// <summary>
	/// Records which prompt was shown, so OnModeReturned knows what a "yes" should do.
	/// </summary>
	private eSaveStat stat;
	public GameMode.trig onPreLoad;
	public string[] comment = new string[(int)eSaveConst.MaxSlot];
	/// <summary>
	/// Zero-based slot index within the current page; -1 means no slot has been chosen yet.
	/// </summary>
	private int selslot = -1;

	public GM_SAVELOAD()
	{
		UID = 3f;
	}

	public override void OnStart()
	{
		base.OnStart();
		onPreLoad = null;
		Page = 0;
		// GetFiles throws if the save folder does not exist, so the folder must be in place before
		// this mode starts.
		string[] files = Directory.GetFiles(Application.persistentDataPath + "/GYDNSave/");
		DateTime t = DateTime.MinValue;
		for (int i = 0; i < files.Length; i++)
		{
			// Matches only paths that end in "/Save" plus two characters. For example,
			// ".../Save05" has "/Save" exactly 7 characters from its end.
			if (files[i].IndexOf("/Save") == files[i].Length - 7)
			{
				DateTime lastWriteTime = File.GetLastWriteTime(files[i]);
				// Keeps the newest file so the dialog opens on the page of the most recently
				// written slot.
				if (t < lastWriteTime)
				{
					t = lastWriteTime;
					int saveNum = int.Parse(files[i].Substring(files[i].Length - 2, 2));
					if (0 <= saveNum && saveNum < (int)eSaveConst.MaxSlot)
					{
						// Integer division maps save numbers 0 to SlotInPage-1 onto page 0, the
						// next SlotInPage onto page 1, and so on.
						Page = saveNum / (int)eSaveConst.SlotInPage;
					}
				}
			}
		}
		getSpr("Page" + (Page + 1)).Info.Toggled = true;
		getSpr("Page" + (Page + 1)).Info.ButtonStat = eButtonState.DOWN;
	}

	public override void OnUpdate()
	{
		// GetKey is true on every frame the key is held, but RemoveMode takes this mode away on
		// the first frame.
		if (Input.GetKey(KeyCode.Escape) && getSpr("Back").Info.Visible)
		{
			gameMgr.PlaySe("se099");
			RemoveMode();
		}
	}

	public override void OnModeReturned(object obj)
	{
		base.OnModeReturned(obj);
		// A value of 0 is what GM_YESNODLG returns for its YES button. NO, or a return from any
		// other mode, does nothing.
		if (gameMgr.returnValue.From == eGAMEMODE.GM_YESNODLG && gameMgr.returnValue.Value == 0)
		{
			switch (stat)
			{
			case eSaveStat.OVERWRITE:
				SaveData(selslot + Page * (int)eSaveConst.SlotInPage);
				RemoveMode();
				break;
			case eSaveStat.SAVE:
				SaveData(selslot + Page * (int)eSaveConst.SlotInPage);
				RemoveMode();
				break;
			case eSaveStat.LOAD:
				// onPreLoad is cleared in OnStart, so only a hook set after this mode started will
				// run before the live state is replaced.
				if (onPreLoad != null)
				{
					onPreLoad(null);
				}
				LoadData(selslot + Page * (int)eSaveConst.SlotInPage, true);
				// The offset of 100 tells the caller that a load took place. GM_TITLEMENU treats
				// any value above 99 as "start the loaded game".
				RemoveMode(selslot + 100);
				break;
			}
		}
	}

	private void SaveLoadDone()
	{
		if (bSave)
		{
			// An existing slot asks "overwrite?" and an empty one asks "save?". Both confirm to
			// the same SaveData call.
			if (isExistsSaveData(selslot + Page * (int)eSaveConst.SlotInPage))
			{
				OverlapMode(eGAMEMODE.GM_YESNODLG, true);
				((GM_YESNODLG)gameMgr.CurrentMode).setText("上書きしますか？");
				stat = eSaveStat.OVERWRITE;
			}
			else
			{
				OverlapMode(eGAMEMODE.GM_YESNODLG, true);
				((GM_YESNODLG)gameMgr.CurrentMode).setText("保存しますか？");
				stat = eSaveStat.SAVE;
			}
		}
		else
		{
			OverlapMode(eGAMEMODE.GM_YESNODLG, true);
			((GM_YESNODLG)gameMgr.CurrentMode).setText("ロードしますか？");
			stat = eSaveStat.LOAD;
		}
	}

	public override void OnLClick(object obj)
	{
		Sprite sprite = (Sprite)obj;
		if (sprite.Info.getName().IndexOf("Slot") == 0)
		{
			gameMgr.PlaySe("se099");
			// Clicking a slot that is already selected confirms it, the same as pressing Done.
			if (sprite.Info.Toggled)
			{
				SaveLoadDone();
			}
			else
			{
				// "Slot3" gives Substring(4) = "3", so selslot is 2.
				selslot = int.Parse(sprite.Info.getName().Substring(4)) - 1;
				if (selslot < 0)
				{
					return;
				}
				// Clears the highlight on every slot of the page so that only the clicked one
				// stays toggled.
				for (int i = 0; i < (int)eSaveConst.SlotInPage; i++)
				{
					getSpr("Slot" + (i + 1)).Info.Toggled = false;
					getSpr("Slot" + (i + 1)).Info.ButtonStat = eButtonState.NORMAL;
				}
				sprite.Info.Toggled = true;
				getSpr("Done").setEnabled(true);
			}
		}
		if (sprite.Info.getName().IndexOf("Page") == 0)
		{
			gameMgr.PlaySe("se099");
			// "Page2" gives Page = 1. UpdatePage then rebuilds all slots for that page, and Done
			// stays disabled until a slot is picked again.
			Page = int.Parse(sprite.Info.getName().Substring(4)) - 1;
			UpdatePage();
			getSpr("Done").setEnabled(false);
			for (int j = 0; j < (int)eSaveConst.MaxPage; j++)
			{
				getSpr("Page" + (j + 1)).Info.Toggled = false;
				getSpr("Page" + (j + 1)).Info.ButtonStat = eButtonState.NORMAL;
			}
			sprite.Info.Toggled = true;
		}
		if (sprite.Info.getName() == "Done")
		{
			gameMgr.PlaySe("se099");
			if (selslot < 0)
			{
				return;
			}
			SaveLoadDone();
		}
		if (sprite.Info.getName() == "Back")
		{
			gameMgr.PlaySe("se099");
			RemoveMode();
		}
		// Runs after any click, so the clicked sprite's children follow its current position.
		sprite.updateChildPosition();
	}

	public bool isExistsSaveData(int n)
	{
		int cnt = 0;
		// A negative n asks whether any slot from 0 to MaxSlot-1 has a file. Zero or more checks
		// one slot.
		if (n < 0)
		{
			for (int i = 0; i < (int)eSaveConst.MaxSlot; i++)
			{
				// D2 pads the number to two digits, so slot 5 is "Save05".
				string path = Application.persistentDataPath + "/GYDNSave/Save" + i.ToString("D2");
				if (new FileInfo(path).Exists)
				{
					cnt++;
				}
			}
		}
		else
		{
			string path = Application.persistentDataPath + "/GYDNSave/Save" + n.ToString("D2");
			if (new FileInfo(path).Exists)
			{
				cnt++;
			}
		}
		if (cnt == 0)
		{
			return false;
		}
		return true;
	}

	public bool isExistsSaveData()
	{
		return isExistsSaveData(-1);
	}

	/// <summary>
	/// With tf true, deserializes into the game manager's live GameInfo and rebuilds its runtime
	/// table and stacks from the list fields. With tf false, it only fills the local gameInfo for
	/// preview. FileMode.Open throws if the slot file is missing.
	/// </summary>
	public void LoadData(int saveNum, bool tf)
	{
		string path = Application.persistentDataPath + "/GYDNSave/Save" + saveNum.ToString("D2");
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(GameInfo));
		FileStream fileStream = new FileStream(path, FileMode.Open);
		if (tf)
		{
			((TOHORATEGY)gameMgr).gi = (GameInfo)xmlSerializer.Deserialize(fileStream);
		}
		else
		{
			gameInfo = (GameInfo)xmlSerializer.Deserialize(fileStream);
		}
		fileStream.Close();
		if (tf)
		{
			gameMgr.ArrayListToHashTable(((TOHORATEGY)gameMgr).gi.valueTableKey, ((TOHORATEGY)gameMgr).gi.valueTableValue, ref ((TOHORATEGY)gameMgr).valueTable);
			gameMgr.ArrayListToStack(((TOHORATEGY)gameMgr).gi.SubStack, ref ((TOHORATEGY)gameMgr).SubStack);
			gameMgr.ArrayListToStack(((TOHORATEGY)gameMgr).gi.SwitchStack, ref ((TOHORATEGY)gameMgr).SwitchStack);
		}
	}

	public void SaveData(int saveNum)
	{
		// Copies the runtime hashtable and stacks into the serializable list fields of gi, because
		// XmlSerializer writes only those fields.
		gameMgr.HashTableToArrayList(((TOHORATEGY)gameMgr).valueTable, ref ((TOHORATEGY)gameMgr).gi.valueTableKey, ref ((TOHORATEGY)gameMgr).gi.valueTableValue);
		gameMgr.StackToArrayList(((TOHORATEGY)gameMgr).SubStack, ref ((TOHORATEGY)gameMgr).gi.SubStack);
		gameMgr.StackToArrayList(((TOHORATEGY)gameMgr).SwitchStack, ref ((TOHORATEGY)gameMgr).gi.SwitchStack);
		gameMgr.HashTableToArrayList(((TOHORATEGY)gameMgr).valueTable, ref ((TOHORATEGY)gameMgr).gi.valueTableKey, ref ((TOHORATEGY)gameMgr).gi.valueTableValue);
		// The caption reads year/month/day then hours:minutes. Hours and minutes are padded to two
		// digits; month and day are not.
		DateTime now = DateTime.Now;
		((TOHORATEGY)gameMgr).gi.SaveComment = string.Concat(new object[]
		{
			now.Year,
			"/",
			now.Month,
			"/",
			now.Day,
			" ",
			now.Hour.ToString("D2"),
			":",
			now.Minute.ToString("D2")
		});
		string path = Application.persistentDataPath + "/GYDNSave/Save" + saveNum.ToString("D2");
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(GameInfo));
		// FileMode.Create replaces any existing file in the slot.
		FileStream fileStream = new FileStream(path, FileMode.Create);
		xmlSerializer.Serialize(fileStream, ((TOHORATEGY)gameMgr).gi);
		fileStream.Close();
		// Copies the captured screenshot "temp." into this slot's thumbnail, overwriting any old
		// one. The copy throws if "temp." does not exist.
		File.Copy(Application.persistentDataPath + "/GYDNSave/temp.", Application.persistentDataPath + "/GYDNSave/Thumb" + saveNum.ToString("D2") + ".", true);
	}

	public void UpdatePage()
	{
		for (int i = 0; i < (int)eSaveConst.SlotInPage; i++)
		{
			// Maps page-local slot i to its absolute save number; slot 0 on page 2 is save 2 *
			// SlotInPage.
			UpdateSlot(i, Page * (int)eSaveConst.SlotInPage + i);
		}
		// Frees textures released when the thumbnails were replaced.
		Resources.UnloadUnusedAssets();
	}

	public void UpdateSlot(int slotNum, int saveNum)
	{
		Debug.Log("UpdateSlot Slot" + (slotNum + 1));
		Sprite spr = getSpr("Slot" + (slotNum + 1));
		// Starts every caption with language text 40 and replaces it below only when the slot has
		// data.
		getSpr("Caption" + (slotNum + 1)).Info.Text = tohorategy.getLang(eLID.Txt, 40);
		// In load mode a slot stays unclickable unless it has data. In save mode every slot stays
		// enabled, so empty ones can be written.
		if (!bSave)
		{
			spr.setEnabled(false);
		}
		string thumbPath = Application.persistentDataPath + "/GYDNSave/Thumb" + saveNum.ToString("D2") + ".";
		// A slot counts as filled when its thumbnail exists. Its save file is then opened by
		// LoadData, which throws if only the thumbnail is present.
		if (File.Exists(thumbPath))
		{
			LoadData(saveNum, false);
			getSpr("Caption" + (slotNum + 1)).Info.Text = gameInfo.SaveComment;
			gameMgr.ChangeTextureEx(getSpr("Thumb" + (slotNum + 1)), thumbPath, spr.Info.Width, spr.Info.Height);
			getSpr("Slot" + (slotNum + 1)).setEnabled(true);
		}
		else
		{
			Sprite thumb = getSpr("Thumb" + (slotNum + 1));
			gameMgr.ChangeTexture(getSpr("Thumb" + (slotNum + 1)), "NoData");
			thumb.Info.UW = thumb.Texture.width;
			thumb.Info.VH = thumb.Texture.height;
			// Scales the placeholder texture to fill the sprite. For example, a 200-wide sprite
			// over a 100-wide texture gives scaleU 2.
			thumb.Info.scaleU = (float)thumb.Info.Width / thumb.Info.UW;
			thumb.Info.scaleV = (float)thumb.Info.Height / thumb.Info.VH;
		}
	}

	/// <summary>
	/// Must be called right after the mode is pushed, because it sets bSave before the first
	/// UpdatePage.
	/// </summary>
	public void setSaveLoadMode(bool bSaveLoad)
	{
		bSave = bSaveLoad;
		if (bSave)
		{
			// Picks the horizontal texture offset of the Done button for save or load mode, with
			// separate offsets for the macOS player.
			getSpr("Done").Info.U = 584;
			if (Application.platform == RuntimePlatform.OSXPlayer)
			{
				getSpr("Done").Info.U = 448;
			}
		}
		else
		{
			getSpr("Done").Info.U = 730;
			if (Application.platform == RuntimePlatform.OSXPlayer)
			{
				getSpr("Done").Info.U = 560;
			}
		}
		UpdatePage();
		getSpr("Done").setEnabled(false);
	}
}
