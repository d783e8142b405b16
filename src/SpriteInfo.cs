/*
 * Holds one sprite's settings, all in public fields except obj, which XmlSerializer skips. They
 * cover text, placement, texture cell, colour, animation and button state. getName strips a mode
 * suffix. Clear resets the object to a fresh instance's defaults by reflection.
 */
using System.Reflection;
using System.Xml.Serialization;

public class SpriteInfo
{
	public string Name = string.Empty;

	public string Text = string.Empty;

	public eFONTSIZE FontHeight;

	public bool Visible = true;

	public int X;

	public int Width;

	public int Y;

	public int Height;

	public int U;

	public int V;

	public int Cell;

	// 実行時にComboBoxの項目(GUIContent[])などを持つ
	[XmlIgnore]
	public object obj;

	public float Value;

	public bool Enabled = true;

	public eSpriteType Type;

	public string File = string.Empty;

	public int Col;

	public int Z;

	public float Alpha = 1f;

	public float Red = 1f;

	public float Green = 1f;

	public float Blue = 1f;

	public int UW;

	public float scaleU;

	public float Affiliation;

	public int VH;

	public float scaleV;

	public string Parent = string.Empty;

	public int rx;

	public int ry;

	public float degree;

	public bool Toggled;

	public eButtonState ButtonStat;

	public bool thruInput;

	public int CellWidth;

	public int CellHeight;

	public int AnimPos;

	public int AnimCount;

	public float AnimSpeed;

	public bool AnimLooped;

	public float MaxValue;

	public float MinValue;

	public bool bTip;

	public bool PixelCheck;

	// preCreateSpriteが付けた"#モード名"を除いた名前
	public string getName()
	{
		// Example: "OK#title" gives "OK"; a name without '#' comes back whole.
		return Name.Split('#')[0];
	}

	public void Clear()
	{
		SpriteInfo d = new SpriteInfo();
		// Copies each public field from a new instance, so defaults such as Visible true and Alpha
		// 1 come back and obj becomes null.
		foreach (FieldInfo f in typeof(SpriteInfo).GetFields())
		{
			f.SetValue(this, f.GetValue(d));
		}
	}
}
