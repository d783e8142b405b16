/*
 * Caches textures by name in `texlist`. `Add` fills the cache on first request, from Resources
 * under "Graph/" or from a "#pack#entry" archive name. The Reload methods replace an entry only if
 * its name is already cached, so sprites that fetch by name pick up the new image.
 */
using System.IO;
using System.Collections;
using UnityEngine;

public class TextureCtrl
{
	public Hashtable texlist = new Hashtable();

	public TextureCtrl()
	{
	}

	/// <summary>
	/// Replaces a cached entry with a Resources texture; uncached names are only logged.
	/// </summary>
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
			// LoadImage resizes the texture to the image, so the 100x100 start size is only a
			// placeholder.
			Texture2D value = new Texture2D(100, 100);
			value.LoadImage(GZipStorage.UnPack(aname, filename));
			texlist.Add(texname, value);
		}
		else
		{
			Debug.Log("tex is null @ " + texname);
		}
	}

	/// <summary>
	/// Loads image bytes from a file path into an existing cache entry. Both a missing file and an
	/// uncached name are only logged.
	/// </summary>
	public void ReloadEx(string texname, string filename, int w, int h)
	{
		if (texlist.ContainsKey(texname))
		{
			if (File.Exists(filename))
			{
				FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
				int count = (int)fileStream.Length;
				byte[] data = new byte[count];
				fileStream.Read(data, 0, count);
				fileStream.Close();
				Texture2D tex = new Texture2D(w, h);
				tex.LoadImage(data);
				texlist[texname] = tex;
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
		Texture2D tex;
		if (texlist.ContainsKey(name))
		{
			tex = (Texture2D)texlist[name];
		}
		else if (name.IndexOf("#") == 0)
		{
			string filename = Application.dataPath + "/" + name.Substring(1, name.LastIndexOf("#") - 1) + ".nzs";
			string aname = name.Substring(name.LastIndexOf("#") + 1);
			tex = new Texture2D(100, 100);
			tex.LoadImage(GZipStorage.UnPack(filename, aname));
			texlist.Add(name, tex);
		}
		else
		{
			tex = (Resources.Load("Graph/" + name, typeof(Texture2D)) as Texture2D);
			if (tex == null)
			{
				Debug.Log("tex is null (" + name + ")");
			}
			// A failed Resources.Load still caches null under this name, and later Add calls for
			// it return that null.
			texlist.Add(name, tex);
		}
		return tex;
	}
}
