using System.IO;
using System.Collections;
using UnityEngine;

public class TextureCtrl
{
	public Hashtable texlist = new Hashtable();

	public TextureCtrl()
	{
	}

	public void Reload(string texname, string filename)
	{
		if (texlist.ContainsKey(texname))
		{
			texlist.Remove(texname);
			Texture2D value = Resources.Load("Graph/" + filename, typeof(Texture2D)) as Texture2D;
			texlist.Add(texname, value);
		}
		else
		{
			Debug.Log("tex is null");
		}
	}

	public void Reload(string texname, string aname, string filename)
	{
		if (texlist.ContainsKey(texname))
		{
			texlist.Remove(texname);
			Texture2D value = new Texture2D(100, 100);
			value.LoadImage(GZipStorage.UnPack(aname, filename));
			texlist.Add(texname, value);
		}
		else
		{
			Debug.Log("tex is null @ " + texname);
		}
	}

	public void ReloadEx(string texname, string filename, int w, int h)
	{
		if (texlist.ContainsKey(texname))
		{
			if (File.Exists(filename))
			{
				FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
				int count = (int)fileStream.Length;
				byte[] array = new byte[count];
				fileStream.Read(array, 0, count);
				fileStream.Close();
				Texture2D texture2D = new Texture2D(w, h);
				texture2D.LoadImage(array);
				texlist[texname] = texture2D;
			}
			else
			{
				Debug.Log("FILE is not EXISTs.");
			}
		}
		else
		{
			Debug.Log("tex is null");
		}
	}

	public Texture2D Add(string name)
	{
		if (name == null || name == string.Empty)
		{
			return null;
		}
		Texture2D texture2D;
		if (texlist.ContainsKey(name))
		{
			texture2D = (Texture2D)texlist[name];
		}
		else if (name.IndexOf("#") == 0)
		{
			string filename = Application.dataPath + "/" + name.Substring(1, name.LastIndexOf("#") - 1) + ".nzs";
			string aname = name.Substring(name.LastIndexOf("#") + 1);
			texture2D = new Texture2D(100, 100);
			texture2D.LoadImage(GZipStorage.UnPack(filename, aname));
			texlist.Add(name, texture2D);
		}
		else
		{
			texture2D = (Resources.Load("Graph/" + name, typeof(Texture2D)) as Texture2D);
			if (texture2D == null)
			{
				Debug.Log("tex is null (" + name + ")");
			}
			texlist.Add(name, texture2D);
		}
		return texture2D;
	}
}
