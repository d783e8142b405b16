using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ScriptCtrl
{
    // define members
    public GameManager gameMgr = null;
	/// <summary>
	/// Keys are "label|NNNNNN" plus an optional dialogue tag. The list stays sorted by key and
	/// globalLine indexes that order, so labels run in key order rather than file order, and flow
	/// falls from one label into the next.
	/// </summary>
	SortedList scrData = new SortedList();
	Hashtable scrFunc = new Hashtable();
	string nowLabel = "main";
	int localLine = 0;
	public int globalLine = 0;
	string addLabel = string.Empty;
	char[] delimit = new char[]{' ', '\t'};


	// load scenario file and registering function of all sentences.
    public void Init()
    {
		// add script function
		addFunc("if", new ScriptFunc(sfIf));
		addFunc("then", new ScriptFunc(sfThen));
		addFunc("else", new ScriptFunc(sfElse));
		addFunc("endif", new ScriptFunc(sfEndif));
		addFunc("goto", new ScriptFunc(sfGoto));
		addFunc("gosub", new ScriptFunc(sfGosub));
		addFunc("return", new ScriptFunc(sfReturn));
		addFunc("set", new ScriptFunc(sfSet));
		addFunc("switch", new ScriptFunc(sfSwitch));
		addFunc("endswitch", new ScriptFunc(sfEndswitch));
		addFunc("case", new ScriptFunc(sfCase));
		addFunc("endcase", new ScriptFunc(sfEndcase));
		addFunc("exit", new ScriptFunc(sfExit));
    }

    /// <summary>
    /// Clear regusterd all script, and initialize stacks.
    /// </summary>
	public void Clear()
	{
        // Clear script.
		scrData = new SortedList();

        // initialize stacks.
        ((TOHORATEGY)gameMgr).valueTable = new Hashtable();
        ((TOHORATEGY)gameMgr).SubStack = new Stack();
        ((TOHORATEGY)gameMgr).SwitchStack = new Stack();

        // Get ready to return to method "main" on Script.
        nowLabel = "main";
        addLabel = string.Empty;
        localLine = 0;
        globalLine = 0;
    }

    /// <summary>
    /// script execution...
    /// </summary>
	public bool isInScript(){
		return globalLine < scrData.Count;
	}

    /// <summary>
    /// Check, Is the label an execution candidate?
    /// </summary>
	public bool isJumpable(string lbl){
		return scrData.ContainsKey((lbl + "|000000").ToLower());
	}

    public string getParentheticstring(string s, char start, char end)
    {
        int a = s.IndexOf(start);
        // Substring throws if the end character is missing or comes before the start; "[abc]"
        // yields "abc".
        int b = s.IndexOf(end);
        return s.Substring(a + 1, b - (a + 1));
    }

    // registering script for internal data and adding it.
    // adjust number of line and setup addLabel.
    public void Add(string s)
    {
        s = s.TrimStart();
        string[] words = s.Split(delimit);

        // search for label.
        switch (words[0].ToLower())
        {
            case "include":
                break;
            case "label":
                // Lines before any label belong to "main". Repeating a label restarts its
                // numbering and overwrites earlier lines with the same key.
                nowLabel = words[1].ToLower();
                localLine = 0;
                break;
        }

        // dialogue enterring mode.
        addLabel = string.Empty;
        if (words[0].IndexOf('[') == 0)
        {
            addLabel = getParentheticstring(words[0], '[', ']');
        }

        // create script ID from label and line number;
        string ID = nowLabel + "|" + localLine.ToString("D6") + addLabel;
        // The trailing space lets a bare keyword such as "endif" pass the keyword-plus-space test
        // in process.
        scrData[ID] = (s + " "); // add space at end of line to avoid error.

        // count up every line, so that lines keep the order of the file.
        localLine++;
    }

    /// <summary>
    /// Check, Is this number?
    /// </summary>
    public static bool IsNumeric(string stTarget)
    {
        double dNum;
        return double.TryParse(
            stTarget,
            System.Globalization.NumberStyles.Any,
            null,
            out dNum);
    }

    /// <summary>
    /// 値を取る。
    /// </summary>
    public string getValue(string ValueName)
    {
        string V = ValueName.Trim();
        string ret = string.Empty;
        // Numbers pass through as written; otherwise the lowercased name is looked up, and an
        // unknown name gives an empty string.
        if (IsNumeric(V))
        {
            ret = V;
        }
        else if (((TOHORATEGY)gameMgr).valueTable.ContainsKey(V.ToLower()))
        {
            ret = (string)((TOHORATEGY)gameMgr).valueTable[V.ToLower()];
        }

        return ret;
    }

    /// <summary>
    /// 値を保存する。
    /// </summary>
    public void setValue(string ValueName, string Value)
    {
        string V = ValueName.Trim();
        ((TOHORATEGY)gameMgr).valueTable[V.ToLower()] = Value;
    }

    /// <summary>
    /// Execution of conditional expressions.
    /// </summary>
    public bool execEvaluation(string l, string r, eEquMode equ)
    {
		bool result = false;
		// Only the right side is resolved here; for LET the left side stays a name. An empty side
		// makes every mode false.
		r = getValue(r);
        if ((l.Length > 0) && (r.Length > 0))
        {
			switch (equ) {
			case eEquMode.EQ:
				l = getValue(l);
				if ((l.Length > 0) && (double.Parse(l) == double.Parse(r))) {
					result = true;
				}
				break;
			case eEquMode.NOT_EQ:
				l = getValue(l);
				if ((l.Length > 0) && (double.Parse(l) != double.Parse(r))) {
					result = true;
				}
				break;
			case eEquMode.EQ_LARGE:
				l = getValue(l);
				if ((l.Length > 0) && (double.Parse(l) >= double.Parse(r))) {
					result = true;
				}
				break;
			case eEquMode.EQ_SMALL:
				l = getValue(l);
				if ((l.Length > 0) && (double.Parse(l) <= double.Parse(r))) {
					result = true;
				}
				break;
			case eEquMode.LET:
				// A numeric left side is never assigned. "set a = b" copies b's current value, and
				// nothing is stored if b is unknown.
				if (!IsNumeric(l)) {
					setValue(l, r);
					result = true;
				}
				break;
			case eEquMode.SMALL:
				l = getValue(l);
				if ((l.Length > 0) && (double.Parse(l) < double.Parse(r))) {
					result = true;
				}
				break;
			case eEquMode.LARGE:
				l = getValue(l);
				if ((l.Length > 0) && (double.Parse(l) > double.Parse(r))) {
					result = true;
				}
				break;
			}
        }
        return result;
    }

    /// <summary>
    /// Evaluate of conditional expressions.
    /// </summary>
    public bool evalEquation(string equ)
    {
        bool result = true; // true:defult , false:if destroyed.

        // convert mark.
        string[] converter = new string[] { "(", ")", "==", "!=", "<=", ">=" };
        for (int i = 0; i < converter.Length; i++)
        {
            equ = equ.Replace(converter[i], " $" + i.ToString("D2") + " ");
        }

        // convert mark2.
        string[] converter2 = new string[] { "=", "<", ">" };
        for (int i = 0; i < converter2.Length; i++)
        {
            equ = equ.Replace(converter2[i], " $" + (50 + i).ToString("D2") + " ");
        }


        // e.g. "(a == 1)(b > 2)" becomes "$00 a $02 1 $01 $00 b $52 2 $01"; every comparison must
        // hold.
        string[] tokens = equ.Split(delimit);
        string LeftWord = string.Empty;
        string RightWord = string.Empty;
        eEquMode Equ = eEquMode.START;

        // Sentence analysis
        for (int i = 0; i < tokens.Length; i++)
        {
            if (tokens[i].Length == 0)
            {
                continue;
            }
            switch (tokens[i])
            {
                case "$00": // (
                    Equ = eEquMode.START;
                    break;
                case "$01": // )
                    result &= execEvaluation(LeftWord, RightWord, Equ);
                    Equ = eEquMode.END;
                    break;
                case "$02": // ==
                    Equ = eEquMode.EQ;
                    break;
                case "$03": // !=
                    Equ = eEquMode.NOT_EQ;
                    break;
                case "$04": // <=
                    Equ = eEquMode.EQ_SMALL;
                    break;
                case "$05": // >=
                    Equ = eEquMode.EQ_LARGE;
                    break;
                case "$50": // =
                    Equ = eEquMode.LET;
                    break;
                case "$51": // <
                    Equ = eEquMode.SMALL;
                    break;
                case "$52": // >
                    Equ = eEquMode.LARGE;
                    break;
                default:
                    // Each word before an operator replaces LeftWord, and each word after it
                    // replaces RightWord, so a trailing word such as "then" becomes the right
                    // operand.
                    if (Equ == eEquMode.START)
                    {
                        LeftWord = tokens[i];
                    }
                    else
                    {
                        RightWord = tokens[i];
                    }
                    break;

            }
        }

        // if Evaluation is not closing...
        if (Equ != eEquMode.END)
        {
            result &= execEvaluation(LeftWord, RightWord, Equ);
        }

        return result;
    }


    /// <summary>
    /// Add the script function to 'Hashtable'
    /// </summary>
    public void addFunc(string funcName, ScriptFunc func)
    {
        scrFunc[funcName.ToLower()] = func;
    }


    /// <summary>
    /// get script 1 line and execute
    /// </summary>
    /// <returns></returns>
    public bool process()
    {
        bool result = false;
        string script = (string)scrData.GetByIndex(globalLine);
        // Advanced before the call, so gosub saves the following line and goto can overwrite it.
        globalLine++;

        // remove space for head of a script line.
        script = script.TrimStart();
        script = script.ToLower();

        // search function.
        foreach (string ScriptKey in scrFunc.Keys)
        {
            // Only a first word followed by a space selects a function, so at most one key
            // matches. Label, dialogue and blank lines match none and are passed over.
            if (script.IndexOf(ScriptKey + " ") == 0) // -1 include " * "
            {
                Debug.Log("SCR : " + script);

                // get script function from global defined hash. 
                ScriptFunc func = (ScriptFunc)scrFunc[ScriptKey];

                // call script function. return paramater pass to new function.
                result = func(script.Substring(script.IndexOf(" ") + 1));
                break;
            }
        }
        return result;
    }


    /// ジャンプする。
    public void GlobalJump(int line)
    {
        globalLine = line;
    }


    public bool execute()
    {
        // scenario is executing.
        while (isInScript())
        {
            // execute and if it was instructed to wait for a click...
            if (process())
            {
                break;
            }
        }
        // exit returns true but also moves to the end, so this is false after it.
        return isInScript();
    }


    /// <summary>
    /// ラベルにジャンプする。
    /// </summary>
    public void Jump(string label)
    {
        sfGoto(label);
    }

    /// <summary>
    /// Read the scenario file and registered line by line.
    /// The line is 2 formats.
    /// word 2 1 3 (ex. "set A 2", "if num = 3");
    /// [dialogue] (ex. [地の文] John : Hello everybody!)
    /// </summary>
    public void loadScenario(string fname)
    {
        // load and deploy the scenario file.
        TextAsset script = (TextAsset)Resources.Load("Scn/" + fname);
		// Nothing is cleared here, so lines are added to any script already loaded and nowLabel
		// carries over.
		string[] lines = (script.text.Replace("\r\n","\n").Split('\n'));
        foreach (string line in lines)
        {
            this.Add(line);
        }
        // start from label "main".
        Jump("main");
    }

    /// <summary>
    /// スクリプトは引数で始まる。
    /// つまり sf のはじまりは引数の中身からである。
    /// </summary>
    /// <param name="argv"></param>
    /// <returns></returns>
    bool sfIf(string argv)
    {
        // 演算が一つでも失敗すると、endifまで飛ばす。
        if (!evalEquation(argv))
        {
            // On false, execution resumes after the matching else, or after endif if there is
            // none. On true, reaching else jumps on to endif.
            skipParagraph("else");
        }
        return false;
    }

    bool sfThen(string argv)
    {
        return false;
    }

    bool sfElse(string argv)
    {
        skipParagraph("endif");
        return false;
    }

    bool sfEndif(string argv)
    {
        return false;
    }

    bool sfGoto(string argv)
    {
        string label = argv.Trim() + "|000000";
        globalLine = scrData.IndexOfKey(label.ToLower());
        if (globalLine < 0) globalLine = scrData.Count; // no such label: go the last line.
        return false;
    }

    bool sfGosub(string argv)
    {
        ((TOHORATEGY)gameMgr).SubStack.Push(globalLine);

        string label = argv.Trim() + "|000000";
        globalLine = scrData.IndexOfKey(label.ToLower());
        if (globalLine < 0) globalLine = scrData.Count; // no such label: go the last line.
        return false;
    }

    bool sfReturn(string argv)
    {
        // Throws InvalidOperationException when no gosub is pending.
        globalLine = (int)((TOHORATEGY)gameMgr).SubStack.Pop();
        return false;
    }

    bool sfSet(string argv)
    {
        evalEquation(argv);
        return false;
    }

    bool sfSwitch(string argv)
    {
        // push argv.
        ((TOHORATEGY)gameMgr).SwitchStack.Push(getValue(argv));
        return false;
    }

    bool sfEndswitch(string argv)
    {
        //pop argv.
        ((TOHORATEGY)gameMgr).SwitchStack.Pop();
        return false;
    }

    bool sfCase(string argv)
    {
        argv = getValue(argv);
        //comp peek and argv..
        string l = (string)((TOHORATEGY)gameMgr).SwitchStack.Peek();
        // Resolved values are compared as strings, so "1" and "1.0" differ. Later cases are still
        // tested after a match, and there is no default.
        if (l != argv)
        {
            skipParagraph("endcase");
        }
        return false;
    }

    bool sfEndcase(string argv)
    {
        return false;
    }

    bool sfExit(string argv)
    {
        globalLine = scrData.Count; // Go the last line.
        return true;
    }

    /// <summary>
    /// skip Paragraph from word until anyone term is found.
    /// </summary>
    void skipParagraph(string word)
    {
        // skip if*/endif until "endif" or "else"
        while (isInScript())
        {
            string line = (string)scrData.GetByIndex(globalLine);
            globalLine++;
            // 先頭の半角空白は削除。
            line = line.TrimStart().ToLower();

            // endif / switch（else?）になったら終了。
            if (line.IndexOf(word) == 0)
            {
                break;
            }
            if (line.IndexOf("endif") == 0 && word == "else")
            {
                break;
            }

            // if start...
            if (line.IndexOf("if") == 0)
            {
                // recursion.
                skipParagraph("endif");
            }
            if (line.IndexOf("switch") == 0)
            {
                skipParagraph("endswitch");
            }
        }
    }
}
