/*
 * Holds one letter of message text with its color and an attribute byte.
 */
using UnityEngine;

[System.Serializable]
public class MessageText
{
	public byte attr;

	public string letter = string.Empty;

	public Color color = Color.white;
}
