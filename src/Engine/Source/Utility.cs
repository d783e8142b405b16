/*
 * Draws sprites, tagged text and simple controls through Unity's immediate-mode GUI, packs files
 * into a flat archive and reads them back, deep-copies objects by reflection, and defines
 * serializable data records. GUISpriteManager keeps every sprite twice: in a Hashtable keyed by
 * name and in a SortedList keyed by zero-padded Z plus name. DoGUI walks the SortedList upward, so
 * higher Z is drawn later and on top. GetTopSprite walks it downward, so the first hit is the
 * topmost sprite. Text sprites build a TextDraw on every GUI pass, which parses the string and
 * emits its labels at once. The archive is a 16-byte header, one 264-byte record per file, then
 * the raw file bodies in record order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Splits a string with angle-bracket tags into MessageText segments and draws them as GUILayout
/// labels. All parsing and drawing happen in the constructor, so it must be built during a GUI
/// pass, inside a layout area.
/// </summary>
public class TextDraw
{
    public Font[] font;

    byte[] FontSize = new byte[]
    {
        0,//TEXT_SIZE_MACRO
		1,//TEXT_SIZE_SMALL
		2,//TEXT_SIZE_MID
		3//TEXT_SIZE_LARGE		
	};

    /// <summary>
    /// Segments in source order, filled by Parse; each carries its text, a color and a packed
    /// attribute byte.
    /// </summary>
    public ArrayList msgs = new ArrayList();
    /// <summary>
    /// The color and default size are stored before Parse runs because Parse uses them as the
    /// starting values of every segment.
    /// </summary>
    public TextDraw(string str, Font[] f, eFONTSIZE size, float rr, float gg, float bb, float aa)
    {
        a = aa;
        r = rr;
        g = gg;
        b = bb;
        font = f;
        sz = size;

        Parse(str);

        GUILayout.BeginHorizontal();
        foreach (MessageText msg in msgs)
        {
            // A segment whose feed bits equal TA_LINEFEED closes the current row and opens a new
            // one, and its own text is not drawn. For "a<br>b" the first row is "a" then flexible
            // space, and the second row is flexible space then "b".
            if ((msg.attr & (int)eTEXTATTRIBUTE.TAMASK_FEED) == (int)eTEXTATTRIBUTE.TA_LINEFEED)
            {
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
            }
            else
            {
                // A fresh style is copied from the label skin per segment, so alignment and font
                // changes never touch the shared skin.
                GUIStyle st = new GUIStyle(GUI.skin.label);
                // GUI.color is global state and stays at the last segment's color after the
                // constructor returns.
                GUI.color = new Color(msg.color.r, msg.color.g, msg.color.b, msg.color.a);

                // The size sits in the bits from 3 upward. A size of 2 is stored as 2<<3 = 16, and
                // 16>>3 gives back index 2, so font[2] is used. The font array must have an entry
                // for every size that can occur.
                int si = (msg.attr & (int)eTEXTATTRIBUTE.TAMASK_SIZE) >> 3;
                if ((msg.attr & (int)eTEXTATTRIBUTE.TA_ALIGNRIGHT) != 0)
                {
                    st.alignment = TextAnchor.UpperRight;
                }
                st.font = font[si];
                GUILayout.Label(msg.letter, st);
            }
        }
        GUILayout.EndHorizontal();
    }

    private char[] ML_DELIMITER = new char[] { '<' };
    private char[] ML_ENDDELIMITER = new char[] { '>' };
    private float a = 1.0f;
    private float r = 1.0f;
    private float g = 1.0f;
    private float b = 1.0f;
    private eFONTSIZE sz = eFONTSIZE.FS_LARGE;

    /// <summary>
    /// "Hi&lt;color=#FF0000 font&gt;red" splits on '&lt;' into "Hi" and "color=#FF0000
    /// font&gt;red". Each piece then splits on '&gt;' into its tag list and its text, and each
    /// piece yields exactly one segment. Tags have no closing form: a tag affects only the text
    /// that follows it up to the next '&lt;'.
    /// </summary>
    void Parse(string str)
    {
        msgs.Clear();
        // For null or empty input, msgs stays empty and the constructor draws only an empty row.
        if (str == null || str == string.Empty) return;
        string[] sp = str.Split(ML_DELIMITER);
        foreach (string s in sp)
        {
            MessageText mes = new MessageText();
            mes.attr = 0;
            // Every segment starts with the constructor's size in the size bits and its color;
            // Color is a struct, so later changes to col do not reach mes.color unless it is
            // assigned again.
            mes.attr |= (byte)((int)sz << 3);
            int anum;
            Color col = new Color(r, g, b, a);
            mes.color = col;
            // Used only when FONT appears without SIZE.
            int size = 1;
            string[] spp = s.Split(ML_ENDDELIMITER);
            // A piece with no '>', such as the text before the first tag, is plain text with
            // default attributes.
            if (spp.Length == 1)
            {
                mes.letter = spp[0];
            }
            else
            {
                eMLCommand cmd = eMLCommand.MLCMD_NONE;
                // "font size=2 color=#00FF00" yields three words, each matched on the part before
                // '=', case-insensitively. cmd keeps the last recognised command keyword; COLOR
                // and SIZE only set values for FONT to use.
                string[] sc = spp[0].Split(' ');
                foreach (string command in sc)
                {
                    switch (command.Split('=')[0].ToUpper())
                    {
                        case "BR":
                            cmd = eMLCommand.MLCMD_LF;
                            break;
                        case "FONT":
                            cmd = eMLCommand.MLCMD_FONT;
                            break;
                        case "COLOR":
                            // The six hex digits after '#' become the channels, with alpha fixed
                            // at 1. For "#FF8000": 255/255 = 1, 128/255 ≈ 0.502, and 0.
                            int idx = command.IndexOf('#');
                            float rr = System.Convert.ToInt32(command.Substring(idx + 1, 2), 16) / 255f;
                            float gg = System.Convert.ToInt32(command.Substring(idx + 3, 2), 16) / 255f;
                            float bb = System.Convert.ToInt32(command.Substring(idx + 5, 2), 16) / 255f;
                            col = new Color(rr, gg, bb, 1.0f);
                            break;
                        case "SIZE":
                            // Quotes are trimmed, so size="3" and size=3 both give 3.
                            size = int.Parse(command.Substring(command.IndexOf('=') + 1).Trim('\"'));
                            break;
                        case "B":
                            cmd = eMLCommand.MLCMD_BOLD;
                            break;
                        case "I":
                            cmd = eMLCommand.MLCMD_ITALIC;
                            break;
                        case "ALIGNRIGHT":
                            cmd = eMLCommand.MLCMD_ALIGNRIGHT;
                            break;
                    }
                }
                // Only one command applies per tag. A COLOR value changes the segment only when
                // the same tag also holds FONT.
                switch (cmd)
                {
                    case eMLCommand.MLCMD_LF:
                        // The feed bits are cleared before the linefeed value is set, so an
                        // earlier feed value cannot mix with it.
                        anum = ~(int)eTEXTATTRIBUTE.TAMASK_FEED;
                        mes.attr &= (byte)anum;
                        mes.attr |= (byte)eTEXTATTRIBUTE.TA_LINEFEED;
                        break;
                    case eMLCommand.MLCMD_FONT:
                        mes.color = col;
                        anum = ~(int)eTEXTATTRIBUTE.TAMASK_SIZE;
                        mes.attr &= (byte)anum;
                        // The size is shifted into the size bits and cast to byte. Size 3 gives
                        // 24; sizes of 32 or more no longer fit in the byte.
                        mes.attr |= (byte)(size << 3);
                        break;
                    case eMLCommand.MLCMD_BOLD:
                        anum = ~(int)eTEXTATTRIBUTE.TAMASK_STYLE;
                        mes.attr &= (byte)anum;
                        mes.attr |= (byte)eTEXTATTRIBUTE.TA_BOLD;
                        break;
                    case eMLCommand.MLCMD_ITALIC:
                        anum = ~(int)eTEXTATTRIBUTE.TAMASK_STYLE;
                        mes.attr &= (byte)anum;
                        mes.attr |= (byte)eTEXTATTRIBUTE.TA_ITALIC;
                        break;
                    case eMLCommand.MLCMD_ALIGNRIGHT:
                        // Right alignment is OR-ed in without clearing anything, so the size bits
                        // set at 79 stay as they are.
                        mes.attr |= (byte)eTEXTATTRIBUTE.TA_ALIGNRIGHT;
                        break;
                }
                // The text is only the part between the first and second '>' of the piece.
                mes.letter = spp[1];
            }
            msgs.Add(mes);
        }
    }
}
//Sprite Maneger
public class GUISpriteManager
{
    /// <summary>
    /// These scale sprite units to screen pixels: drawing multiplies by them, and GetTopSprite
    /// divides mouse positions by them.
    /// </summary>
    public float rateW;
    public float rateH;
    /// <summary>
    /// Global multiplier applied to each sprite's own alpha when drawing.
    /// </summary>
    public float alpha;
    /// <summary>
    /// Name to sprite; registering a name again replaces the earlier sprite under that name.
    /// </summary>
    public Hashtable spr = new Hashtable();

    /// <summary>
    /// Keys come from MakeSprOrderName and stay sorted, which gives draw order and hit-test order.
    /// </summary>
    public SortedList sprOrder = new SortedList();

    public TextureCtrl texCtrl = new TextureCtrl();
    public Texture2D samp;
    public Font[] font;
    /// <summary>
    /// Font pixel sizes indexed by a sprite's FontHeight, used by edit fields.
    /// </summary>
    public int[] fontHeight;
    //通信中などでinput Modalモード
    private System.Object BusyCtrl;

    public GUISpriteManager()
    {
        alpha = 1.0f;
        fontHeight = new int[4];
        fontHeight[0] = (int)eFONTHEIGHT.SMALL;
        fontHeight[1] = (int)eFONTHEIGHT.NORMAL;
        fontHeight[2] = (int)eFONTHEIGHT.LARGE;
        fontHeight[3] = (int)eFONTHEIGHT.HUGE;
    }
    /// <summary>
    /// Z is padded to eight digits so string order matches numeric order for non-negative Z: Z=5
    /// with "btn" gives "00000005btn", which sorts before "00000012bg". Removal rebuilds this key
    /// from current values, so Z and Name must not change while a sprite is registered.
    /// </summary>
    public string MakeSprOrderName(Sprite s)
    {
        return s.Info.Z.ToString("00000000") + s.Info.Name;
    }
    public bool isInModal()
    {
        return BusyCtrl != null;
    }
    public int CreateSprite(Sprite si)
    {
        return CreateSprite(si, true);
    }
    /// <summary>
    /// Returns -1 whatever the input. Registering a known name with a new Z replaces the name entry
    /// but adds a second order entry, so delete the sprite first when changing Z.
    /// </summary>
    public int CreateSprite(Sprite si, bool bInput)
    {
        spr[si.Info.Name] = si;
        string ostr = MakeSprOrderName(si);
        sprOrder[ostr] = si;
        return -1;
    }
    /// <summary>
    /// Info is deep-cloned but the Texture is shared, and the copy is registered under newName.
    /// </summary>
    public Sprite DuplicateSprite(Sprite si, string newName)
    {
        Sprite s = new Sprite();
        s.Info = si.Info.DeepClone();
        s.Texture = si.Texture;
        s.Info.Name = newName;

        CreateSprite(s);
        return s;
    }

    /// <summary>
    /// Time of the previous DoGUI call, used for the editor frame rate.
    /// </summary>
    private float _Time;
    private string fps;
    public string DebugLine;
    /// <summary>
    /// Must run from an OnGUI pass. For each visible sprite in ascending key order it calls
    /// DoUpdate, advances any automatic move, draws by type, and for planes advances the animation.
    /// Invisible sprites get none of these.
    /// </summary>
    public void DoGUI()
    {
        float _timeCurr = Time.time;
        foreach (Sprite s in sprOrder.Values)
        {
            if (!s.Info.Visible) continue;
            s.DoUpdate(this);
            //Move
            if (s.bAutoMove)
            {
                // Once at the target the move ends, and bVanish hides the sprite.
                if (s.Info.X == s.dx && s.Info.Y == s.dy)
                {
                    s.bAutoMove = false;
                    if (s.bVanish)
                    {
                        s.Info.Visible = false;
                    }
                }
                else if (s.LifeTime > 0.0f)
                {
                    // t is the fraction of LifeTime elapsed since DerivedTime.
                    float t = (Time.time - s.DerivedTime) / s.LifeTime;
                    if (t < 1.0f)
                    {
                        // With no fixed step, each call moves by t times the remaining distance,
                        // recomputed from the current position, which gives an easing approach.
                        // With 100 units left at t=0.1, the sprite moves 10, truncated to an int.
                        // Otherwise vec is a fixed step per call, and its z component drives Y.
                        if (s.vec == Vector3.zero)
                        {
                            Vector3 vt = new Vector3(s.dx - s.Info.X, 0.0f, s.dy - s.Info.Y);
                            Vector3 mo = s.vec * (1.0f - t) + vt * t;
                            s.Info.X += (int)mo.x;
                            s.Info.Y += (int)mo.z;
                        }
                        else
                        {
                            s.Info.X += (int)s.vec.x;
                            s.Info.Y += (int)s.vec.z;
                        }
                    }
                    else
                    {
                        // After LifeTime the sprite snaps to the target; the next call sees the
                        // arrival and clears bAutoMove.
                        s.Info.X = s.dx;
                        s.Info.Y = s.dy;
                        //自然消滅
                        s.bApoptosis = true;
                    }
                }
            }

            // Draw origin is the rx/ry offset plus X/Y, in sprite units before scaling.
            int rx = s.Info.rx + s.Info.X;
            int ry = s.Info.ry + s.Info.Y;
            switch (s.Info.Type)
            {
                // The group clips to the sprite rectangle and the whole texture is shifted left
                // and up so the chosen cell lands at the group origin. The cell index is
                // Cell+AnimPos, with column index % Col and row index / Col. With Col=4, Cell=1
                // and AnimPos=2, index 3 is column 3, row 0, shifted by U + 3*CellWidth. Col must
                // be nonzero.
                case eSpriteType.ST_PLANE:
                    GUI.BeginGroup(new Rect(rx * rateW, ry * rateH, s.Info.Width * rateW, s.Info.Height * rateH));
                    Color col = new Color(s.Info.Red, s.Info.Green, s.Info.Blue, s.Info.Alpha * alpha);
                    GUI.color = col;

                    // The rotation pivot is the centre of the shifted full texture in group
                    // coordinates.
                    Vector2 v2 = new Vector2(-(s.Info.U + ((s.Info.Cell + s.Info.AnimPos) % s.Info.Col) * s.Info.CellWidth) * rateW * s.Info.scaleU + (s.Texture.width * rateW * s.Info.scaleU / 2.0f),
                        -(s.Info.V + ((s.Info.Cell + s.Info.AnimPos) / s.Info.Col) * s.Info.CellHeight) * rateH * s.Info.scaleV + (s.Texture.height * rateH * s.Info.scaleV / 2.0f));
                    if (s.Info.degree != 0.0f)
                    {
                        GUIUtility.RotateAroundPivot(s.Info.degree, v2);
                    }
                    GUI.DrawTexture(new Rect(
                        -(s.Info.U + ((s.Info.Cell + s.Info.AnimPos) % s.Info.Col) * s.Info.CellWidth) * rateW * s.Info.scaleU,
                        -(s.Info.V + ((s.Info.Cell + s.Info.AnimPos) / s.Info.Col) * s.Info.CellHeight) * rateH * s.Info.scaleV,
                        s.Texture.width * rateW * s.Info.scaleU, s.Texture.height * rateH * s.Info.scaleV), s.Texture);
                    // Rotating back by the same angle restores the GUI matrix for the sprites
                    // drawn after this one.
                    if (s.Info.degree != 0.0f)
                    {
                        GUIUtility.RotateAroundPivot(-s.Info.degree, v2);
                    }
                    GUI.EndGroup();
                    float t0;
                    t0 = Time.time;
                    //Animation
                    if (s.Info.AnimCount > 0 && ((t0 - s._animetime) > s.Info.AnimSpeed))
                    {
                        s._animetime = t0;
                        if (s.Info.AnimPos < s.Info.AnimCount - 1)
                        {
                            s.Info.AnimPos++;
                        }
                        else
                        {
                            if (s.Info.AnimLooped)
                            {
                                s.Info.AnimPos = 0;
                            }
                            else
                            {
                                s.Info.AnimCount = 0;
                                s.Info.Visible = false;
                            }
                        }
                    }
                    break;
                // ButtonStat is used as the cell index, with the same sheet arithmetic as planes
                // but no animation or rotation.
                case eSpriteType.ST_BUTTON:
                    int si = (int)s.Info.ButtonStat;
                    GUI.BeginGroup(new Rect(rx * rateW, ry * rateH, s.Info.Width * rateW, s.Info.Height * rateH));
                    col = new Color(s.Info.Red, s.Info.Green, s.Info.Blue, s.Info.Alpha * alpha);
                    GUI.color = col;

                    GUI.DrawTexture(new Rect(
                        -(s.Info.U + ((si % s.Info.Col) * s.Info.CellWidth)) * rateW * s.Info.scaleU,
                        -(s.Info.V + ((si / s.Info.Col) * s.Info.CellHeight)) * rateH * s.Info.scaleV,
                        s.Texture.width * rateW * s.Info.scaleU, s.Texture.height * rateH * s.Info.scaleV), s.Texture);
                    GUI.EndGroup();
                    break;
                case eSpriteType.ST_TEXT:
                    GUILayout.BeginArea(new Rect(rx * rateW, ry * rateH, s.Info.Width * rateW, s.Info.Height * rateH));
                    // The text is reparsed and redrawn on every GUI pass; FontHeight gives the
                    // default size and the sprite color gives the default color.
                    new TextDraw(s.Info.Text, font, s.Info.FontHeight, s.Info.Red, s.Info.Green, s.Info.Blue, s.Info.Alpha * alpha);
                    GUILayout.EndArea();
                    break;
                case eSpriteType.ST_EDIT:
                    GUILayout.BeginArea(new Rect(rx * rateW, ry * rateH, s.Info.Width * rateW, s.Info.Height * rateH));
                    GUIStyle style = new GUIStyle();
                    style.fontSize = fontHeight[(int)s.Info.FontHeight];
                    // The field returns the edited string, which is stored back into Text on each
                    // event.
                    s.Info.Text = GUI.TextField(new Rect(0, 0, s.Info.Width * rateW, s.Info.Height * rateH), s.Info.Text, style);
                    GUILayout.EndArea();
                    break;
                case eSpriteType.ST_VSCR:
                    GUILayout.BeginArea(new Rect(rx * rateW, ry * rateH, s.Info.Width * rateW, s.Info.Height * rateH));
                    // MaxValue is passed as the top value, so the slider's maximum is at the top.
                    s.Info.Value = GUI.VerticalSlider(new Rect(0, 0, s.Info.Width * rateW, s.Info.Height * rateH), s.Info.Value, s.Info.MaxValue, s.Info.MinValue);
                    GUILayout.EndArea();
                    break;
                case eSpriteType.ST_COMBO:
                    // Every list, box and item style draws the sprite's own texture as its
                    // background.
                    GUIStyle listStyle = new GUIStyle("button");
                    listStyle.normal.background =
                        listStyle.hover.background =
                        listStyle.onHover.background =
                        listStyle.onFocused.background =
                        listStyle.focused.background =
                        listStyle.onNormal.background = s.Texture;
                    GUIStyle boxStyle = new GUIStyle("box");
                    boxStyle.normal.background = s.Texture;

                    GUIStyle itemStyle = new GUIStyle();
                    itemStyle.normal.textColor = Color.white;
                    itemStyle.onNormal.background =
                        itemStyle.hover.background =
                        itemStyle.onHover.background = s.Texture;
                    itemStyle.padding.top = itemStyle.padding.bottom =
                        itemStyle.padding.right = itemStyle.padding.left = 4;

                    // This sets the shared skin font, which stays in effect for the controls drawn
                    // after it.
                    GUI.skin.font = font[(int)s.Info.FontHeight];

                    // Info.obj must be a GUIContent[], ctrlobj must be a ComboBox, and Value is an
                    // index into the list.
                    if (s.Info.obj != null)
                    {
                        // A combo box is enabled when no list is open or when the open list is its
                        // own, so only one list is open at a time.
                        if (BusyCtrl == null || BusyCtrl == s.ctrlobj)
                        {
                            ((ComboBox)s.ctrlobj).setEnable(true);
                        }
                        else
                        {
                            ((ComboBox)s.ctrlobj).setEnable(false);
                        }
                        GUIContent[] list = (GUIContent[])s.Info.obj;
                        // The area is list length + 2 rows tall so the expanded list fits inside
                        // it.
                        GUILayout.BeginArea(new Rect(rx * rateW, ry * rateH, s.Info.Width * rateW, s.Info.Height * rateH * (list.Length + 2)));
                        if (list.Length > 0)
                            s.Info.Value = ((ComboBox)s.ctrlobj).List(new Rect(0f, 0f, s.Info.Width * rateW, s.Info.Height * rateH),
                                new GUIContent(list[(int)s.Info.Value].text), list, listStyle, boxStyle, itemStyle);
                        // A combo box takes BusyCtrl while its list is open and gives it back only
                        // if it is still the holder.
                        if (((ComboBox)s.ctrlobj).isBusy())
                        {
                            BusyCtrl = s.ctrlobj;
                        }
                        else if (BusyCtrl == s.ctrlobj)
                        {
                            BusyCtrl = null;
                        }
                        GUILayout.EndArea();
                    }
                    break;
            }
        }
        if (Application.isEditor)
        {
            // Several GUI events in one frame share Time.time; skipping equal times avoids a
            // division by zero and keeps the last reading.
            if (_timeCurr != _Time)
            {
                fps = (1.0f / (_timeCurr - _Time)).ToString();
            }
            GUI.skin.font = font[0];
            GUI.Box(new Rect(0, 0, Screen.width, 40f), fps + "fps " + DebugLine);
        }
        _Time = _timeCurr;
    }
    /// <summary>
    /// Scans from the highest key down and returns the first sprite containing the point, or null.
    /// Tip sprites are tested even when disabled. The bounds are half-open: x &lt;= mouse &lt; x +
    /// Width. With PixelCheck, a pixel with alpha below 1 lets the point fall through to the
    /// sprites below, and the texture must be readable.
    /// </summary>
    public Sprite GetTopSprite(Vector3 pos)
    {
        Sprite _target = null;
        //座標が指定回数清シプライトをすべてチェック
        for (int i = sprOrder.Count - 1; i >= 0; i--)
        {
            Sprite s = (Sprite)sprOrder.GetByIndex(i);
            if (!s.Info.bTip)
            {
                if (!s.Info.Enabled || !s.Info.Visible || s.Info.thruInput) continue;
            }
            else
            {
                if (!s.Info.Visible || s.Info.thruInput) continue;
            }
            float mousex = pos.x / rateW;
            float mousey = pos.y / rateH;
            if (s.Info.rx + s.Info.X <= mousex && mousex < s.Info.rx + s.Info.X + s.Info.Width &&
                s.Info.ry + s.Info.Y <= mousey && mousey < s.Info.ry + s.Info.Y + s.Info.Height)
            {
                if (s.Info.PixelCheck)
                {
                    int x = (int)mousex - (s.Info.rx + s.Info.X);
                    int y = (int)mousey - (s.Info.ry + s.Info.Y);
                    if (s.Texture.GetPixel(x, y).a < 1.0f)
                    {
                        continue;
                    }
                }
                _target = s;
                break;
            }
        }
        return _target;
    }
    /// <summary>
    /// Removes every sprite whose Affiliation equals id, except those marked nodelete, from both
    /// collections. Names are gathered first because removing from a collection during its
    /// enumeration throws. With tf, their cache entries in texCtrl are dropped as well.
    /// </summary>
    public void DeleteByUID(float id, bool tf)
    {
        //spr削除
        ArrayList a = new ArrayList();
        foreach (Sprite s in spr.Values)
        {
            if (s.Info.Affiliation == id)
            {
                if (s.nodelete == false)
                {
                    if (tf == true)
                    {
                        deleteTexture(s);
                    }
                    a.Add(s.Info.Name);
                }
            }
        }
        foreach (string sname in a)
        {
            spr.Remove(sname);
        }
        //sprorder削除
        a.Clear();
        // Order keys are rebuilt from current Z and Name, so they must still match the values used
        // at registration.
        foreach (Sprite s in sprOrder.Values)
        {
            if (s.Info.Affiliation == id && s.nodelete == false)
            {
                a.Add(MakeSprOrderName(s));
            }
        }
        foreach (string sname in a)
        {
            sprOrder.Remove(sname);
        }
    }

    /// <summary>
    /// Each loop breaks right after Remove, so neither enumeration continues over a changed
    /// collection.
    /// </summary>
    public void DeleteSprite(string sname)
    {
        foreach (Sprite s in spr.Values)
        {
            if (s.Info.Name == sname)
            {
                spr.Remove(s.Info.Name);
                break;
            }
        }
        foreach (Sprite s in sprOrder.Values)
        {
            if (s.Info.Name == sname)
            {
                sprOrder.Remove(MakeSprOrderName(s));
                break;
            }
        }
    }
    public void resetDrag()
    {
        foreach (Sprite s in sprOrder.Values)
        {
            s.bDrag = false;
        }
    }
    /// <summary>
    /// Applies the flag to the sprite and, recursively, to every sprite whose Parent equals its
    /// name. Parent links must not form a cycle.
    /// </summary>
    public void SetVisible(Sprite s, bool bVis)
    {
        s.Info.Visible = bVis;
        foreach (Sprite sprite in spr.Values)
        {
            if (sprite.Info.Parent == s.Info.Name)
            {
                SetVisible(sprite, bVis);
            }
        }
    }
    /// <summary>
    /// Drops the texture cache entry for each registered sprite's file, then collects garbage and
    /// unloads unused assets so the textures no longer referenced can be freed. The sprites
    /// themselves stay registered.
    /// </summary>
    public void deleteTexture()
    {
        foreach (Sprite s in spr.Values)
        {
            Debug.Log(" del " + s.Info.File);
            texCtrl.texlist[s.Info.File] = null;
            texCtrl.texlist.Remove(s.Info.File);
        }
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }
    public void deleteTexture(Sprite s)
    {
        texCtrl.texlist[s.Info.File] = null;
        texCtrl.texlist.Remove(s.Info.File);
    }
}
/// <summary>
/// Bodies are stored uncompressed. BitConverter writes and reads integers in the machine's byte
/// order, so archives are read back on platforms with the same order.
/// </summary>
public static class GZipStorage
{
    public static void Pack(string fname, ArrayList filelist)
    {
        FileStream packfs = new FileStream(fname, FileMode.Create, FileAccess.ReadWrite);
        using (packfs)
        {
            //ヘッダ書き込み
            byte[] byteBuf;
            byteBuf = new byte[4];
            byteBuf = System.Text.Encoding.ASCII.GetBytes("ARCH");
            packfs.Write(byteBuf, 0, 4); //アーカイブID
            int n = filelist.Count;
            byteBuf = System.BitConverter.GetBytes(n); //アーカイブされたファイル数
            packfs.Write(byteBuf, 0, 4);
            // Bodies start after the 16-byte header and one 264-byte record per file, each made of
            // a 256-byte name, a 4-byte size and a 4-byte offset. Two files give 544; if the first
            // is 1000 bytes, the second starts at 1544.
            int offset = ((16 + (264 * n)));
            byteBuf = System.BitConverter.GetBytes(offset); //レコードの開始バイト数
            packfs.Write(byteBuf, 0, 4);
            byteBuf = new byte[4];
            packfs.Write(byteBuf, 0, 4); //予約
            //レコード書き込み
            ArrayList fileSizeList = new ArrayList();
            foreach (string fileName in filelist)
            {
                byteBuf = new byte[256];
                // Only the file name is stored, zero-padded; a name longer than 256 UTF-8 bytes
                // makes Array.Copy throw.
                byte[] fname2 = System.Text.Encoding.UTF8.GetBytes(Path.GetFileName(fileName));
                System.Array.Copy(fname2, byteBuf, fname2.Length);
                packfs.Write(byteBuf, 0, 256); //ファイル名
                FileInfo fi = new FileInfo(fileName);
                // Sizes and offsets are 32-bit ints, so the total archive must stay below 2 GB.
                int siz = (int)(fi.Length); //ファイルのバイト数
                byteBuf = System.BitConverter.GetBytes(siz);
                packfs.Write(byteBuf, 0, 4);
                byteBuf = System.BitConverter.GetBytes(offset); //ファイルのアーカイブ開始位置
                packfs.Write(byteBuf, 0, 4);
                offset += siz;
            }
            //ファイル本体をまとめる
            foreach (string fileName in filelist)
            {
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                using (fs)
                using (MemoryStream ms = new MemoryStream())
                {
                    int siz;
                    byte[] buffer = new byte[1024];
                    // Bodies are copied in 1 KB chunks, in the same order as the records.
                    while ((siz = fs.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        packfs.Write(buffer, 0, siz);
                    }
                    fs.Close();
                }
            }
            packfs.Flush();
            packfs.Close();
        }
    }

    /// <summary>
    /// Finds the record whose name matches fname, ignoring case, and returns exactly that file's
    /// bytes. If no record matches or the size is zero, it returns a zero-filled 1024-byte buffer.
    /// </summary>
    public static byte[] UnPack(string aname, string fname)
    {
        Debug.Log("fname = " + fname);

        FileStream packfs = new FileStream(aname, FileMode.Open, FileAccess.Read);
        byte[] ansBuf = new byte[1024];
        using (packfs)
        {
            TRec tr;
            tr = new TRec();
            //ヘッダ読み込み
            packfs.Position = 4;
            byte[] xbuf = new byte[4];
            byte[] fnamebuf = new byte[256];
            // Reads the file count stored at offset 4.
            packfs.Read(xbuf, 0, 4);
            int n = System.BitConverter.ToInt32(xbuf, 0);
            packfs.Position = 16;
            for (int i = 0; i < n; i++)
            {
                tr = new TRec();
                //レコード読み込み
                packfs.Read(fnamebuf, 0, 256);
                tr.fname = System.Text.Encoding.UTF8.GetString(fnamebuf).TrimEnd('\0');
                packfs.Read(xbuf, 0, 4);
                tr.size = System.BitConverter.ToInt32(xbuf, 0);
                packfs.Read(xbuf, 0, 4);
                tr.offset = System.BitConverter.ToInt32(xbuf, 0);
                if (tr.fname.ToLower() == fname.ToLower())
                {
                    break;
                }
            }
            // After a loop without a match, tr holds the last record, so the name is checked again
            // here.
            if (tr.size != 0 && tr.fname.ToLower() == fname.ToLower())
            {
                packfs.Position = tr.offset;
                ansBuf = new byte[tr.size];
                packfs.Read(ansBuf, 0, tr.size);
            }
            packfs.Close();
        }
        return ansBuf;
    }

    /// <summary>
    /// fname is a regular expression, not a literal, and it is not anchored. "a.png" matches
    /// "data.png" and also "aXpng". An archive with no records returns false.
    /// </summary>
    public static bool isExist(string aname, string fname)
    {
        bool ret = false;
        FileStream packfs = new FileStream(aname, FileMode.Open, FileAccess.Read);
        using (packfs)
        {
            TRec tr;
            tr = new TRec();
            //ヘッダ読み込み
            packfs.Position = 4;
            byte[] xbuf = new byte[4];
            byte[] fnamebuf = new byte[256];
            packfs.Read(xbuf, 0, 4);
            int n = System.BitConverter.ToInt32(xbuf, 0);
            packfs.Position = 16;
            for (int i = 0; i < n; i++)
            {
                tr = new TRec();
                //レコード読み込み
                packfs.Read(fnamebuf, 0, 256);
                tr.fname = System.Text.Encoding.UTF8.GetString(fnamebuf).TrimEnd('\0');
                packfs.Read(xbuf, 0, 4);
                tr.size = System.BitConverter.ToInt32(xbuf, 0);
                packfs.Read(xbuf, 0, 4);
                tr.offset = System.BitConverter.ToInt32(xbuf, 0);
                if (Regex.IsMatch(tr.fname, fname, RegexOptions.ECMAScript))
                {
                    ret = true;
                    break;
                }
            }
            packfs.Close();
        }
        return ret;
    }
}


public static class Extensions
{
    /// <summary>
    /// Uses the static type T, so an object held as a base type is cloned as that base type with
    /// only the fields reflection reports for it.
    /// </summary>
    public static T DeepClone<T>(this T target)
    {
        Type t = typeof(T);
        return (T)DeepClone(target, t);
    }

    /// <summary>
    /// Fields are read from t; private fields declared in base classes are not returned by
    /// GetFields and stay at the defaults of the new instance.
    /// </summary>
    public static object DeepClone(this object target, Type t, Dictionary<object, object> done = null)
    {
        // Arrays are copied shallowly by Array.Clone, so reference elements are shared, and arrays
        // are not recorded in the map.
        if (t.IsArray) return ((Array)target).Clone();
        // Maps originals to clones by reference, so an object reached twice, or through a cycle,
        // gets one clone.
        done = done ?? new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        if (done.TryGetValue(target, out object cloned)) return cloned;
        // t needs a parameterless constructor; its side effects run before the fields are
        // overwritten.
        object clone = System.Activator.CreateInstance(t);
        done[target] = clone;
        FieldInfo[] fi = t.GetFields(BindingFlags.Public |
                                     BindingFlags.Instance |
                                     BindingFlags.NonPublic);
        foreach (FieldInfo f in fi)
        {
            Type ft = f.FieldType;
            // Strings are immutable and shared as they are; struct values are copied, but any
            // references inside them still point to the same objects.
            if (ft.IsValueType || ft == typeof(System.String))
            {
                object val = f.GetValue(target);
                f.SetValue(clone, val);
            }
            else if (ft.IsClass || ft.IsInterface)
            {
                object val = f.GetValue(target);
                // Recurses with the value's runtime type, so a field typed as a base class or
                // interface gets a clone of the actual object.
                object copy = val == null ? null : DeepClone(val, val.GetType(), done);
                f.SetValue(clone, copy);
            }
            else
            {
                // Any field type that is neither a value type, a string, a class nor an interface
                // aborts the clone.
                throw new Exception();
            }
        }
        return clone;
    }
}
/// <summary>
/// Holds one message in three languages. Lang is filled only by Initialize, in the order Jan, Eng,
/// Chn, so Initialize must be called after loading and before reading Lang.
/// </summary>
[Serializable]
public class LangInfo
{
    public string ID;
    public string Jan;
    public string Eng;
    public string Chn;
    public string[] Lang;
    public LangInfo()
    {
        Lang = new string[3];
    }
    public void Initialize()
    {
        Lang[0] = Jan;
        Lang[1] = Eng;
        Lang[2] = Chn;
    }
}
/// <summary>
/// Plain serializable record of public fields; the empty constructor leaves every field at its
/// default.
/// </summary>
[Serializable]
public class CampaignInfo
{
    public string ID;
    public string BGNAME;
    public ulong NEXT0;
    public ulong NEXT1;
    public short MAP0;
    public short MAP1;
    public short MAP2;
    public short MAP3;
    public short MAP4;
    public short MAP5;
    public short MAP6;
    public short MAP7;
    public short MAP8;
    public short MAP9;
    public short MAP10;
    public short MAP11;
    public short MAP12;
    public short MAP13;
    public short MAP14;
    public short MAP15;
    public CampaignInfo()
    {
    }
}
/// <summary>
/// Plain serializable record of public fields; the empty constructor leaves every field at its
/// default.
/// </summary>
[Serializable]
public class MapInfo
{
    public string ID;
    public short X;
    public short Y;
    public short WIDTH;
    public short HEIGHT;
    public int SEED;
    public int ICON;
    public short ENTRY1;
    public short ENTRY2;
    public short ENTRY3;
    public short ENTRY4;
    public short NEXT1;
    public short NEXT2;
    public short NEXT3;
    public short NEXT4;
    public MapInfo()
    {

    }
}
/// <summary>
/// Serializable settings record. The field initializers allocate Achievement with 2 entries and
/// intVar and floatVar with 256 entries each.
/// </summary>
[Serializable]
public class SysInfo
{
    public string ProductLevel;
    public string UserID;
    public string Password;
    public short BGM_Volume;
    public short SE_Volume;
    public short SPEED;
    public short AUTOSPEED;
    public eLangMsg Language;
    public byte Reveal;
    public string TableName;
    public string TableExplain;
    public string UserName;
    public string UserExplain;
    public string twUserId;
    public string twScreenName;
    public string twToken;
    public string twTokenSecret;
    public string srvIP;
    public int srvPort;
    public int[] Achievement = new int[2];
    public short[] intVar = new short[256];
    public float[] floatVar = new float[256];
    public SysInfo()
    {
    }
}
