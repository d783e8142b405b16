/*
 * Central game manager that registers the screen modes with their sprite resources, creates the
 * save folders and holds the game tables read from XML text assets under Resources/Text. System
 * settings and achievements round-trip through PlayerPrefs. The user's player and deck are
 * serialized to an XML file, and can be copied into one of four player slots through a shared
 * PlayerSaveData. Character archives under persistentDataPath/Chara are found by a name computed
 * from a card number and the computer ID. LoadGameInfo must run before card lookups or deck
 * building, and players must be initialized before their decks are loaded, saved or copied.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using UnityEngine;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;

/// <summary>
/// Members such as sysInfo, SM, idWidth, idHeight, COMMON_KEY and getComputerID are used here but
/// declared outside this class.
/// </summary>
public class TOHORATEGY : GameManager
{
    #region GameInfo
    /// <summary>
    /// The constructor creates this object and its key, value and stack lists; LoadGameInfo appends
    /// one DevelopInfo per card to its devInfo list.
    /// </summary>
    public GameInfo gi;
    #endregion
    #region CharaInfo
    /// <summary>
    /// Filled by LoadGameInfo from Text/Card; CharaData and CharaDataIndex search it by ID, so they
    /// need LoadGameInfo to have run first.
    /// </summary>
    public CardInfo[] _cardInfo;
    #endregion
    #region BuildInfo
    /// <summary>
    /// Each entry's Index is set to its array position while loading.
    /// </summary>
    public BuildInfo[] buildInfo;
    #endregion
    #region CampInfo
    /// <summary>
    /// Each entry is initialized and given its array position as nID while loading.
    /// </summary>
    public CampInfo[] campInfo;
    #endregion
    #region LangInfo
    /// <summary>
    /// Copied from sysInfo.floatVar[0] by SysLoadData; InitSysData sets that slot to 0.5.
    /// </summary>
    public float waitTime;
    /// <summary>
    /// getLang indexes this by an eLID value plus an offset; each entry holds one string per
    /// language.
    /// </summary>
    public LangInfo[] lang;
    #endregion
    #region CampaignInfo
    public CampaignInfo[] campaign;
    #endregion
    #region MapInfo
    public MapInfo[] map;
    #endregion
    #region ResearchInfo
    /// <summary>
    /// Static, so one research table is shared by every TOHORATEGY instance and replaced on each
    /// LoadGameInfo call.
    /// </summary>
    public static ResearchInfo[] research;
    #endregion
    #region ItemInfo
    public ItemInfo[] item;
    #endregion
    #region SpellCardInfo
    public SpellCardInfo[] spellcard;
    #endregion
    #region デッキ情報
    /// <summary>
    /// Four slots parallel to playerInfo; InitializePlayer builds deck[n] from playerInfo[n].
    /// </summary>
    public Deck[] deck;
    #endregion
    #region プレイヤー情報
    public PlayerInfo[] playerInfo;
    /// <summary>
    /// Kept apart from the four slots; SaveUserDeck and LoadUserDeck move these two to and from the
    /// FENSABEXSave/User file.
    /// </summary>
    public Deck UserDeck;
    public PlayerInfo UserPlayerInfo;
    #endregion

    #region スクリプトデータ
    public Hashtable valueTable; // GameInfo.による検索のためにハッシュを使用
    public Stack SubStack;
    public Stack SwitchStack;
    #endregion

    #region 必要な外部クラス参照
    public ConnDB DB;																// データベース接続用
    #endregion

    public ArrayList his = new ArrayList();

    #region デバッグ用
    public float DbgSeed = -1f;
    public float DbgPara1 = -1f;
    public float DbgPara2 = -1f;
    public float DbgPara3 = -1f;
    public float DbgPara4 = -1f;
    public bool DbgSight = true;
    public float DbgSize = -1f;
    public float DbgDiff = 1f;
    public float DbgCamp1 = 999999f;
    public float DbgCamp2 = 999999f;
    public float DbgCamp3 = 999999f;
    public float DbgCamp4 = 999999f;
    #endregion

    /// <summary>
    /// Sets the 1024x576 layout size and creates the script containers; playerInfo and deck get
    /// four slots each, but the slots stay null until InitializePlayer fills them.
    /// </summary>
    TOHORATEGY()
    {
        idWidth = 1024;
        idHeight = 576;
        valueTable = new Hashtable();
        SubStack = new Stack();
        SwitchStack = new Stack();
        gi = new GameInfo();
        // GameInfo gets its own lists for table keys, values and both stacks, separate from the
        // Hashtable and Stack objects created above.
        gi.valueTableKey = new ArrayList();
        gi.valueTableValue = new ArrayList();
        gi.SubStack = new ArrayList();
        gi.SwitchStack = new ArrayList();

        // ConnDB receives this manager as its back reference.
        DB = new ConnDB(this);

        playerInfo = new PlayerInfo[4];
        deck = new Deck[4];
    }

    #region Win32Interface
    //Windowsのタイトルバー操作
    [DllImport("user32.dll")]
    public static extern bool SetWindowText(System.IntPtr hwnd, string lpString);
    /// <summary>
    /// FindWindow returns the window handle that SetWindowText takes as hwnd.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern System.IntPtr FindWindow(string className, string windowName);

    #endregion

    #region Achieve

    #region Steam
    // 実績判定
    // 通常実績は[0]に 追加実績は[1]に
    public BitArray Achieve = new BitArray(64);
    #endregion

    #endregion

    #region GameManager Utility Function
    /// <summary>
    /// Registers each game mode with its handler object and sprite resource path. It then creates
    /// both save folders if absent, so that later writes such as SaveUserDeck find their directory.
    /// </summary>
    protected override void ManagerOnStart()
    {
        RegistMode(eGAMEMODE.GM_LOGO, (new GM_LOGO()), "Text/sprLogo");
        RegistMode(eGAMEMODE.GM_TITLEMENU, (new GM_TITLEMENU()), "Text/sprTitleMenu");
        RegistMode(eGAMEMODE.GM_SAVELOAD, (new GM_SAVELOAD()), "Text/sprSaveLoad");
        RegistMode(eGAMEMODE.GM_CONFIG, (new GM_CONFIG()), "Text/sprConfig");
        RegistMode(eGAMEMODE.GM_TUTORIAL, (new GM_TUTORIAL()), "Text/sprTutorial");
        RegistMode(eGAMEMODE.GM_MAP, (new GM_MAP()), "Text/sprMap");
        RegistMode(eGAMEMODE.GM_BUTAILIST, (new GM_BUTAILIST()), "Text/sprButaiList");
        RegistMode(eGAMEMODE.GM_MAPSELECT, (new GM_MAPSELECT()), "Text/sprMapSelect");
        RegistMode(eGAMEMODE.GM_ADV, (new GM_ADV()), "Text/sprAdv");
        RegistMode(eGAMEMODE.GM_HISTORY, (new GM_HISTORY()), "Text/sprHistory");
        RegistMode(eGAMEMODE.GM_OKDLG, (new GM_OKDLG()), "Text/sprOkDlg");
        RegistMode(eGAMEMODE.GM_SYSDLG, (new GM_SYSDLG()), "Text/sprSysDlg");
        RegistMode(eGAMEMODE.GM_YESNODLG, (new GM_YESNODLG()), "Text/sprYesNoDlg");
        RegistMode(eGAMEMODE.GM_CampInfoDLG, (new GM_CampInfoDLG()), "Text/sprCampInfoDLG");
        RegistMode(eGAMEMODE.GM_ResultInfoDLG, (new GM_ResultInfoDLG()), "Text/sprResultInfoDLG");
        RegistMode(eGAMEMODE.GM_LABEL, (new GM_LABEL()), "Text/sprLabel");

        if(!Directory.Exists(Application.persistentDataPath+ "/FENSABEXSave/")) 
            Directory.CreateDirectory(Application.persistentDataPath+ "/FENSABEXSave/");
        if(!Directory.Exists(Application.persistentDataPath+ "/GYDNSave/")) 
            Directory.CreateDirectory(Application.persistentDataPath+ "/GYDNSave/");
    }

    #endregion
    #region 言語処理

    /// <summary>
    /// The entry index is the eLID value plus num, and the current language selects the string
    /// within that entry. For example, if lid were 200 and num 3, the text comes from
    /// lang[203].Lang[(int)sysInfo.Language]. This needs LoadGameInfo to have filled lang.
    /// </summary>
    public string getLang(eLID lid, int num)
    {
        int l = (int)sysInfo.Language;
        LangInfo lang = this.lang[(int)lid + num];
        return lang.Lang[l];
    }

    #endregion
    #region システムデータのセーブ/ロード

    /// <summary>
    /// Writes the default settings and saves them at once through SysSaveData, so PlayerPrefs holds
    /// every key that SysLoadData then reads.
    /// </summary>
    public void InitSysData()
    {
        sysInfo.BGM_Volume = 3;
        sysInfo.SE_Volume = 3;
        sysInfo.Language = eLangMsg.Japanese;
        sysInfo.floatVar[0] = 0.5f;
        sysInfo.intVar[0] = 5;
        sysInfo.Reveal = 0;
        SysSaveData();
        Debug.Log("SystemInfo Inited.");
    }

    /// <summary>
    /// On the first run there is no "initialized" key. All prefs are then wiped and defaults
    /// written before reading, so the reads below get those defaults instead of the zero or empty
    /// values PlayerPrefs returns for missing keys.
    /// </summary>
    public void SysLoadData()
    {
        if (!PlayerPrefs.HasKey("initialized"))
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("initialized", 1);
            PlayerPrefs.SetString("UserID", string.Empty);
            this.InitSysData();
        }

        sysInfo.ProductLevel = PlayerPrefs.GetString("ProductLevel");
        sysInfo.UserID = PlayerPrefs.GetString("UserID");
        sysInfo.Password = PlayerPrefs.GetString("Password");
        sysInfo.BGM_Volume = (short)PlayerPrefs.GetInt("BGM_Volume");
        sysInfo.SE_Volume = (short)PlayerPrefs.GetInt("SE_Volume");
        sysInfo.SPEED = (short)PlayerPrefs.GetInt("SPEED");
        sysInfo.AUTOSPEED = (short)PlayerPrefs.GetInt("AUTOSPEED");
        sysInfo.Language = (eLangMsg)PlayerPrefs.GetInt("Language");
        sysInfo.Reveal = (byte)PlayerPrefs.GetInt("REVEAL");

        // BitArray built from these ints takes 32 bits from each: Achievement_0 fills bits 0 to 31
        // and Achievement_1 fills bits 32 to 63, matching the 64-bit Achieve field.
        for (int i = 0; i < 2; i++)
        {
            sysInfo.Achievement[i] = PlayerPrefs.GetInt("Achievement_" + i);
        }

        // Each of the 256 int and 256 float slots uses an indexed key such as intVar_0; the short
        // cast keeps only the low 16 bits of a stored int.
        for (int i = 0; i < 256; i++)
        {
            sysInfo.intVar[i] = (short)PlayerPrefs.GetInt("intVar_" + i);
        }
        for (int i = 0; i < 256; i++)
        {
            sysInfo.floatVar[i] = PlayerPrefs.GetFloat("floatVar_" + i);
        }

        waitTime = sysInfo.floatVar[0];

        // 達成情報の読み込み
        Achieve = new BitArray(sysInfo.Achievement);

    }

    /// <summary>
    /// Writes the same keys and counts that SysLoadData reads, then calls PlayerPrefs.Save so the
    /// values are written to storage now rather than at application exit.
    /// </summary>
    public void SysSaveData()
    {
        PlayerPrefs.SetString("ProductLevel", sysInfo.ProductLevel);
        PlayerPrefs.SetString("UserID", sysInfo.UserID);
        PlayerPrefs.SetString("Password", sysInfo.Password);
        PlayerPrefs.SetInt("BGM_Volume", sysInfo.BGM_Volume);
        PlayerPrefs.SetInt("SE_Volume", sysInfo.SE_Volume);
        PlayerPrefs.SetInt("SPEED", sysInfo.SPEED);
        PlayerPrefs.SetInt("AUTOSPEED", sysInfo.AUTOSPEED);
        PlayerPrefs.SetInt("Language", (int)sysInfo.Language);
        PlayerPrefs.SetInt("REVEAL", sysInfo.Reveal);

        for (int i = 0; i < 2; i++)
        {
            PlayerPrefs.SetInt("Achievement_" + i, sysInfo.Achievement[i]);
        }
        for (int i = 0; i < 256; i++)
        {
            PlayerPrefs.SetInt("intVar_" + i, sysInfo.intVar[i]);
        }
        for (int i = 0; i < 256; i++)
        {
            PlayerPrefs.SetFloat("floatVar_" + i, sysInfo.floatVar[i]);
        }
        PlayerPrefs.Save();
    }
    #endregion
    #region ゲーム情報の読み込み
    /// <summary>
    /// Each table is read from a TextAsset under Resources/Text, and its XML array is deserialized
    /// with a root element named after the table, such as Card or Build. If an asset is missing,
    /// data is null and the next LoadXml line throws; tables loaded before it stay loaded. Each
    /// call appends another set of DevelopInfo entries to gi.devInfo.
    /// </summary>
    public void LoadGameInfo()
    {
        XmlSerializer serializer;
        TextAsset data;
        XmlDocument doc;
        /*******************/
        /* Charaデータ読込み */
        data = (TextAsset)Resources.Load("Text/Card");
        doc = new XmlDocument();
        doc.LoadXml(data.text);
        serializer = new XmlSerializer(typeof(CardInfo[]), new XmlRootAttribute("Card"));
        _cardInfo = (CardInfo[])serializer.Deserialize(new XmlNodeReader(doc));
        foreach (CardInfo c in _cardInfo)
        {
            DevelopInfo inf = new DevelopInfo();
            inf.Developed = c.Developed;
            // The develop limit is HP divided by ten; for example, HP 120 gives 12.
            inf.DevelopLimit = (c.HP) / 10;
            gi.devInfo.Add(inf);
        }

        Debug.Log("Chara Load OK");
        /*******************/
        /* Buildデータ読込み */
        data = (TextAsset)Resources.Load("Text/Build");
        doc = new XmlDocument();
        doc.LoadXml(data.text);
        serializer = new XmlSerializer(typeof(BuildInfo[]), new XmlRootAttribute("Build"));
        buildInfo = (BuildInfo[])serializer.Deserialize(new XmlNodeReader(doc));
        int j = 0;
        foreach (BuildInfo b in buildInfo)
        {
            // The first Build entry gets Index 0, the second 1, and so on.
            b.Index = j++;
        }
        Debug.Log("Build Load OK");
        /*******************/
        /* Campデータ読込み */
        data = (TextAsset)Resources.Load("Text/Camp");
        doc = new XmlDocument();
        doc.LoadXml(data.text);
        serializer = new XmlSerializer(typeof(CampInfo[]), new XmlRootAttribute("Camp"));
        campInfo = (CampInfo[])serializer.Deserialize(new XmlNodeReader(doc));
        j = 0;
        foreach (CampInfo c in campInfo)
        {
            // Initialize runs before nID is set; nID equals the entry's array position.
            c.Initialize();
            c.nID = j++;
        }
        Debug.Log("Camp Load OK");
        /*******************/
        /* Itemデータ読込み */
        data = (TextAsset)Resources.Load("Text/Item");
        doc = new XmlDocument();
        doc.LoadXml(data.text);
        serializer = new XmlSerializer(typeof(ItemInfo[]), new XmlRootAttribute("Item"));
        item = (ItemInfo[])serializer.Deserialize(new XmlNodeReader(doc));
        Debug.Log("Item Load OK");
        /**********************/
        /* Spellcardデータ読込み */
        data = (TextAsset)Resources.Load("Text/SpellCard");
        doc = new XmlDocument();
        doc.LoadXml(data.text);
        serializer = new XmlSerializer(typeof(SpellCardInfo[]), new XmlRootAttribute("SpellCard"));
        spellcard = (SpellCardInfo[])serializer.Deserialize(new XmlNodeReader(doc));
        Debug.Log("SpellCard Load OK");
        /**********************/
        /* 会話データ読み込み */
        data = (TextAsset)Resources.Load("Text/Lang");
        doc = new XmlDocument();
        doc.LoadXml(data.text);
        serializer = new XmlSerializer(typeof(LangInfo[]), new XmlRootAttribute("Lang"));
        lang = (LangInfo[])serializer.Deserialize(new XmlNodeReader(doc));
        foreach (LangInfo l in lang)
        {
            // Each entry is initialized after deserialization and before getLang reads it.
            l.Initialize();
        }
        Debug.Log("Lang Load OK");
        /**********************/
        /* キャンペーンデータ読込み */
        data = (TextAsset)Resources.Load("Text/Campaign");
        doc = new XmlDocument();
        doc.LoadXml(data.text);
        serializer = new XmlSerializer(typeof(CampaignInfo[]), new XmlRootAttribute("Campaign"));
        campaign = (CampaignInfo[])serializer.Deserialize(new XmlNodeReader(doc));
        Debug.Log("Campaign Load OK");
        /**********************/
        /* マップ情報読み込み */
        data = (TextAsset)Resources.Load("Text/Map");
        doc = new XmlDocument();
        doc.LoadXml(data.text);
        serializer = new XmlSerializer(typeof(MapInfo[]), new XmlRootAttribute("Map"));
        map = (MapInfo[])serializer.Deserialize(new XmlNodeReader(doc));
        Debug.Log("Map Load OK");
        /**********************/
        /* 研究情報読み込み */
        data = (TextAsset)Resources.Load("Text/Research");
        doc = new XmlDocument();
        doc.LoadXml(data.text);
        serializer = new XmlSerializer(typeof(ResearchInfo[]), new XmlRootAttribute("Research"));
        research = (ResearchInfo[])serializer.Deserialize(new XmlNodeReader(doc));
        Debug.Log("Research OK");
    }
    #endregion
    #region

    public ArrayList partList = new ArrayList();
    /// <summary>
    /// Probes PEffect01 through PEffect99, with n formatted as two digits. A found asset is
    /// deserialized with its own name as the XML root; a missing one gets a one-element default
    /// array. Each call therefore appends 99 entries, and index n-1 of a fresh list refers to
    /// PEffect n.
    /// </summary>
    public void LoadParticleInfo()
    {
        for (int n = 1; n < 100; n++)
        {
            string name = "PEffect" + n.ToString("D2");
            TextAsset data = (TextAsset)Resources.Load("Text/" + name);
            ParticleInfo[] pi;
            XmlSerializer serializer;
            if (data != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(data.text);
                serializer = new XmlSerializer(typeof(ParticleInfo[]), new XmlRootAttribute(name));
                pi = (ParticleInfo[])serializer.Deserialize(new XmlNodeReader(doc));
                partList.Add(pi);
            }
            else
            {
                pi = new ParticleInfo[1];
                pi[0] = new ParticleInfo();
                partList.Add(pi);
            }
        }
    }

    #endregion

    #region ユーザ処理
    /// <summary>
    /// Hashes the MAC address joined with a new GUID; the GUID makes each call return a different
    /// value.
    /// </summary>
    public string getUserUID()
    {
        return Common.encodeSHA1(Common.getMACAdress()
            + System.Guid.NewGuid().ToString());
    }

    /// <summary>
    /// Reads the first 16 bytes and returns the byte at offset 12 as the version. If Read fills
    /// fewer bytes, the unfilled bytes of the buffer stay zero.
    /// </summary>
    int getArchiveVersion(string fname)
    {
        FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
        byte[] buf = new byte[16];
        fs.Read(buf, 0, 16);
        fs.Dispose();
        return (int)buf[12];
    }

    /// <summary>
    /// Returns the archive version of a character file, or -1 if the file is absent. The name comes
    /// from Encrypt.EncryptHexString of the four-digit number (7 becomes "0007") and the computer
    /// ID; nn equal to 1 prefixes an underscore, as in "_0007".
    /// </summary>
    public int checkProductChara(int no, int nn)
    {
        int ret = -1;
        string cid = getComputerID();
        string path = Application.persistentDataPath + "/Chara/";
        string fname = Encrypt.EncryptHexString(no.ToString("D4"), cid) + ".nzs";
        if (nn == 1) fname = Encrypt.EncryptHexString("_" + no.ToString("D4"), cid) + ".nzs";
        if (System.IO.File.Exists(path + fname))
        {
            ret = getArchiveVersion(path + fname);
        }

        return ret;
    }

    /// <summary>
    /// True only when the archive exists and GZipStorage reports a story.txt entry in it; the
    /// &amp;&amp; makes File.Exists run first, so GZipStorage is never asked about a missing file.
    /// </summary>
    public bool checkStoryChara(int no)
    {
        bool ret = false;
        string cid = getComputerID();
        string path = Application.persistentDataPath + "/Chara/";
        string fname = Encrypt.EncryptHexString(no.ToString("D4"), cid) + ".nzs";
        if (System.IO.File.Exists(path + fname) && GZipStorage.isExist(path + fname, "story.txt"))
        {
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// Builds the same path as checkStoryChara without checking that the file exists, and logs the
    /// number-to-name mapping.
    /// </summary>
    public string getEncodedFileName(int no)
    {
        string cid = getComputerID();
        string path = Application.persistentDataPath + "/Chara/";
        string fname = Encrypt.EncryptHexString(no.ToString("D4"), cid) + ".nzs";
        Debug.Log(no + " = " + fname);
        return path + fname;
    }

    /// <summary>
    /// Reloads the named sprite's texture from filename inside the archive for character number no.
    /// </summary>
    public void ReloadTexture(int no, String sprname, String filename)
    {
        SM.texCtrl.Reload(sprname, getEncodedFileName(no), filename);
    }

    public void EntryCampaign(int no)
    {

    }

    public void EntryMap(int no)
    {

    }

    /// <summary>
    /// Creates the user's player with 100 CP and MP, with every other counter and clear flag
    /// zeroed, then builds UserDeck on it. This must run before LoadUserDeck, SaveUserDeck or
    /// CopyUserDeck, which call into these objects.
    /// </summary>
    public void InitializeUserPlayer()
    {
        UserPlayerInfo = new PlayerInfo();
        UserPlayerInfo.init();
        UserPlayerInfo.CP = 100;
        UserPlayerInfo.MP = 100;
        UserPlayerInfo.TP = 0;
        UserPlayerInfo.SP = 0;
        UserPlayerInfo.TUE = 0; UserPlayerInfo.WED = 0; UserPlayerInfo.THI = 0;
        UserPlayerInfo.FRI = 0; UserPlayerInfo.SAT = 0;

        UserPlayerInfo.GOLD = 0; UserPlayerInfo.SILVER = 0; UserPlayerInfo.BRONSE = 0;
        UserPlayerInfo.CLEARFLAG0 = 0;
        UserPlayerInfo.CLEARFLAG1 = 0;
        UserPlayerInfo.CLEARFLAG2 = 0;
        UserDeck = new Deck(UserPlayerInfo);
    }

    /// <summary>
    /// Same defaults as InitializeUserPlayer, but for slot n; n must be 0 to 3 because both arrays
    /// hold four entries.
    /// </summary>
    public void InitializePlayer(int n)
    {
        playerInfo[n] = new PlayerInfo();
        playerInfo[n].init();
        playerInfo[n].CP = 100;
        playerInfo[n].MP = 100;
        playerInfo[n].TP = 0;
        playerInfo[n].SP = 0;
        playerInfo[n].TUE = 0; playerInfo[n].WED = 0; playerInfo[n].THI = 0;
        playerInfo[n].FRI = 0; playerInfo[n].SAT = 0;

        playerInfo[n].GOLD = 0; playerInfo[n].SILVER = 0; playerInfo[n].BRONSE = 0;
        playerInfo[n].CLEARFLAG0 = 0;
        playerInfo[n].CLEARFLAG1 = 0;
        playerInfo[n].CLEARFLAG2 = 0;
        deck[n] = new Deck(playerInfo[n]);
    }

    /// <summary>
    /// This overload fills playerInfo[nn] and deck[nn] and leaves UserPlayerInfo untouched.
    /// </summary>
    public void InitializeUserPlayer(int nn)
    {
        InitializePlayer(nn);
    }

    #endregion

    #region 便利関数やっつけ

    // キャラ情報をすべて出力
    public CardInfo[] _CardDatas { get { return _cardInfo; } }

    // 指定のキャラ情報を返す
    public CardInfo CharaData(string s)
    {
        // Linear search by ID. An unknown ID returns a new default CardInfo instead of null, so a
        // null check cannot detect a miss.
        foreach (CardInfo c in _cardInfo)
        {
            if (c.ID == s)
            {
                return c;
            }
        }
        return new CardInfo();
    }

    /*--
	指定キャラデータのインデックスを返す
	@Param: s キャラ名
	--*/
    public int CharaDataIndex(string s)
    {
        // Returns the position of the first entry whose ID matches, or -1 if none does.
        for (int i = 0; i < _cardInfo.Length; i++)
        {
            if (_cardInfo[i].ID == s)
            {
                return i;
            }
        }
        return -1;
    }
    #endregion

    #region プレイヤー情報

    /// <summary>
    /// 直近にプレイしたマップを含むキャンペーンと、マップ情報を返す
    /// Xにキャンペーン番号、Yにマップ番号を返す。ないときはマイナス値を返す
    /// </summary>
    /// <returns></returns>
    public Pair getLatestCampMap()
    {
        // Starts with x = -1 and y set to the latest map of player slot 0, which must be
        // initialized. Each campaign's slots MAP0 to MAP15 are compared in turn, and the first
        // match parses that campaign's ID into x; with no match x stays -1. Example: latest map 12
        // found in MAP3 of campaign "2" gives (2, 12). int.Parse throws if a matching ID is not
        // numeric.
        Pair ret = new Pair(-1, playerInfo[0].getLatestMap());
        foreach (CampaignInfo c in campaign)
        {
            if (c.MAP0 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP1 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP2 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP3 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP4 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP5 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP6 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP7 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP8 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP9 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP10 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP11 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP12 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP13 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP14 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
            else if (c.MAP15 == ret.y)
            {
                ret.x = int.Parse(c.ID);
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// ユーザのデッキを読み込む
    /// </summary>
    public bool LoadUserDeck()
    {
        // Returns false, leaving user data unchanged, when the save file is missing. Otherwise the
        // XML is deserialized and handed to UserPlayerInfo and UserDeck with COMMON_KEY, the key
        // SaveUserDeck also uses.
        PlayerSaveData data = new PlayerSaveData();
        string path = Application.persistentDataPath + "/FENSABEXSave/User";
        if (!File.Exists(path))
        {
            return false;
        }
        
        XmlSerializer serializer = new XmlSerializer(typeof(PlayerSaveData));
        using FileStream fs = new FileStream(path, FileMode.Open);
        data = (PlayerSaveData)serializer.Deserialize(fs);
        fs.Close();

        UserPlayerInfo.load(data, COMMON_KEY);
        UserDeck.load(data, COMMON_KEY);
        return true;
    }

    /// <summary>
    /// ユーザのデッキの情報を保存
    /// </summary>
    public void SaveUserDeck()
    {
        // Both objects write into one PlayerSaveData, which is serialized to the file LoadUserDeck
        // reads; FileMode.Create replaces any earlier file, and ManagerOnStart creates the folder.
        PlayerSaveData data = new PlayerSaveData();

        UserPlayerInfo.save(ref data, COMMON_KEY);
        UserDeck.save(ref data, COMMON_KEY);

        string path = Application.persistentDataPath + "/FENSABEXSave/User";
        XmlSerializer serializer = new XmlSerializer(typeof(PlayerSaveData));
        using FileStream fs = new FileStream(path, FileMode.Create);
        serializer.Serialize(fs, data);
        fs.Close();
    }

    /// <summary>
    /// ユーザのデッキの情報を指定プレイヤーへ複写
    /// </summary>
    public void CopyUserDeck(int n)
    {
        // Copies through a save-then-load round trip over PlayerSaveData with COMMON_KEY; slot n
        // must already be set up by InitializePlayer.
        Debug.Log("CopyUserDeck to " + n);
        PlayerSaveData data = new PlayerSaveData();

        UserPlayerInfo.save(ref data, COMMON_KEY);
        UserDeck.save(ref data, COMMON_KEY);

        playerInfo[n].load(data, COMMON_KEY);
        deck[n].load(data, COMMON_KEY);
    }

    /// <summary>
    /// 陣営データのカードをデッキに登録
    /// </summary>
    public void EntryDeckFromCampData(Deck deck, CampInfo c)
    {
        // Walks the eight ENTRY slots and skips "C000". A name parsed to C035 or below is added as
        // a new card, and n remembers its position; any higher card value is added and attached to
        // n through Append. A higher card met before any such card is dropped. Example: C003,
        // U001, U002 adds C003, then attaches both U cards to it. Enum.Parse throws for a name
        // that eCARD does not define.
        int n = -1;
        for (int i = 0; i < 8; i++)
        {
            String chara = c.ENTRY[i];
            if (chara != "C000")
            {
                Debug.Log("entryCardList Camp= " + c.Index + " カード= " + chara);
                eCARD eCard = (eCARD)(int)Enum.Parse(Type.GetType("eCARD"), chara);
                if (eCard <= eCARD.C035)
                {
                    n = deck.AddNew(CharaData(chara));
                }
                else if (n != -1)
                {
                    int m = deck.AddNew(CharaData(chara));
                    deck.Append(n, m, -1);
                }
            }
        }
    }

    /// <summary>
    /// Asks UserPlayerInfo, which must exist, about map gi.mapNo + 1 and returns its answer.
    /// </summary>
    public bool isAlready()
    {
        if (UserPlayerInfo.getMapClear(gi.mapNo + 1))
            return true;
        return false;
    }
    #endregion

}
