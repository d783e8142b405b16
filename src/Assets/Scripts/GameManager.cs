/*
 * Runs the game loop as a Unity component. It keeps a table of GameMode objects keyed by eGAMEMODE
 * and forwards Update, OnGUI and mouse events to whichever mode is current. Modes can be stacked
 * as overlays or children and then popped back to their parent. Sprites are built from line-based
 * or XML definition files, tagged with their owning mode's name suffix, Z offset and UID, then
 * passed to SM and added to the mode's OwnerList. Subclasses register modes in ManagerOnStart or
 * LoadGameData, before Start sets nowGAMEMODE to initGAMEMODE and calls ChangeMode, so the table
 * must hold that mode by then; BGM/SE playback and HTTP form posting sit alongside.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;		// SHA-1ハッシュを計算するのに使う
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// ゲームループです。
/// </summary>
public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Signature of the public doGui callback field.
	/// </summary>
	public delegate void _DoGui();										// OnGUIをイベント化するためのデリゲート
	
	/// <summary>
	/// Design resolution that sprite coordinates use; Start divides the screen size by these, so
	/// they must be nonzero before Start runs.
	/// </summary>
	public int		idWidth;											// Game Width
	public int 		idHeight;											// Game Height
	/// <summary>
	/// Copied from Screen in Start; scrHeight is also used to flip the mouse y axis in
	/// InputManager.
	/// </summary>
	public int		scrWidth;											// Screen Width
	public int		scrHeight;											// Screen Height
	
	public BGMInfo	bgmInfo;
	
	public SysInfo	sysInfo;
	
	public _DoGui 	doGui;
	
	/// <summary>
	/// Holds the AudioSource components created by PlayBgm and PlayingBGM; each one's object is
	/// destroyed after its clip length, so entries can later compare equal to null, which is why
	/// every loop over this list checks for null.
	/// </summary>
	public ArrayList bgmObj = new ArrayList();							// BGM
	
	public Font[] 	font;
	public bool		LoadGame;
	public Texture2D samp;	
	public eGAMEMODE initGAMEMODE;	
	/// <summary>
	/// Key into modeTable for the mode that receives Update, OnGUI and input; ChangeMode,
	/// OverlapMode and RemoveMode move it, and ChildMode changes it only briefly.
	/// </summary>
	protected eGAMEMODE nowGAMEMODE;
	protected float nowWheel;
	/// <summary>
	/// nowCursor is in screen pixels with y growing downward; ScrXY_IdXY converts it to design
	/// coordinates before it reaches a mode.
	/// </summary>
	public Vector3 nowCursor;
	public Sprite nowSprite;
	/// <summary>
	/// The prev* fields hold last frame's values for change detection; pressed* records what was
	/// under the cursor at button-down, so a click can be recognised on release.
	/// </summary>
	private Sprite prevSprite;
	private Vector3 prevCursor;
	private Sprite pressedSprite;
	private Vector3 pressedCursor;
	/// <summary>
	/// Counter appended to "DynSpr" so each dynamic sprite gets a distinct name; nothing here
	/// resets it.
	/// </summary>
	public int 		DynSprNo;
	
	/// <summary>
	/// One bit per eMouseButtonStat value below MS_MAX, rewritten every frame that InputManager
	/// does not return early.
	/// </summary>
	public BitArray MouseButtonStat = new BitArray((int)eMouseButtonStat.MS_MAX);						// マウスボタン状態
	
	public SaveLoadManager saveloadMgr = new SaveLoadManager();				// ロード・セーブ情報(サムネも含む)を取り扱います
	
	public GUISpriteManager SM = new GUISpriteManager();					// SpriteManager オブジェクト
	
	/// <summary>
	/// スクリーンサイズと表示する画面サイズの横の比率を取得します
	/// </summary>
	public float rateW {
		// SM.rateW is set in Start to screen width divided by design width, e.g. 1280 / 640 = 2.
		get { return SM.rateW; }
	}
	
	public float rateH {
		get { return SM.rateH; }
	}
	
	// Debug モードかどうか
	public bool isDebugMode() {
		// True in the editor, or when a file with the given name exists relative to the process
		// working directory.
		bool onDebug = false;
		if( Application.isEditor ) {
			onDebug = true;
		}
		
		if( System.IO.File.Exists( "yuriyurarararayuruyuridaijiken.txt") ) {
			onDebug = true;
		}
		
		return onDebug;
	}
	
	/// <summary>
	/// ハッシュテーブル Ht の処理を ArrayList に変換します。列挙を使用して値を取得する場合に
	/// 使用できますが、速価ではありません！！！
	/// </summary>
	/// <param name='ht'>
	/// ハッシュテーブル
	/// </param>
	/// <param name='hKey'>
	/// ハッシュテーブルのキー型配列
	/// </param>
	/// <param name='hVal'>
	/// キーに対応する値
	/// </param>
	public void HashTableToArrayList( Hashtable ht, ref ArrayList hKey, ref ArrayList hVal ) {
		// Both ref lists are replaced with new ones, and hKey[i] pairs with hVal[i]; order follows
		// Hashtable enumeration, and a key that is not a string throws InvalidCastException in the
		// foreach cast.
		hKey  = new ArrayList();
		hVal  = new ArrayList();
		
		foreach( string key in ht.Keys ) {
			hKey.Add(key);
			hVal.Add(ht[key]);
		}
	}
	
	/// <summary>
	/// ArrayListからハッシュテーブルを作成する
	/// </summary>
	/// <param name='hKey'>
	/// ハッシュテーブルのキー型配列
	/// </param>
	/// <param name='hVal'>
	/// キーに対応する値
	/// </param>
	/// <param name='ht'>
	/// 新規に作成する、ハッシュテーブル
	/// </param>
	public void ArrayListToHashTable( ArrayList hKey, ArrayList hVal, ref Hashtable ht ) {
		// Pairs entries by index, so hVal needs at least hKey.Count items; extra values are
		// ignored and a repeated key keeps the later value.
		ht = new Hashtable();
		for( int i = 0; i < hKey.Count; i++ ) {
			ht[hKey[i]] = hVal[i];
		}
	}
	
	/// <summary>
	/// HexToColor
	/// </summary>
	/// <returns>
	/// 色
	/// </returns>
	/// <param name='hex'>
	/// RGBの色コード
	/// </param>
	public Color HexToColor( string hex ) {
		// Reads the first six characters as RR GG BB with no leading '#', and characters after
		// them are ignored; e.g. "FF8000" gives r = 1, g = 128/255 ≈ 0.502, b = 0, and alpha is 1
		// from the three-argument Color constructor.
		float r = int.Parse( hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber )/255.0f;
		float g = int.Parse( hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber )/255.0f;
		float b = int.Parse( hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber )/255.0f;
		return new Color(r,g,b);
	}
	
	/// <summary>
	/// スタックを ArrayList に変換します
	/// </summary>
	/// <param name='st'>
	/// Stack
	/// </param>
	/// <param name='hVal'>
	/// Stackの値を順序に基づいて保存するArrayList
	/// </param>
	public void StackToArrayList( Stack st, ref ArrayList hVal ) {
		
		// Pops every item and inserts each one at index 0, so the list runs bottom to top; e.g.
		// after pushes 1, 2, 3 the pops 3, 2, 1 give [1, 2, 3].
		hVal  = new ArrayList();
		
		for( int i = st.Count, j = 0; j < i; j ++ ) {
			hVal.Insert(0, st.Pop());
		}
		
		// Pushing the list back in order restores the stack exactly, and the list has the order
		// ArrayListToStack expects, so the two round-trip.
		for( int i = 0 ; i < hVal.Count; i ++ ) {
			st.Push(hVal[i]);
		}
	}
	
	/// <summary>
	/// ArrayList をStackに変換
	/// </summary>
	/// <param name='hVal'>
	/// ArrayList
	/// </param>
	/// <param name='st'>
	/// ArrayListを格納するスタック
	/// </param>
	public void ArrayListToStack( ArrayList hVal, ref Stack st ) {
		
		// Pushes in list order, so the last element ends up on top.
		st = new Stack();
		
		for( int i = 0; i < hVal.Count; i ++ ) {
			st.Push(hVal[i]);
		}
	}
	
	/// <summary>
	/// 現在の GameMode を取得します
	/// </summary>
	public GameMode CurrentMode {
		// Direct lookup in modeTable; an unregistered nowGAMEMODE yields null.
		get { return (GameMode)modeTable[nowGAMEMODE]; }
	}
	
	/// <summary>
	/// プロパティ mode に指定したゲームモードを取得します
	/// </summary>
	/// <param name='mode'>
	/// 取得したいGameModeのenum
	/// </param>
	public GameMode GetMode( eGAMEMODE mode ) {
		return (GameMode)modeTable[mode];
	}

	/// <summary>
	/// Maps eGAMEMODE to GameMode instances; filled by RegistMode and CreateMode and read by every
	/// dispatch method.
	/// </summary>
	protected Hashtable modeTable = new Hashtable(); 	// ゲームモードハッシュテーブル(実行時に動的にロードするために)
	
	public ScriptCtrl scrCtrl = new ScriptCtrl();
	
	//	入力フォーム情報
	private string formText = string.Empty;
	/// <summary>
	/// Default target of SendForm(fieldName, text).
	/// </summary>
	private string formActionURL = "http://localhost/tohofur/r.php";		/** WebサーバのURL */
	/// <summary>
	/// Key passed to Encrypt.DecryptString for replies that start with "G:".
	/// </summary>
	public string COMMON_KEY = "YOUR_COMMON_KEY";
	public delegate void trig( object obj );
	private WWWForm form;													/**  HTTP フォーム */
	private WWW www;														/** アクセスオプジェクト */
	
	/// <summary>
	/// Both callbacks receive the full raw response text, including its two-character prefix.
	/// </summary>
	public trig OnFormOK = null;
	public trig OnFormNG = null;
	
	public int buildVersion;
	public int onlineVer;
	private int _prvtime;
	
	/**
	 * 起動スタート
	 * アプリケーションに一つ。GameMode以外を初期化する。
	 */
	void Awake() {
		// Awake runs before Start, so this init happens before any mode or sprite is set up.
		M2HPatcher_Runtime.Init();
	}
	
	void Start() {
		// Order matters: subclass hooks register modes, then the initial mode's Init runs, and
		// only afterwards are the screen ratios, SM.samp, SM.font and scrCtrl.gameMgr assigned, so
		// that first Init cannot rely on them.
		UnityEngine.Debug.Log( "GameManager.Start" );
		
		// ゲームマネージャーごとのスタート時の初期化処理
		ManagerOnStart();
		
		// ゲームデータをロード
		LoadGameData();
		
		// ゲームモードが設定されていない時用の初期化ゲームモード
		nowGAMEMODE = initGAMEMODE;
		ChangeMode();
		
		scrCtrl.Init();		
		
		// スクリーンサイズと表示する画面サイズの比率を得る
		scrWidth  = Screen.width;
		scrHeight = Screen.height;
		
		// E.g. a 1920×1080 screen over a 960×540 design gives rateW = rateH = 2.
		SM.rateW = (float)scrWidth/idWidth;
		SM.rateH = (float)scrHeight/idHeight;
		
		nowSprite = null;
		pressedSprite = null;
		LoadGame = false;
		
		SM.samp = samp;
		SM.font = font;
		
		scrCtrl.gameMgr = this;
		
		// MAX_GM here means no mode has returned yet; RemoveMode overwrites From.
		returnValue.From = eGAMEMODE.MAX_GM;
		returnValue.sprName = string.Empty;
	}
	
	/// <summary>
	/// ゲームマネージャーごとのスタート時の初期化処理
	/// </summary>
	protected virtual void ManagerOnStart() {
	}
	
	/// <summary>
	/// ゲームデータをロードする(ゲームマネージャーごと)
	/// </summary>
	protected virtual void LoadGameData() {
	}
	
	/// <summary>
	/// ゲームモードを登録します。
	/// </summary>
	protected void RegistMode( eGAMEMODE md, GameMode gm, string sprdef ) {
		// The definition is loaded with Resources.Load from sprdef; ModeName is the text after the
		// last '/', e.g. "Text/TITLE" gives "TITLE", and without a '/' LastIndexOf returns -1, so
		// the whole string is used.
		gm.sprDefFile = (TextAsset)Resources.Load(sprdef);
		gm.gameMgr = this;
		modeTable[md] = gm;
		gm.selfMode = md;
		gm.ModeName = sprdef.Substring( sprdef.LastIndexOf("/")+1 );
		// substr, e.g. "#TITLE", is appended to sprite names and parent names in preCreateSprite
		// so that names from different modes do not collide.
		gm.substr = "#"+md.ToString();
	}
	
	/// <summary>
	/// 文字列から型参照を作ります
	/// </summary>
	public static System.Type GetTypeFromName( string name ) {
		// Scans every type in every loaded assembly on each call.
		return GetTypeFromName( name , GetCurrentDomainAssembliesType() );
	}
	
	/// <summary>
	/// 型名から型参照をつくります
	/// </summary>
	/// <returns>
	/// The type from name.
	/// </returns>
	/// <param name='name'>
	/// 型名
	/// </param>
	public static System.Type GetTypeFromName( string name , IEnumerable< System.Type > types ) {
		foreach( var type in types ) {
			// Exact, case-sensitive match on either the full name or the assembly-qualified name;
			// the first match wins, otherwise null.
			if( string.Equals( type.FullName, name ) || string.Equals( type.AssemblyQualifiedName, name ) ) {
				return type;
			}
		}
		return null;
	}
	
	/// <summary>
	/// 現在実行中のドメインの型を返却します
	/// </summary>
	/// <returns>
	/// The current domain assemblies type.
	/// </returns>
	public static IList< System.Type > GetCurrentDomainAssembliesType() {
		var assemblys = System.AppDomain.CurrentDomain.GetAssemblies();
		var types     = new List< System.Type >();

		foreach( var assembly in assemblys ) {
			types.AddRange( assembly.GetTypes() );
		}
		return types;
	}
	
	/// <summary>
	/// ゲームモードを登録(コントローラ側からも使用される)
	/// </summary>
	public void CreateMode( string classname, string resistName, string sprdef ) {

		// The first three characters are dropped, the rest is uppercased and prefixed with "GM_",
		// e.g. "gm_title" becomes "GM_TITLE"; Activator needs a public parameterless constructor
		// on that type.
		string modename = classname.Substring(3);
		Type type = GetTypeFromName( "GM_" +  modename.ToUpper() );
		GameMode gm = (GameMode)System.Activator.CreateInstance(type);
		
		gm.sprDefFile = (TextAsset)Resources.Load( sprdef );
		gm.gameMgr = this;
		// Enum.Parse throws ArgumentException when the uppercased resistName is not an eGAMEMODE
		// member; Type.GetType with a bare name looks in the calling assembly.
		eGAMEMODE mode = (eGAMEMODE)System.Enum.Parse( System.Type.GetType("eGAMEMODE"), resistName.ToUpper() );
		modeTable[mode] = gm;
		
		gm.selfMode = mode;
		gm.ModeName = sprdef.Substring( sprdef.LastIndexOf("/")+1 );
		gm.substr = "#"+mode.ToString();
	}
	
	/// <summary>
	/// 名前からEnumを返します
	/// </summary>
	public eGAMEMODE getGAMEMODE( string name ) {
		// Walks every enum value, logging each registered ModeName, and returns the first whose
		// ModeName equals name uppercased; e.g. ModeName "TITLE" matches "title". MAX_GM means not
		// found.
		int j = 0;
		
		foreach( eGAMEMODE gameMode in Enum.GetValues(typeof(eGAMEMODE)) ) {
			j ++;
			if( modeTable[gameMode] != null ) {
				UnityEngine.Debug.Log( ((GameMode)modeTable[gameMode]).ModeName );
			}
			if( modeTable[gameMode] != null && ((GameMode)modeTable[gameMode]).ModeName == name.ToUpper() ) {
				return gameMode;
			}
		}
		return eGAMEMODE.MAX_GM;
	}
	
	/// <summary>
	/// 同上
	/// </summary>
	public eGAMEMODE SearchMode( string modename ) {
		eGAMEMODE result = eGAMEMODE.MAX_GM;
		// Enum.Parse throws for an unknown name, so MAX_GM is returned only when the name is a
		// valid member that has not been registered.
		eGAMEMODE egm = (eGAMEMODE)System.Enum.Parse( System.Type.GetType("eGAMEMODE"), modename.ToUpper() );
		
		if( modeTable.ContainsKey(egm) ) {
			result = egm;
		}
		
		return result;
	}
	
	/// <summary>
	/// Update
	/// </summary>
	void Update() {
		// An unregistered current mode skips the mode update, but InputManager still runs every
		// frame.
		if( modeTable[nowGAMEMODE] != null ) {
			((GameMode)modeTable[nowGAMEMODE]).Update();
		}
		InputManager();
	}
	
	void OnGUI() {
		// SM.DoGUI runs first, so the mode's OnGUI draws after it.
		SM.DoGUI();
		((GameMode)modeTable[nowGAMEMODE]).OnGUI();
	}
	
	// モード変更
	public void ChangeMode() {
		((GameMode)modeTable[nowGAMEMODE]).Init();
	}
	
	// モード変更
	public void ChangeMode(eGAMEMODE gm) {
		// Unlike the parameterless overload, which only re-runs Init, this clears SM.spr and
		// SM.sprOrder before switching modes.
		SM.spr.Clear();
		SM.sprOrder.Clear();
		nowGAMEMODE = gm;
		((GameMode)modeTable[nowGAMEMODE]).Init();
	}
	
	/// <summary>
	/// Childs the mode.
	/// </summary>
	/// <param name='gm'>
	/// Gm.
	/// </param>
	public void ChildMode( eGAMEMODE gm, SpriteInfo si ) {
		((GameMode)modeTable[gm]).ZOrder = ((GameMode)modeTable[nowGAMEMODE]).ZOrder;
		((GameMode)modeTable[gm]).ModeInf = si;
		// The child shares its parent's ZOrder and is listed in the parent's ChildList.
		CurrentMode.ChildList.Add( (GameMode)modeTable[gm] );
		
		eGAMEMODE p_nowGAMEMODE = nowGAMEMODE;
		// nowGAMEMODE is switched during Init so that sprites created through the overloads that
		// default to nowGAMEMODE belong to the child; it is restored afterwards so updates and
		// input stay with the parent.
		nowGAMEMODE = gm;
		((GameMode)modeTable[gm]).parentMode = p_nowGAMEMODE;		
		((GameMode)modeTable[gm]).Init();
		nowGAMEMODE = p_nowGAMEMODE;
	}
	
	public float OverlapMode(eGAMEMODE gm, int x, int y, bool isModal) {
		// Runs the overlay first so it becomes current, then sets the origin on that overlay.
		float ID = OverlapMode( gm, isModal );
		((GameMode)modeTable[nowGAMEMODE]).setModeOrigin( x, y );
		
		foreach( Sprite t in ((GameMode)modeTable[nowGAMEMODE]).OwnerList ) {
		}
		return ID;
	}
	
	// モード変更(重ね合わせ)
	public float OverlapMode(eGAMEMODE gm, bool isModal) {
		
		// The overlay gets parent ZOrder + 1, and preCreateSprite adds ZOrder × 10000000 to each
		// Z, e.g. sprite Z 5 in ZOrder 1 becomes 10000005, above every ZOrder 0 sprite. The
		// returned UID can be passed to ClearOverLapped.
		int zorder      = ((GameMode)modeTable[nowGAMEMODE]).ZOrder;
		((GameMode)modeTable[gm]).ZOrder = zorder + 1;
		((GameMode)modeTable[gm]).parentMode = nowGAMEMODE;
		nowGAMEMODE = gm;
		((GameMode)modeTable[nowGAMEMODE]).Init();
		return ((GameMode)modeTable[nowGAMEMODE]).UID;
	}
	
	// モード復帰
	public void RemoveMode() {
		// Passes true through to SM.DeleteByUID.
		RemoveMode(true);
	}
	

	/// <summary>
	/// From tells the parent which mode just closed; Start sets it to MAX_GM and sprName to empty.
	/// </summary>
	public ReturnValue returnValue;

	public void RemoveMode( bool tf ) {
		
		// A parentMode of MAX_GM marks a root mode, and the call then does nothing.
		if( ((GameMode)modeTable[nowGAMEMODE]).parentMode != eGAMEMODE.MAX_GM ) {

			returnValue.From = nowGAMEMODE;
			// From is set before control moves, so the parent's OnModeReturned can read which
			// child closed; the child's UID is the same value createNewSprite stores in each
			// sprite's Affiliation.
			SM.DeleteByUID( ((GameMode)modeTable[nowGAMEMODE]).UID, tf );
			nowGAMEMODE = ((GameMode)modeTable[nowGAMEMODE]).parentMode;
			
			UnityEngine.Debug.Log( "Calling... OnModeReturned " + nowGAMEMODE );
			((GameMode)modeTable[nowGAMEMODE]).OnModeReturned( null );
		}
	}
	
	public void ClearOverLapped(float id) {
		SM.DeleteByUID( id, true );
	}
	
	/// <summary>
	/// key から Sprite を引っ張ってくる
	/// </summary>
	public Sprite getSpr( string key ) {
		// Casts the SM.spr entry stored under key.
		return (Sprite)SM.spr[key];
	}
	
	/// <summary>
	/// テクスチャを再読み込みする
	/// </summary>
	public void ReloadTexture( string sprname, string filename ) {
		SM.texCtrl.Reload( sprname, filename );
	}
	
	/// <summary>
	/// スクリーン座標を本来のIDの座標に変更します
	/// </summary>
	public Vector3 ScrXY_IdXY(Vector3 p) {
		// Divides by the screen/design ratios, e.g. with rateW 2 a screen x of 400 becomes 200; z
		// passes through unchanged.
		return new Vector3( p.x / this.rateW , p.y / this.rateH, p.z );
	}
	
	/// <summary>
	/// マウスの入力とゲームモードで定義されたActionの入力を管理  
	/// </summary>
	public void InputManager() {
		
		// モーダル中のスプライトが有る場合更新しません
		if( SM.isInModal() ) { return; }
		
		// 初期設定
		this.prevCursor = this.nowCursor;
		this.nowCursor = Input.mousePosition;
		// Unity reports mouse y from the bottom; flipping it makes y grow downward, e.g. scrHeight
		// 720 and raw y 700 gives 20.
		this.nowCursor.y = scrHeight-this.nowCursor.y;
		// Negative means scroll down and positive means scroll up; these drive OnWheelDown and
		// OnWheelUp at the end.
		this.nowWheel = Input.GetAxis("Mouse ScrollWheel");
		
		this.prevSprite = this.nowSprite;
		// Hit-testing uses the screen-space cursor, not the design coordinates.
		this.nowSprite = SM.GetTopSprite( this.nowCursor );
		
		// マウスボタンの状態を記録します
		this.MouseButtonStat[(int)eMouseButtonStat.MSL] = Input.GetMouseButton(0);
		this.MouseButtonStat[(int)eMouseButtonStat.MSR] = Input.GetMouseButton(1);
		this.MouseButtonStat[(int)eMouseButtonStat.MSC] = Input.GetMouseButton(2);
		
		// マウス移動
		if( this.prevCursor != this.nowCursor ) {
			((GameMode)modeTable[nowGAMEMODE]).OnMouseMove( ScrXY_IdXY(this.nowCursor) );
		}
		
		// 前回(フレーム)のスプライト は 現在のスプライトと異なる
		if( prevSprite != this.nowSprite ) {
			
			// マウスオーバー から 外れた
			if( prevSprite != null && prevSprite.Info.Enabled == true ) {
				// Mouse-out handling runs only for enabled sprites; toggled buttons fall back to
				// DOWN so they keep their pressed look.
				if( prevSprite.OnMouseOut != null ) {
					prevSprite.OnMouseOut( prevSprite );
				}
				if( prevSprite.Info.Toggled ) {
					prevSprite.Info.ButtonStat = eButtonState.DOWN;
				} else {
					prevSprite.Info.ButtonStat = eButtonState.NORMAL;
				}
			}
			
			// Fires once when the cursor enters a sprite, not on every frame it stays there.
			if ( this.nowSprite != null && this.nowSprite.OnMouseHover != null ) {
				this.nowSprite.OnMouseHover( this.nowSprite );
			}
		} 
		
		if( this.nowSprite != null ) {
			// Status text for debugging; AddtionalMsg is appended at the end.
			SM.DebugLine = "SprNum = " + SM.spr.Count + " NowSpr = " + this.nowSprite.Info.Name + "TexNum = "+SM.texCtrl.texlist.Count +" " + AddtionalMsg;
		}
		
		// ボタンの反応
		if( this.nowSprite != null && this.nowSprite.Info.Type == eSpriteType.ST_BUTTON ) {
			// Reassigned on every frame the cursor is over a button, and the press and release
			// branches below override it within the same frame.
			this.nowSprite.Info.ButtonStat = eButtonState.HOVERED;
		}
		
		// A left press counts only over a sprite; the drag origin is stored in design coordinates.
		if( Input.GetMouseButtonDown(0) && this.nowSprite != null ) {
			((GameMode)modeTable[nowGAMEMODE]).OnLButtonDown( this.nowSprite );
			this.pressedSprite = this.nowSprite;
			this.nowSprite.bDrag = true;
			this.nowSprite.DragPos = ScrXY_IdXY(this.nowCursor);
			
			if ( this.nowSprite.Info.Type == eSpriteType.ST_BUTTON ) {
				this.nowSprite.Info.ButtonStat = eButtonState.DOWN;
			}
		} 
		
		if( Input.GetMouseButtonUp(0) && this.nowSprite != null ) {
			((GameMode)modeTable[nowGAMEMODE]).OnLButtonUp( this.nowSprite );
			// A click needs the press and the release on the same sprite.
			if( this.pressedSprite == this.nowSprite ) {
				((GameMode)modeTable[nowGAMEMODE]).OnLClick( this.nowSprite );
			}
			
			SM.resetDrag();
			this.pressedSprite = null;
			
			if ( this.nowSprite.Info.Type == eSpriteType.ST_BUTTON ) {
				this.nowSprite.Info.ButtonStat = eButtonState.NORMAL;
			}
		} 
		
		// Right-button events fire even with no sprite under the cursor; since both values can be
		// null, OnRClick may also receive null.
		if( Input.GetMouseButtonDown(1) ) {
			((GameMode)modeTable[nowGAMEMODE]).OnRButtonDown( this.nowSprite );
			this.pressedSprite = this.nowSprite;
		}
		
		if( Input.GetMouseButtonUp(1) ) {
			((GameMode)modeTable[nowGAMEMODE]).OnRButtonUp( this.nowSprite );
			if( this.pressedSprite == this.nowSprite ) {
				((GameMode)modeTable[nowGAMEMODE]).OnRClick( this.nowSprite );
			}
			this.pressedSprite = null;
		}
		
		if( this.nowWheel < 0 ) {
			((GameMode)modeTable[nowGAMEMODE]).OnWheelDown( this.nowSprite );
		}
		
		if( this.nowWheel > 0 ) {
			((GameMode)modeTable[nowGAMEMODE]).OnWheelUp( this.nowSprite );
		}
	}
	
	/// <summary>
	/// defFileのロード
	/// </summary>
	public void makeSprite(TextAsset defFile) {
		// Each useful line starts with '#' and is split on single spaces; the value is the third
		// token, so for "#X = 120" X becomes 120. Key names are case-insensitive, unknown keys are
		// ignored, and other lines are skipped.
		SpriteInfo i = new SpriteInfo();
		i.Clear();
		Sprite s = new Sprite();
		StringReader sr = new StringReader(defFile.text);
		bool first = false;
		
		for(string line; (line = sr.ReadLine()) != null; ) {
			if (line.Length==0) continue;
			// コメント
			if( line[0] != '#' )	continue;
			
			// Two spaces in a row yield an empty token and shift the value position.
			string[] s2=line.Split( ' ' );
			switch(s2[0].ToUpper()) {
			case "#NAME":
				// A #NAME after any field first creates the sprite collected so far, then starts a
				// new one.
				if (first) {
					s.Info = i;
					createNewSprite(s);
					i = new SpriteInfo();
					s = new Sprite();
				}
				i.Name = s2[2].ToUpper();
				first= true;
				break;
			case "#FILE":
				i.File = s2[2].ToUpper();
				// The texture is fetched as soon as #FILE is read.
				s.Texture = SM.texCtrl.Add(  i.File  );
				first = true;
				break;
			case "#TYPE":
				// An unrecognised type leaves i.Type unchanged.
				if (s2[2].ToUpper()== "PLANE")  i.Type = eSpriteType.ST_PLANE;
				if (s2[2].ToUpper()== "BUTTON") i.Type = eSpriteType.ST_BUTTON;
				if (s2[2].ToUpper()== "TEXT")   i.Type = eSpriteType.ST_TEXT;
				first = true;
				break;
			case "#X":
				first = true;
				i.X = int.Parse(s2[2]);
				break;
			case "#Y":
				i.Y = int.Parse(s2[2]);
				first= true;
				break;
			case "#U":
				first = true;
				i.U = int.Parse(s2[2]);
				break;
			case "#V":
				i.V = int.Parse(s2[2]);
				first = true;
				break;
			case "#UW":
				i.UW = int.Parse(s2[2]);
				first = true;
				break;
			case "#VH":
				i.VH = int.Parse(s2[2]);
				first= true;
				break;
			case "#WIDTH":
				i.Width = int.Parse(s2[2]);
				first = true;
				break;
			case "#HEIGHT":
				i.Height = int.Parse(s2[2]);
				first = true;
				break;
			case "#COL":
				i.Col = int.Parse(s2[2]);
				first = true;
				break;
			case "#CELL":
				i.Cell = int.Parse(s2[2]);
				first = true;
				break;
			case "#VISIBLE":
				if (s2[2].ToUpper()== "FALSE") i.Visible = false;
				if (s2[2].ToUpper()== "TRUE")  i.Visible = true;
				first = true;
				break;
			}
		}
		// Creates the last pending sprite; a file with no recognised keys creates none.
		s.Info = i;
		if (first) {
			createNewSprite(s);
		}
	}
	
	/// <summary>
	/// スプライトを作成することなく、作成したいスプライトの情報を送る
	/// </summary>
	public Sprite preCreateSprite( Sprite spr, SpriteInfo si ){
		// These overloads default the mode to nowGAMEMODE and supply a new Sprite where none is
		// given.
		return preCreateSprite( spr, nowGAMEMODE, si );
	}
	
	public Sprite preCreateSprite( SpriteInfo si ){
		return preCreateSprite( new Sprite(), nowGAMEMODE, si );
	}
	
	public Sprite preCreateSprite( eGAMEMODE egm, SpriteInfo si ){
		return preCreateSprite( new Sprite(), egm, si );
	}
	
	public Sprite preCreateSprite( Sprite s, eGAMEMODE egm, SpriteInfo si ) {
		
		// Mutates si in place: the name gets the mode suffix and Z gets ZOrder × 10000000 added,
		// e.g. ZOrder 2 and Z 30 give 20000030; passing the same si twice applies both again.
		GameMode	gameMode = (GameMode)modeTable[egm];
		si.Name = si.Name + gameMode.substr;
		
		if( gameMode != null ) {
			si.Z = si.Z + (gameMode.ZOrder * 10000000);
		}
		
		if( si.Parent == "#CENTER" ) {
			// Centers on the design screen, e.g. idWidth 960 and Width 200 give X 380; clearing
			// Parent afterwards lets the next step apply the mode's offset.
			si.X = (idWidth - si.Width)/2;
			si.Y = (idHeight- si.Height)/2;
			si.Parent = string.Empty;
		}
		
		if( gameMode != null && si.Parent == string.Empty ) {
			// Root sprites take the mode's ModeInf position as their reference point, so a child
			// mode's sprites follow the window ChildMode assigned.
			si.rx = gameMode.ModeInf.X;
			si.ry = gameMode.ModeInf.Y;
		}
		
		if( si.Parent != string.Empty ) {
			// The suffix makes Parent name a sprite of the same mode.
			si.Parent = si.Parent + gameMode.substr;
		}
		
		s.Texture = SM.texCtrl.Add(  si.File );
		s.Info = si;
		
		return s;
	}
	
	/// <summary>
	/// XML形式としてdefFileをロードし、スプライトを作成します。
	/// 子モードには親ゲームモードのModeInfに基づいて位置が作成される。
	/// </summary>
	public ArrayList makeSpritefromXML(TextAsset defFile, string rootKey) {
		
		// TextAssetからXML文書作成
		XmlDocument xdoc = new XmlDocument();
		// With no resolver, external resources referenced by the XML are not fetched.
		xdoc.XmlResolver = null;
		xdoc.LoadXml( defFile.text );
		
		//デシリアライズ時のXMLルート要素名を指定してXmlSerializerクラスのインスタンス生成
		XmlSerializer serializer = new XmlSerializer(typeof(SpriteInfo[]), new XmlRootAttribute(rootKey) );
		SpriteInfo[] si = serializer.Deserialize(new XmlNodeReader(xdoc)) as SpriteInfo[];
		ArrayList retval= new ArrayList();
		
		// Non-window entries become sprites in the current mode; only their SpriteInfo objects are
		// returned.
		foreach( SpriteInfo i in si ) {
			if( i.Type != eSpriteType.ST_WINDOW ) {
				
				Sprite s = preCreateSprite( i );
				retval.Add( i );
				createNewSprite(s);
				
				// ゲーム独自の変数設定
				if( i.Type == eSpriteType.ST_COMBO ) {
					// Combo entries get a ComboBox preselected from Value and stop passing input
					// through.
					s.ctrlobj = new ComboBox();
					((ComboBox)s.ctrlobj).setSelectedItemIndex( (int)i.Value );
					i.thruInput = false;
				}
			}
		}
		
		// 子モードとのリンクを設定する
		GameMode gameMode = (GameMode)modeTable[nowGAMEMODE];
		// Parent links are made after every sprite exists, so element order in the file does not
		// matter; OwnerList also holds sprites the mode created earlier.
		foreach( Sprite s in gameMode.OwnerList ) {
			if( s.Info.Parent != string.Empty && SM.spr.ContainsKey(s.Info.Parent) ) { 
				((Sprite)SM.spr[s.Info.Parent]).ChildList.Add(s);
			}
		}
		
		// スプライト位置を設定する
		foreach( Sprite s in gameMode.OwnerList ) {
			// A parent with several children gets updateChildPosition once per child.
			if( s.Info.Parent != string.Empty && SM.spr.ContainsKey(s.Info.Parent) ) { 
				((Sprite)SM.spr[s.Info.Parent]).updateChildPosition(gameMode.ModeInf.X,gameMode.ModeInf.Y);
			}
		}
		
		// 子モードを作成する
		foreach( SpriteInfo i in si ) {
			// Window entries become child modes after the parent's sprites exist: File gives the
			// class and definition path "Text/" + File, and Name gives the enum member.
			if( i.Type == eSpriteType.ST_WINDOW ) {
				eGAMEMODE ret = (eGAMEMODE)System.Enum.Parse( System.Type.GetType("eGAMEMODE"), i.Name.ToUpper() );
				CreateMode( i.File, i.Name, "Text/"+i.File );
				
				eGAMEMODE egm = SearchMode( i.Name.ToUpper() );
				ChildMode( egm, i );
			}
		}
		return retval;
	}
	
	/// <summary>
	/// 指定したスプライトを指定したゲームモードに伴ってを作成
	/// </summary>
	public void createNewSprite(eGAMEMODE gm, Sprite spr ) {
		// Sprites created without a flag pass true to SM.CreateSprite.
		createNewSprite(gm, spr, true);
	}
	
	/// <summary>
	/// 指定したスプライトを指定したゲームモードに伴ってを作成(モーダル状態の有無)
	/// </summary>
	public void createNewSprite(eGAMEMODE gm, Sprite spr, bool bInput) {
		// Sprite情報のデフォルト値設定
		if (spr.Info.Col == 0)       spr.Info.Col = 1;
		if (spr.Info.UW == 0)        spr.Info.UW = spr.Info.Width;
		if (spr.Info.VH == 0)        spr.Info.VH = spr.Info.Height;
		spr.Info.scaleU=(float)spr.Info.Width/spr.Info.UW;
		spr.Info.scaleV=(float)spr.Info.Height/spr.Info.VH;
		if(spr.Info.CellWidth==0)    spr.Info.CellWidth = spr.Info.Width;
		if(spr.Info.CellHeight==0)   spr.Info.CellHeight = spr.Info.Height;
		
		// Tags the sprite with its mode's UID, the value RemoveMode passes to SM.DeleteByUID.
		spr.Info.Affiliation = ((GameMode)modeTable[gm]).UID;
		
		// 現在のステージにInfo登録処理
		SM.CreateSprite( spr, bInput);
		
		// ゲーム制御用
		((GameMode)modeTable[gm]).OwnerList.Add( spr );
	}
	
	public void createNewSprite( Sprite spr, bool bInput ) {
		createNewSprite( nowGAMEMODE, spr, bInput );
	}
	
	public void createNewSprite( Sprite spr ) {
		createNewSprite( nowGAMEMODE, spr );
	}
	
	/// <summary>
	/// 指定したスプライトを指定したゲームモードに伴って削除
	/// </summary>
	public void deleteSprite( Sprite spr ) {
		((GameMode)modeTable[nowGAMEMODE]).OwnerList.Remove(spr);
		// Removes from the current mode's OwnerList, whichever mode created the sprite, then
		// deletes by the suffixed name.
		SM.DeleteSprite( spr.Info.Name );
	}
	
	/// <summary>
	/// ダイナミックイメージを作ります・・・
	/// </summary>
	public Sprite CreateDynamicSprite( Sprite parent, int x, int y, int z, int dx, int dy, string texname, int w, int h, int cell, int col, float life ) {
		// Dynamic sprites are disabled and pass input through; preCreateSprite adds the mode
		// suffix to both the generated name and the parent name.
		SpriteInfo info      = new SpriteInfo();
		info.Name            = "DynSpr" + DynSprNo;
		DynSprNo ++;
		info.Type            = eSpriteType.ST_PLANE;
		info.Parent	         = parent.Info.getName();
		info.File            = texname;
		info.Width           = w;
		info.Height          = h;
		info.X = x; info.Y = y; info.Z = z;
		info.Visible         = true;
		info.Enabled         = false;
		info.thruInput       = true;
		info.Cell            = cell;
		info.Col             = col;
		
		// Createの準備
		Sprite s			 = preCreateSprite( info );
		// Travel limits and lifetime are handed to setParticle before registration.
		s.setParticle( dx, dy, life );
		createNewSprite( s );
		parent.ChildList.Add( s );
		parent.updateChildPosition();
		return s;
	}
	
	/// <summary>
	/// パーティクルの生存を計算
	/// </summary>
	public void calcDynamicSprite( Sprite parent, int hx, int hy ) {
		// Iterates backwards so removing an item does not skip the next one.
		for( int i = parent.ChildList.Count-1; i >= 0; i -- ) {
			Sprite s = (Sprite)parent.ChildList[i];
			if( s.Info.Name.IndexOf( "DynSpr" ) == 0 ) {
				s.Info.rx = hx;
				s.Info.ry = hy;
				// Only "DynSpr" children are moved to the new reference point and checked; one is
				// marked when both offsets reach dx and dy, e.g. X 50 with hx 10 gives 40 ≥ dx 30.
				// Any child already flagged is removed as well.
				if( s.dx <= s.Info.X - s.Info.rx && s.dy <= s.Info.Y - s.Info.ry ) {
					s.bApoptosis = true;
				}
			}
			
			// ダテスクって確かに生き物だな、みんな平等にいつかは死ぬんだ・・・
			if( s.bApoptosis ) {
				parent.ChildList.Remove( s );
				deleteSprite( s );
			}
		}
		
		parent.updateChildPosition();
	}
	
	/// <summary>
	/// アルファ値の設定
	/// </summary>
	public void setAlpha( float a ) {
		// Stores the value in SM.alpha.
		SM.alpha = a;
	}
	
	/// <summary>
	/// 再生中のBGMを再生
	/// </summary>
	public void PlayingBGM() {
		// Reuses the clip of a live source with the same name if one exists, otherwise loads
		// "Sound/" + bgmname.
		AudioClip ac = null;
		
		// BGMを再生する場合、同じクリップからでも良い
		foreach( AudioSource src in bgmObj ) {
			if( src != null && src.name == bgmInfo.bgmname ) {
				ac = src.clip;
				break;
			}
		}
		
		if( ac == null ) {
			ac = Resources.Load("Sound/" +  bgmInfo.bgmname, typeof(AudioClip)) as AudioClip;
		}
		
		GameObject me = new GameObject( bgmInfo.bgmname );
		
		me.transform.position = transform.position;
		AudioSource audioSource = me.AddComponent<AudioSource>();
		bgmObj.Add( audioSource );
		
		audioSource.clip = ac;
		
		if( sysInfo == null ) {
			UnityEngine.Debug.Log("sysInfo is null");
		}
		
		// Volume runs 0–10 in settings, e.g. 7 becomes 0.7.
		audioSource.volume = sysInfo.BGM_Volume/10f;
		
		audioSource.Play();
		
		// Each copy destroys its own object when the clip ends, so copies can overlap.
		Destroy( me, ac.length );
		
	}
	
	/// <summary>
	/// BGMを再生する
	/// </summary>
	public void PlayBgm() {
		// Starts the first copy now and schedules the repeats below.
		AudioClip ac = Resources.Load("Sound/" +  bgmInfo.bgmname, typeof(AudioClip)) as AudioClip;
		
		GameObject me = new GameObject( bgmInfo.bgmname );
		
		me.transform.position = transform.position;
		AudioSource audioSource = me.AddComponent<AudioSource>();
		audioSource.name = bgmInfo.bgmname;
		
		bgmObj.Add( audioSource );
		
		audioSource.clip = ac;
		
		if( sysInfo == null ) {
			UnityEngine.Debug.Log("sysInfo is null");
		}
		
		audioSource.volume = sysInfo.BGM_Volume/10f;
		audioSource.Play();
		
		Destroy( me, ac.length );
		
		// An outTime of 0 defaults to the clip length.
		if( bgmInfo.outTime == 0 ) {
			bgmInfo.outTime = ac.length;
		}
		
		// With a 60 s clip, inTime 5 and outTime 0, copies start at 0, 60, 115, 170… seconds.
		InvokeRepeating( "PlayingBGM", bgmInfo.outTime, bgmInfo.outTime-bgmInfo.inTime );
	}
	
	/// <summary>
	/// 再生中のBGMを停止
	/// </summary>
	public void StopBgm() {
		// 再生している場合は停止する。
		UnityEngine.Debug.Log( "StopBgm" );
		// Stops every live source and clears the list; their objects still wait for their Destroy
		// timers.
		foreach( AudioSource src in bgmObj ) {
			if( src != null ) {
				UnityEngine.Debug.Log( "Bgm stop " + src.name );
				src.Stop();
			}
		}
		bgmObj.Clear();
		
		// Cancels every Invoke on this component, including the PlayingBGM repeat.
		CancelInvoke();
	}
	
	public void SetBGMVolume( int v ) {
		// Applies sysInfo.BGM_Volume / 10 to each live source.
		foreach( AudioSource src in bgmObj ) {
			if( src != null ) {
				src.volume = sysInfo.BGM_Volume/10f;
			}
		}
	}
	
	/// <summary>
	/// SEを再生する
	/// </summary>
	public AudioSource PlaySe( string fname, bool loop = false ) {
		// Returns null when the clip is missing; otherwise each effect gets its own object,
		// destroyed after the clip length.
		AudioClip ac = Resources.Load("Sound/" +  fname, typeof(AudioClip)) as AudioClip;
		if( ac == null ) {
			return null;
		}
		GameObject me = new GameObject( fname );
		
		me.transform.position = transform.position;
		
		AudioSource[] audioSources = gameObject.GetComponents<AudioSource>();
		
		// The count is taken from AudioSource components on this GameManager's own object.
		if( audioSources.Length < 10 ) {
			AudioSource audioSource = me.AddComponent<AudioSource>();
			audioSource.clip = ac;

			audioSource.volume = sysInfo.SE_Volume/10f;
			audioSource.Play();
			
			Destroy( me, ac.length );
			return audioSource;
		}
		return null;
	}
	
	/**
	 * Textureを変更
	 */
	public void setMainTexture(Texture tex) {
		// Uses Unity's renderer shortcut for this object's Renderer.
		renderer.material.mainTexture=tex;
	}
	
	/**
	 * 動画の表示
	 */
	public void setMovieTexture(MovieTexture tex) {
		// (0.5, 0.5) is the viewport center; this assigns the movie's audio but does not start
		// playback.
		guiTexture.transform.position = new Vector3( 0.5f, 0.5f, 0);
		audio.clip = tex.audioClip;
		guiTexture.texture=tex;
	}
	
	/// <summary>
	///　specで指定したスプライトのテクスチャを newfile のテクスチャに変更します
	/// </summary>
	public void ChangeTexture( Sprite s, string newfile ) {
		// Reloads under the sprite's existing File key, then re-reads texlist so the sprite points
		// to the new texture.
		ReloadTexture( s.Info.File, newfile );
		s.Texture = (Texture2D)SM.texCtrl.texlist[ s.Info.File ];
	}
	
	/// <summary>
	///　specで指定したスプライトのテクスチャを newfile のテクスチャに変更します
	///  変更するテクスチャのサイズを変更することが出来ます
	/// </summary>
	public void ChangeTextureEx( Sprite s, string newfile, int w, int h ) {
		SM.texCtrl.ReloadEx( s.Info.File, newfile, w, h );
		s.Texture = (Texture2D)SM.texCtrl.texlist[ s.Info.File ];
		// Source size is reset to the new texture, so scale is recomputed, e.g. Width 200 over a
		// 400-pixel texture gives 0.5.
		s.Info.UW = s.Texture.width;
		s.Info.VH = s.Texture.height;
		s.Info.scaleU=(float)s.Info.Width/s.Info.UW;
		s.Info.scaleV=(float)s.Info.Height/s.Info.VH;
	}

	public Coroutine CallCoroutine( IEnumerator routine ) {
		// Lets callers outside this component run coroutines on it; they stop if the component is
		// destroyed.
		return StartCoroutine( routine );
	}	
	
	/**
	 * スプライト描画順を更新（主にデバッグ）
	 */
	public void updateZorder() {
		// sprOrderをクリアする
		SM.sprOrder.Clear();
		
		// Rebuilds sprOrder from scratch, one key per sprite.
		foreach( Sprite spr in SM.spr.Values ) {
			// スプライト名からoderキーを作る		
			string orderkey = SM.MakeSprOrderName( spr );
			// orderキーを作り直す
			SM.sprOrder[orderkey] = spr;
		}
	}
	
	/**
	 * スプライト描画順を更新
	 */
	public void changeZorder( Sprite s ) {
		// 入ってたオーダーを削除する
		int n = SM.sprOrder.IndexOfValue( s );
		// s must already be in sprOrder; it is re-inserted under a freshly built key so a new Z
		// takes effect.
		SM.sprOrder.RemoveAt(n); 
		
		// スプライト名からoderキーを作る		
		string orderkey = SM.MakeSprOrderName( s );
		// orderキーを作り直す
		SM.sprOrder[orderkey] = s;
	}

	private IEnumerator WaitForResponse() {
		// Resumes once the request finishes.
		yield return www;
		UnityEngine.Debug.Log("res = "+ www.text );
		
		// Replies shorter than two characters are treated as "E:"; any other prefix calls neither
		// callback. E.g. "E:timeout" logs "timeout".
		string res = www.text.Length < 2 ? "E:" : www.text.Substring(0,2);
		string resText = www.text.Substring(Math.Min(2, www.text.Length));				
		
		switch( res ) {
		case "G:":
			// The decrypted text is only logged; OnFormOK still receives the raw text.
			resText = Encrypt.DecryptString( resText, COMMON_KEY );
			UnityEngine.Debug.Log("WWW Success ! " + resText);		
			if( OnFormOK != null ) {
				OnFormOK( www.text );
			}
			break;
		case "E:":
			UnityEngine.Debug.Log("WWW Error !!! " + resText);
			if( OnFormNG != null ) {
				OnFormNG( www.text );
			}
			break;			
		}
	}

	public string encodeSHA1( string s ) {
		SHA1 sha1 = new SHA1Managed();
		// Hashes the UTF-8 bytes and hex-encodes them as 40 lowercase characters.
		byte[] digestValue = sha1.ComputeHash( Encoding.UTF8.GetBytes( s ) );
		
		StringBuilder hex = new StringBuilder();
		foreach( byte x in digestValue)
			hex.Append(x.ToString("x2"));	
		
		return hex.ToString().ToLower();
	}

	/**
	 * form を送ります 
	 */
	public void  SendForm( string fieldName, string text ) {
		form = new WWWForm();
		// Posts a single field to formActionURL, and WaitForResponse handles the reply.
		form.AddField( fieldName, text );
		
		formText = text;
		UnityEngine.Debug.Log( text );
		
		www = new WWW(formActionURL, form);
		StartCoroutine( WaitForResponse() );
	}
	
	public void  SendForm( string URL, Hashtable ht ) {
		form = new WWWForm();
		foreach( string key in ht.Keys ) {
			// Each value is cast to string, so a non-string value throws InvalidCastException.
			form.AddField( key, (string)ht[key] );
			UnityEngine.Debug.Log( key + " : " + ht[key] );
		}
		
		www = new WWW(URL, form);
		StartCoroutine( WaitForResponse() );
	}
	
	public void Wait( float time ) {
		// Returns immediately; the caller is not delayed.
		StartCoroutine( _Wait( time ) );
	}
	
	private IEnumerator _Wait( float time ) {
		yield return new WaitForSeconds( time );
	}

	/**
	 * IDを取得します。
	 */
	public string getComputerID() {
		string retVal = "default";
		switch (Application.platform) {
			
			case RuntimePlatform.Android :
				retVal = SystemInfo.deviceUniqueIdentifier;
				break;
			
			case RuntimePlatform.WindowsPlayer :
			case RuntimePlatform.WindowsEditor :
				retVal = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
				retVal = retVal.Substring(0, retVal.IndexOf("\\"));
				break;
		}
		
		return retVal;
	}
	
	/**
	 * ユーザIDを取得します。
	 */
	public string getUserID() {
		string retVal = "default";
		
		switch (Application.platform) {
			// android
			case RuntimePlatform.Android :
				retVal = string.Empty;
				break;

			// windows
			case RuntimePlatform.WindowsPlayer :
			case RuntimePlatform.WindowsEditor :
				retVal = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
				// Takes the part after the backslash; with no backslash, IndexOf returns -1, +1
				// gives 0, and the whole name is returned.
				retVal = retVal.Substring( retVal.IndexOf("\\") + 1 );
				break;
		}

		return retVal;
	}
	
	// Gameの画像はみ出るか
	public bool isOutofScreen( int x, int y ) {
		// Inside means 0 ≤ x < idWidth and 0 ≤ y < idHeight.
		return !( 0 <= x && x < idWidth && 0 <= y && y < idHeight ) ;
	}
	
	// Gameの画像はみ出るか
	public bool isOutofScreen( int x, int y, int w, int h ) {
		// w and h act as margins on both sides, e.g. idWidth 960, x −50, w 100 gives x+w = 50 ≥ 0,
		// so it still counts as on screen.
		bool b = !( 0 <= x+w && x-w < idWidth && 0 <= y+h && y-h < idHeight );
		return b;
	}
	
	/// <summary>
	/// Appended to SM.DebugLine each frame the cursor is over a sprite.
	/// </summary>
	public string AddtionalMsg;
}
