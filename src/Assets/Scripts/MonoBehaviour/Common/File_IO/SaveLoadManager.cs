/*
 * Writes gameInfo as XML to a per-slot file under Application.persistentDataPath and reads it
 * back, and tells whether slot files exist. The file sits in folder DataFolder and is named
 * SaveDataPreFix + slot + SaveDataPostFix. Every method builds the path the same way, so save and
 * load for slot n use the same file.
 */
using System.IO;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// セーブとロード
/// </summary>
public class SaveLoadManager
{
	//ファイルを保存するフォルダ名
	private const string DataFolder = "TOHOPOLY_Sys";
	//セーブデータ用プレフィックス
	private const string SaveDataPreFix = "GYDNSave";
	//システムデータ用プレフィックス
	private const string SysDataPreFix = "TohoCfg";
	//ファイル入出力用ポストフィックス（拡張子とか）
	private const string SaveDataPostFix = ".dat";
	//セーブスロットの最大値
	private const byte MaxSaveSlot = 5;

    public GameInfo gameInfo;
	
	/// <summary>
	/// ロード処理
	/// </summary>
	/// <param name="n">スロット番号</param>
	public void LoadData(int n)
	{
		string filePath = Application.persistentDataPath + "/" + DataFolder + "/" + SaveDataPreFix + n + SaveDataPostFix;
		
		// The file is opened with FileMode.Open, so a missing slot file throws and gameInfo keeps
		// its previous value.
		XmlSerializer serializer = new XmlSerializer(typeof(GameInfo));
		using FileStream fs = new FileStream(filePath, FileMode.Open);
		gameInfo = (GameInfo)serializer.Deserialize(fs);
		fs.Close();
	}
	/// <summary>
	/// 保存処理
	/// </summary>
	/// <param name="n">スロット番号</param>
	public void SaveData(int n)
	{
		
		string filePath = Application.persistentDataPath + "/" + DataFolder + "/" + SaveDataPreFix + n + SaveDataPostFix;
		
		// Creates the folder if it is absent; FileMode.Create then replaces any existing file in
		// the slot.
		Directory.CreateDirectory(Path.GetDirectoryName(filePath));
		XmlSerializer serializer = new XmlSerializer(typeof(GameInfo));
		using FileStream fs = new FileStream(filePath, FileMode.Create);
		serializer.Serialize(fs, gameInfo);
		fs.Close();
	}
	
	/// <summary>
	/// セーブデータがあるか確認する
	/// </summary>
	/// <param name="n">スロット番号<br>スロット番号を省略した場合はすべての保存データを対象とする</param>
	/// <returns></returns>
	public bool isExistsSaveData(int n)
	{
		int cnt = 0;
		//スロット番号が指定されていない場合
		if(n < 0)
		{
			// A negative n checks slots 0 to 4 and returns true if any file exists. An n of 0 or
			// more checks that slot only, with no range check.
			for(int i = 0; i < MaxSaveSlot; i++)
			{
				string filePath = Application.persistentDataPath + "/" + DataFolder + "/" + SaveDataPreFix + i + SaveDataPostFix;
				//ファイル情報からファイルの存在チェック
				var fi = new FileInfo(filePath);
				if(fi.Exists)
				{
					cnt++;
				}
			}
		}
		else
		{
			string filePath = Application.persistentDataPath + "/" + DataFolder + "/" + SaveDataPreFix + n + SaveDataPostFix;
			//ファイル情報からファイルの存在チェック
			var fi = new FileInfo(filePath);
			if(fi.Exists)
			{
				cnt++;
			}
		}
		//1つもセーブデータがない
		if(cnt == 0)
			return false;
		else
			return true;
	}
	/// <summary>
	/// すべての保存データがあるか確認する
	/// </summary>
	/// <returns></returns>
	public bool isExistsSaveData()
	{
		return isExistsSaveData(-1);
	}
}
