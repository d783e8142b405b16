/*
 * An immediate-mode drop-down that must be called on every OnGUI pass: List draws the toggle
 * button and, while open, one button per item stacked below, and keeps the chosen index between
 * calls. onChange runs only when a different item is picked, while setSelectedItemIndex changes
 * the index without it.
 */
using UnityEngine;
using System;

//ComboBox (GUISpriteManagerのST_COMBOで描画)
public class ComboBox
{
    private int selectedItemIndex;
    private bool isClickedComboButton;
    private bool enable = true;
    public Action onChange;

    //閉じた箱をボタンとして描き、開いている間は項目を並べる。選択中の項目番号を返す
    public int List(Rect rect, GUIContent buttonContent, GUIContent[] listContent, GUIStyle listStyle, GUIStyle boxStyle, GUIStyle itemStyle)
    {
        // The button is drawn even when disabled; clicks are then ignored, but a list already open
        // stays open.
        if (GUI.Button(rect, buttonContent.text) && enable)
        {
            isClickedComboButton = !isClickedComboButton;
        }
        if (isClickedComboButton)
        {
            // A rect at y 100 with height 20 and three items gives a backing box from 120 to 180
            // and items at 120, 140 and 160.
            GUI.Box(new Rect(rect.x, rect.y + rect.height, rect.width, rect.height * listContent.Length), string.Empty);
            for (int i = 0; i < listContent.Length; i++)
            {
                if (GUI.Button(new Rect(rect.x, rect.y + rect.height * (i + 1), rect.width, rect.height), listContent[i].text))
                {
                    isClickedComboButton = false;
                    if (i != selectedItemIndex)
                    {
                        selectedItemIndex = i;
                        if (onChange != null) onChange();
                    }
                }
            }
        }
        return selectedItemIndex;
    }
    public bool isBusy()
    {
        return isClickedComboButton;
    }
    public void setEnable(bool b)
    {
        enable = b;
    }
    public void setSelectedItemIndex(int i)
    {
        selectedItemIndex = i;
    }
    public int GetSelectedItemIndex()
    {
        return selectedItemIndex;
    }
}
