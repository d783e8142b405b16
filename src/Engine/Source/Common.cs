/*
 * Unrelated static helpers with no shared state, covering rectangle tests, XML round trips of
 * untyped lists, array searches, hashing and machine identification; each works only from its
 * arguments or system calls.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

//共通関数
public static class Common
{
    //Base64の文字列(len が4の倍数なら len 文字、デコードで len*3/4 バイト)
    public static string getRandomString(int len)
    {
        // len 8 gives 6 random bytes and 8 characters, but len 6 gives 4 bytes, which encode with
        // padding to 8 characters, so the length matches only for multiples of 4.
        byte[] b = new byte[len * 3 / 4];
        new System.Random().NextBytes(b);
        return Convert.ToBase64String(b);
    }
    public static void Swap(ref int a, ref int b)
    {
        int t = a;
        a = b;
        b = t;
    }
    public static bool OverlapRect(Rect a, Rect b)
    {
        // Edges are exclusive, so rectangles that only touch do not overlap.
        return a.x < b.x + b.width && b.x < a.x + a.width && a.y < b.y + b.height && b.y < a.y + a.height;
    }
    public static bool PointInRect(int x, int y, Rect r)
    {
        // The left and top edges are inside, the right and bottom edges outside.
        return r.x <= x && x < r.x + r.width && r.y <= y && y < r.y + r.height;
    }
    public static string Right(string s, int len)
    {
        // A len greater than the string's length throws ArgumentOutOfRangeException.
        return s.Substring(s.Length - len);
    }
    //ArrayList(中身はT)をXML文字列に
    public static string SeriarizeArray<T>(ArrayList list)
    {
        StringWriter sw = new StringWriter();
        // ToArray throws InvalidCastException if any element is not a T.
        new XmlSerializer(typeof(T[])).Serialize(sw, list.ToArray(typeof(T)));
        return sw.ToString();
    }
    public static ArrayList DeseriarizeArray<T>(string s)
    {
        return new ArrayList((T[])new XmlSerializer(typeof(T[])).Deserialize(new StringReader(s)));
    }
    //x = 最小値の添字, y = 最小値 (exclude の値は除く、無ければ x = -1)
    public static Pair Min(int[] a, int exclude)
    {
        // Starting from int.MaxValue with a strict comparison, the first of equal minima wins and
        // an array holding only int.MaxValue gives -1; {5, 2, 2} excluding 5 gives (1, 2).
        Pair p = new Pair(-1, int.MaxValue);
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] != exclude && a[i] < p.y) p = new Pair(i, a[i]);
        }
        return p;
    }
    public static Pair Max(int[] a, int exclude)
    {
        Pair p = new Pair(-1, int.MinValue);
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] != exclude && a[i] > p.y) p = new Pair(i, a[i]);
        }
        return p;
    }
    public static string encodeSHA1(string s)
    {
        SHA1 sha1 = new SHA1Managed();
        byte[] digestValue = sha1.ComputeHash(Encoding.UTF8.GetBytes(s));

        StringBuilder hex = new StringBuilder();
        foreach (byte x in digestValue)
            hex.Append(x.ToString("x2"));

        return hex.ToString();
    }
    //ループバック以外で最初に見つかったネットワークカードのMACアドレス
    public static string getMACAdress()
    {
        foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
        {
            // Interfaces with an empty physical address are skipped too, and with none left the
            // result is empty.
            if (n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().ToString() != string.Empty)
                return n.GetPhysicalAddress().ToString();
        }
        return string.Empty;
    }
}
