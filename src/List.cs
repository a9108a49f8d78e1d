using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace WELDEREN
{
    /// <summary>
    /// Filterable, pageable list of entries. MyList holds every loaded entry, MyGroupList holds
    /// those matching MyGroup, and MyFavourites holds those marked as favourites. ListEntry is a
    /// value type, so each ArrayList keeps its own boxed copy. A change must be written back into
    /// every list that should see it.
    /// </summary>
    public class List
    {
        public ArrayList MyList;
        public ArrayList MyGroupList;
        public ArrayList MyFavourites;
        public string MyFileName = "";
        /// <summary>
        /// Index into MyGroupList, not MyList. -1 means nothing is selected.
        /// </summary>
        public int ActualSelected = -1;
        /// <summary>
        /// Offset of the first visible row in MyGroupList. Every per-row getter adds it to its
        /// AIndex, so AIndex is relative to the current page.
        /// </summary>
        public int ListIndex;
        public string MyGroup = "[ALL]";
        public Global MyGlobal;
        public string MyListName;
        /// <summary>
        /// When this is 0, a changed dynamic name also adds the text before its first '.' as a
        /// group.
        /// </summary>
        public int MyListValue;

        public List(Global AGlobal, string AListName, int AListValue)
        {
            MyListName = AListName;
            MyListValue = AListValue;
            MyGlobal = AGlobal;
            MyList = new ArrayList();
            MyGroupList = new ArrayList();
            MyFavourites = new ArrayList();
        }

        public void Reset()
        {
            ListIndex = 0;
        }

        /// <summary>
        /// Moves forward by one page. Passing the end wraps to the first page rather than clamping.
        /// </summary>
        public void Next(int ADistance)
        {
            ListIndex = ListIndex + ADistance;
            if (ListIndex >= MyGroupList.Count)
                ListIndex = 0;
        }

        /// <summary>
        /// Moves back by one page. Going below zero jumps to the last page start. Example: 23
        /// entries with a distance of 10 give (23 - 1) / 10 * 10 = 20.
        /// </summary>
        public void Prev(int ADistance)
        {
            ListIndex = ListIndex - ADistance;
            if (ListIndex < 0)
                ListIndex = (MyGroupList.Count - 1) / ADistance * ADistance;
        }

        /// <summary>
        /// The brackets are added here, so callers pass the bare group name or the comma list. The
        /// visible list is rebuilt at once.
        /// </summary>
        public void setGroup(string AGroup)
        {
            MyGroup = "[" + AGroup + "]";
            generateGroups();
        }

        /// <summary>
        /// Raises the priority of the touched row in both copies. MyList is reached through Index,
        /// which is valid only since the last generateGroups. An out-of-range row clears the
        /// selection.
        /// </summary>
        public void Touch(int AIndex)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
            {
                ListEntry AListEntry = (ListEntry)MyGroupList[AIndex];
                AListEntry.Wertigkeit = AListEntry.Wertigkeit + 1;
                int MyIndex = AListEntry.Index;
                // Write-back is required because the entry was unboxed as a copy.
                MyGroupList[AIndex] = AListEntry;
                AListEntry = (ListEntry)MyList[MyIndex];
                AListEntry.Wertigkeit = AListEntry.Wertigkeit + 1;
                MyList[MyIndex] = AListEntry;
                ActualSelected = AIndex;
            }
            else
                ActualSelected = -1;
        }

        public string getActualName()
        {
            if ((ActualSelected >= 0) && (ActualSelected < MyGroupList.Count))
                return ((ListEntry)MyGroupList[ActualSelected]).Name;
            return "";
        }

        /// <summary>
        /// Returns the display names of the current group, sorted and joined with ';'. Names
        /// starting with '@' are evaluated as expressions on every call. Entries with an empty name
        /// are left out.
        /// </summary>
        public string getNameList()
        {
            List<string> NewList = new List<string>();
            for (int i = 0; i < MyGroupList.Count; i++)
            {
                ListEntry MyListEntry = (ListEntry)MyGroupList[i];
                if (MyGlobal.IsNotEmpty(MyListEntry.Name))
                {
                    if (MyListEntry.Name.StartsWith("@"))
                    {
                        string Result = "";
                        double FResult = 0;
                        Expression MyExpression = new Expression(MyGlobal, null);
                        MyExpression.EvalExpression(0, MyListEntry.Name.Substring(1, MyListEntry.Name.Length - 1), ref FResult, ref Result);
                        NewList.Add(Result);
                    }
                    else
                        NewList.Add(MyListEntry.Name);
                }
            }
            NewList.Sort();
            string rc = "";
            for (int i = 0; i < NewList.Count; i++)
            {
                if (rc != "") rc += ";";
                rc += (string)NewList[i];
            }
            NewList = null;
            return rc;
        }

        /// <summary>
        /// Returns the row's display name. An '@' name is evaluated on every call.
        /// </summary>
        public string getName(int AIndex)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
            {
                ListEntry MyListEntry = (ListEntry)MyGroupList[AIndex];
                if (MyGlobal.IsNotEmpty(MyListEntry.Name))
                {
                    if (MyListEntry.Name.StartsWith("@"))
                    {
                        string Result = "";
                        double FResult = 0;
                        Expression MyExpression = new Expression(MyGlobal, null);
                        MyExpression.EvalExpression(0, MyListEntry.Name.Substring(1, MyListEntry.Name.Length - 1), ref FResult, ref Result);
                        // Only a non-empty result that differs from the cached one triggers an
                        // update. An unchanged or empty result returns without touching the lists.
                        if ((Result != MyListEntry.DynamicName) && (MyGlobal.IsNotEmpty(Result)))
                        {
                            ListEntry MyP = (ListEntry)MyList[MyListEntry.Index];
                            if (MyListValue == 0)
                            {
                                // The group is the prefix before the first '.'. A result without a
                                // '.' uses the whole text as the group.
                                string[] Gr = Result.Split(new char[] { '.' });
                                if (Gr.Length >= 1)
                                {
                                    if (MyListEntry.Groups.IndexOf("[ALL]") < 0)
                                        MyListEntry.Groups += "[ALL]";
                                    if (MyListEntry.Groups.IndexOf("[" + Gr[0] + "]") < 0)
                                        MyListEntry.Groups += "[" + Gr[0] + "]";
                                    if (MyP.Groups.IndexOf("[ALL]") < 0)
                                        MyP.Groups += "[ALL]";
                                    if (MyP.Groups.IndexOf("[" + Gr[0] + "]") < 0)
                                        MyP.Groups += "[" + Gr[0] + "]";
                                }
                            }
                            MyListEntry.DynamicName = Result;
                            MyListEntry.SortName = Result;
                            MyGroupList[AIndex] = MyListEntry;
                            MyP.SortName = Result;
                            MyP.DynamicName = Result;
                            MyList[MyListEntry.Index] = MyP;
                            // Re-sorting rebuilds MyGroupList, so AIndex may point to a different
                            // entry once this call returns.
                            resortDynamicList();
                        }
                        return Result;
                    }
                    else
                        return MyListEntry.Name;
                }
                return MyListEntry.Name;
            }
            return "";
        }

        /// <summary>
        /// Evaluates the row's command with NewValue bound to "&lt;NAT&gt;". The value must be set
        /// before evaluation so the expression can read it.
        /// </summary>
        public void doCommand(int AIndex, double NewValue)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
            {
                ListEntry MyListEntry = (ListEntry)MyGroupList[AIndex];
                if (MyGlobal.IsNotEmpty(MyListEntry.Command))
                {
                    if (MyListEntry.Command.StartsWith("@"))
                    {
                        string Result = "";
                        double FResult = 0;
                        Expression MyExpression = new Expression(MyGlobal, null);
                        MyExpression.SetValue(NewValue, "<NAT>");
                        MyExpression.EvalExpression(0, MyListEntry.Command.Substring(1, MyListEntry.Command.Length - 1), ref FResult, ref Result);
                    }
                }
            }
        }

        public string getImageName(int AIndex)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
                return ((ListEntry)MyGroupList[AIndex]).ImgName;
            return "";
        }

        /// <summary>
        /// Returns 1 if the page-relative row exists, otherwise 0.
        /// </summary>
        public int getVisible(int AIndex)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count)) 
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Favourite indexes are absolute. Unlike group rows, they do not use ListIndex.
        /// </summary>
        public int getFavVisible(int AIndex)
        {
            if ((AIndex >= 0) && (AIndex < MyFavourites.Count)) 
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Returns the absolute index in MyGroupList of the first exact name match, or -1. As a
        /// side effect, a match resets paging to the first page.
        /// </summary>
        public int searchIndex(string AName)
        {
            for (int MyIndex = 0; MyIndex < MyGroupList.Count; MyIndex++)
                if (((ListEntry)MyGroupList[MyIndex]).Name == AName)
                {
                    ListIndex = 0;
                    return MyIndex;
                }
            return -1;
        }

        public string getAttribute(int AIndex)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
                return ((ListEntry)MyGroupList[AIndex]).Attribut;
            return "";
        }

        public string getCommand(int AIndex)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
                return ((ListEntry)MyGroupList[AIndex]).Command;
            return "";
        }

        /// <summary>
        /// Re-evaluates every '@' name in MyList and updates groups and sort names for changed,
        /// non-empty results. It sorts and regroups only once, and only if something changed.
        /// </summary>
        public void recalcList()
        {
            bool Diff = false;
            for (int i = 0; i < MyList.Count; i++)
            {
                ListEntry MyP = (ListEntry)MyList[i];
                if (MyGlobal.IsNotEmpty(MyP.Name))
                {
                    if (MyP.Name.StartsWith("@"))
                    {
                        string Result = "";
                        double FResult = 0;
                        Expression MyExpression = new Expression(MyGlobal, null);
                        MyExpression.EvalExpression(0, MyP.Name.Substring(1, MyP.Name.Length - 1), ref FResult, ref Result);
                        if ((Result != MyP.DynamicName) && (MyGlobal.IsNotEmpty(Result)))
                        {
                            if (MyListValue == 0)
                            {
                                string[] Gr = Result.Split(new char[] { '.' });
                                if (Gr.Length >= 1)
                                {
                                    if (MyP.Groups.IndexOf("[ALL]") < 0)
                                        MyP.Groups += "[ALL]";
                                    if (MyP.Groups.IndexOf("[" + Gr[0] + "]") < 0)
                                        MyP.Groups += "[" + Gr[0] + "]";
                                }
                            }
                            MyP.SortName = Result;
                            MyP.DynamicName = Result;
                            Diff = true;
                            MyList[i] = MyP;
                        }
                    }
                }
            }
            if (Diff)
                resortDynamicList();
        }

        /// <summary>
        /// For '@' texts, the expression result is returned and not stored in the entry. Plain
        /// values return ParamA, which is 0 when the file value was not numeric.
        /// </summary>
        public double getParamA(int AIndex)
        {
            bool Diff = false;
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
            {
                ListEntry MyP = (ListEntry)MyGroupList[AIndex];
                if (MyGlobal.IsNotEmpty(MyP.ParamAText))
                {
                    if (MyP.ParamAText.StartsWith("@"))
                    {
                        string Result = "";
                        double FResult = 0;
                        Expression MyExpression = new Expression(MyGlobal, null);
                        MyExpression.EvalExpression(0, MyP.ParamAText.Substring(1, MyP.ParamAText.Length - 1), ref FResult, ref Result);
                        if (MyP.ParamAOld != MyP.ParamA) Diff = true;
                        MyP.ParamAOld = MyP.ParamA;
                        if (Diff) 
                            resortDynamicList();
                        return FResult;
                    }
                    else
                        return MyP.ParamA;
                }
                return MyP.ParamA;
            }
            return 0;
        }

        public double getParamB(int AIndex)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
                return ((ListEntry)MyGroupList[AIndex]).ParamB;
            return 0;
        }

        public double getParamC(int AIndex)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
                return ((ListEntry)MyGroupList[AIndex]).ParamC;
            return 0;
        }

        public double getParamD(int AIndex)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
                return ((ListEntry)MyGroupList[AIndex]).ParamD;
            return 0;
        }

        /// <summary>
        /// This getter and the following Text getters evaluate '@' texts on every call. Any other
        /// text is returned as stored.
        /// </summary>
        public string getTextA(int AIndex)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
            {
                ListEntry MyP = (ListEntry)MyGroupList[AIndex];
                if (MyGlobal.IsNotEmpty(MyP.TextA))
                {
                    if (MyP.TextA.StartsWith("@"))
                    {
                        string Result = "";
                        double FResult = 0;
                        Expression MyExpression = new Expression(MyGlobal, null);
                        MyExpression.EvalExpression(0, MyP.TextA.Substring(1, MyP.TextA.Length - 1), ref FResult, ref Result);
                        return Result;
                    }
                    else
                        return MyP.TextA;
                }
                return MyP.TextA;
            }
            return "";
        }

        public string getTextB(int AIndex)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
            {
                ListEntry MyP = (ListEntry)MyGroupList[AIndex];
                if (MyGlobal.IsNotEmpty(MyP.TextB))
                {
                    if (MyP.TextB.StartsWith("@"))
                    {
                        string Result = "";
                        double FResult = 0;
                        Expression MyExpression = new Expression(MyGlobal, null);
                        MyExpression.EvalExpression(0, MyP.TextB.Substring(1, MyP.TextB.Length - 1), ref FResult, ref Result);
                        return Result;
                    }
                    else
                        return MyP.TextB;
                }
                return MyP.TextB;
            }
            return "";
        }

        public string getTextC(int AIndex)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
            {
                ListEntry MyP = (ListEntry)MyGroupList[AIndex];
                if (MyGlobal.IsNotEmpty(MyP.TextC))
                {
                    if (MyP.TextC.StartsWith("@"))
                    {
                        string Result = "";
                        double FResult = 0;
                        Expression MyExpression = new Expression(MyGlobal, null);
                        MyExpression.EvalExpression(0, MyP.TextC.Substring(1, MyP.TextC.Length - 1), ref FResult, ref Result);
                        return Result;
                    }
                    else
                        return MyP.TextC;
                }
                return MyP.TextC;
            }
            return "";
        }

        public string getTextD(int AIndex)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
            {
                ListEntry MyP = (ListEntry)MyGroupList[AIndex];
                if (MyGlobal.IsNotEmpty(MyP.TextD))
                {
                    if (MyP.TextD.StartsWith("@"))
                    {
                        string Result = "";
                        double FResult = 0;
                        Expression MyExpression = new Expression(MyGlobal, null);
                        MyExpression.EvalExpression(0, MyP.TextD.Substring(1, MyP.TextD.Length - 1), ref FResult, ref Result);
                        return Result;
                    }
                    else
                        return MyP.TextD;
                }
                return MyP.TextD;
            }
            return "";
        }

        public string getFavName(int AIndex)
        {
            if ((AIndex >= 0) && (AIndex < MyFavourites.Count))
                return ((ListEntry)MyFavourites[AIndex]).Name;
            return "";
        }

        public string getFavImageName(int AIndex)
        {
            if ((AIndex >= 0) && (AIndex < MyFavourites.Count))
                return ((ListEntry)MyFavourites[AIndex]).ImgName;
            return "";
        }

        public double getFavParamA(int AIndex)
        {
            if ((AIndex >= 0) && (AIndex < MyFavourites.Count))
                return ((ListEntry)MyFavourites[AIndex]).ParamA;
            return 0;
        }

        public double getFavParamB(int AIndex)
        {
            if ((AIndex >= 0) && (AIndex < MyFavourites.Count))
                return ((ListEntry)MyFavourites[AIndex]).ParamB;
            return 0;
        }

        public double getFavParamC(int AIndex)
        {
            if ((AIndex >= 0) && (AIndex < MyFavourites.Count))
                return ((ListEntry)MyFavourites[AIndex]).ParamC;
            return 0;
        }

        public double getFavParamD(int AIndex)
        {
            if ((AIndex >= 0) && (AIndex < MyFavourites.Count))
                return ((ListEntry)MyFavourites[AIndex]).ParamD;
            return 0;
        }

        public string getFavAttribute(int AIndex)
        {
            if ((AIndex >= 0) && (AIndex < MyFavourites.Count))
                return ((ListEntry)MyFavourites[AIndex]).Attribut;
            return "";
        }

        public string getFavCommand(int AIndex)
        {
            if ((AIndex >= 0) && (AIndex < MyFavourites.Count))
                return ((ListEntry)MyFavourites[AIndex]).Command;
            return "";
        }

        /// <summary>
        /// Sets the flag in both the group copy and the MyList copy. MyFavourites is rebuilt only
        /// by generateFavourites.
        /// </summary>
        public void setFavourite(int AIndex, bool AOnOff)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
            {
                ListEntry AListEntry = (ListEntry)MyGroupList[AIndex];
                int MyIndex = AListEntry.Index;
                AListEntry.Favorit = AOnOff;
                MyGroupList[AIndex] = AListEntry;
                AListEntry = (ListEntry)MyList[MyIndex];
                AListEntry.Favorit = AOnOff;
                MyList[MyIndex] = AListEntry;
            }
        }

        public bool getFavourite(int AIndex)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
                return ((ListEntry)MyGroupList[AIndex]).Favorit;
            return false;
        }

        public string getActualImageName()
        {
            if ((ActualSelected >= 0) && (ActualSelected < MyGroupList.Count))
                return ((ListEntry)MyGroupList[ActualSelected]).ImgName;
            return "";
        }

        /// <summary>
        /// Hands out the entry's image reference. Out of range yields null.
        /// </summary>
        public void getImage(int AIndex, ref System.Drawing.Image AImg)
        {
            AIndex = AIndex + ListIndex;
            if ((AIndex >= 0) && (AIndex < MyGroupList.Count))
            {
                ListEntry TempEntry = (ListEntry)MyGroupList[AIndex];
                AImg = TempEntry.Img;
            }
            else 
                AImg = null;
        }

        public void getFavImage(int AIndex, ref System.Drawing.Image AImg)
        {
            if ((AIndex >= 0) && (AIndex < MyFavourites.Count))
            {
                ListEntry TempEntry = (ListEntry)MyFavourites[AIndex];
                AImg = TempEntry.Img;
            }
            else 
                AImg = null;
        }

        /// <summary>
        /// Saves to the file last loaded, then rebuilds the favourites from the saved flags.
        /// </summary>
        public void saveToFile()
        {
            saveToFile(MyFileName);
            generateFavourites();
        }

        /// <summary>
        /// The file is deleted and then written in append mode, one block of key lines per entry.
        /// Any I/O error is silently ignored, so a failure after the delete leaves no file. Numbers
        /// use the current culture.
        /// </summary>
        public void saveToFile(string AFileName)
        {
            try
            {
                File.Delete(AFileName);
                StreamWriter MyWrite = new StreamWriter(AFileName, true);
                for (int MyIndex = 0; MyIndex < MyList.Count; MyIndex++)
                {
                    ListEntry MyEntry = (ListEntry)MyList[MyIndex];
                    MyWrite.WriteLine("NAME=" + MyEntry.Name.Replace("\n", "\\n"));
                    MyWrite.WriteLine("SORTNAME=" + MyEntry.SortName.Replace("\n", "\\n"));
                    MyWrite.WriteLine("ATTRIBUTE=" + MyEntry.Attribut);
                    MyWrite.WriteLine("CMD=" + MyEntry.Command);
                    MyWrite.WriteLine("GROUPS=" + MyEntry.Groups);
                    MyWrite.WriteLine("FAVOURITE=" + (MyEntry.Favorit ? "YES" : "NO"));
                    MyWrite.WriteLine("IMAGE=" + MyEntry.ImgName);
                    MyWrite.WriteLine("PARAMA=" + (MyGlobal.IsNotEmpty(MyEntry.ParamAText) ? MyEntry.ParamAText : MyEntry.ParamA.ToString()));
                    MyWrite.WriteLine("PARAMB=" + MyEntry.ParamB);
                    MyWrite.WriteLine("PARAMC=" + MyEntry.ParamC);
                    MyWrite.WriteLine("PARAMD=" + MyEntry.ParamD);
                    MyWrite.WriteLine("TEXTA=" + MyEntry.TextA);
                    MyWrite.WriteLine("TEXTB=" + MyEntry.TextB);
                    MyWrite.WriteLine("TEXTC=" + MyEntry.TextC);
                    MyWrite.WriteLine("TEXTD=" + MyEntry.TextD);
                    MyWrite.WriteLine("PRIORITY=" + MyEntry.Wertigkeit.ToString());
                }
                MyWrite.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads "KEY=value" lines. An entry is added only when its PRIORITY line holds a valid
        /// integer, so PRIORITY must be the last key of each block. Fields are not reset between
        /// blocks, so a key missing from one block keeps the previous entry's value.
        /// </summary>
        public void loadFromFile(string AFileName, int Modus)
        {
            MyFileName = AFileName;
            FileScanner MyScanner = new FileScanner();
            Scanner MyScan = new Scanner();
            ListEntry MyEntry;
            int MyValue = 0;
            MyList.Clear();
            // All fields are assigned before first use, as a local struct requires.
            MyEntry.Name = "";
            MyEntry.DynamicName = "";
            MyEntry.SortName = "";
            MyEntry.Attribut = "";
            MyEntry.Wertigkeit = 0;
            MyEntry.Img = null;
            MyEntry.ImgName = "";
            MyEntry.Command = "";
            MyEntry.ParamA = 0;
            MyEntry.ParamAText = "";
            MyEntry.ParamAOld = 0;
            MyEntry.ParamB = 0;
            MyEntry.ParamC = 0;
            MyEntry.ParamD = 0;
            MyEntry.TextA = "";
            MyEntry.TextB = "";
            MyEntry.TextC = "";
            MyEntry.TextD = "";
            // Default group for an entry whose block has no GROUPS line.
            MyEntry.Groups = "[ALL]";
            MyEntry.Favorit = false;
            MyEntry.Index = -1;
            // The path is converted only after MyFileName was stored, so the unconverted name is
            // kept for saveToFile().
            AFileName = MyGlobal.LINUXFilePath(AFileName);
            bool MyAdd = true;
            if ((File.Exists(AFileName)) && (MyScanner.Open(AFileName, AFileName)))
            {
                while (MyScanner.NextLine())
                {
                    string MyLine = MyScanner.ReadLine();
                    if (MyLine.StartsWith("NAME="))
                    {
                        MyEntry.Name = MyLine.Substring(5, MyLine.Length - 5);
                        // A literal backslash-n in the file becomes a real line break.
                        MyEntry.Name = MyEntry.Name.Replace("\\n", "\n");
                        MyEntry.SortName = MyEntry.Name;
                    }
                    else if (MyLine.StartsWith("SORTNAME="))
                    {
                        MyEntry.SortName = MyLine.Substring(9, MyLine.Length - 9);
                        MyEntry.SortName = MyEntry.SortName.Replace("\\n", "\n");
                    }
                    else if (MyLine.StartsWith("ATTRIBUTE="))
                        MyEntry.Attribut = MyLine.Substring(10, MyLine.Length - 10);
                    else if (MyLine.StartsWith("GROUPS="))
                    {
                        MyEntry.Groups = MyLine.Substring(7, MyLine.Length - 7);
                        // "[ALL]" is always appended, so the ALL filter matches every loaded
                        // entry.
                        MyEntry.Groups = MyEntry.Groups + "[ALL]";
                    }
                    else if (MyLine.StartsWith("PARAMA="))
                    {
                        MyEntry.ParamA = 0;
                        MyEntry.ParamAText = "";
                        // A non-numeric value is kept as text, which may be an '@' expression, and
                        // ParamA stays 0.
                        if (!double.TryParse(MyLine.Substring(7, MyLine.Length - 7), out MyEntry.ParamA))
                            MyEntry.ParamAText = MyLine.Substring(7, MyLine.Length - 7);
                    }
                    else if (MyLine.StartsWith("PARAMB="))
                    {
                        // An unparsable value keeps the previous value instead of failing the
                        // load.
                        try { MyEntry.ParamB = double.Parse(MyLine.Substring(7, MyLine.Length - 7)); }
                        catch { }
                    }
                    else if (MyLine.StartsWith("PARAMC="))
                    {
                        try { MyEntry.ParamC = double.Parse(MyLine.Substring(7, MyLine.Length - 7)); }
                        catch { }
                    }
                    else if (MyLine.StartsWith("PARAMD="))
                    {
                        try { MyEntry.ParamD = double.Parse(MyLine.Substring(7, MyLine.Length - 7)); }
                        catch { }
                    }
                    else if (MyLine.StartsWith("CMD="))
                        MyEntry.Command = MyLine.Substring(4, MyLine.Length - 4);
                    else if (MyLine.StartsWith("TEXTA="))
                        MyEntry.TextA = MyLine.Substring(6, MyLine.Length - 6);
                    else if (MyLine.StartsWith("TEXTB="))
                        MyEntry.TextB = MyLine.Substring(6, MyLine.Length - 6);
                    else if (MyLine.StartsWith("TEXTC="))
                        MyEntry.TextC = MyLine.Substring(6, MyLine.Length - 6);
                    else if (MyLine.StartsWith("TEXTD="))
                        MyEntry.TextD = MyLine.Substring(6, MyLine.Length - 6);
                    else if (MyLine.StartsWith("VISIBLE=NO"))
                        MyAdd = false;
                    else if (MyLine.StartsWith("FAVOURITE="))
                    {
                        MyLine = MyLine.Substring(10, MyLine.Length - 10);
                        MyEntry.Favorit = (MyLine == "YES") ? true : false;
                    }
                    else if (MyLine.StartsWith("IMAGE="))
                    {
                        MyEntry.Img = null;
                        MyEntry.ImgName = MyLine.Substring(6, MyLine.Length - 6);
                        // Images are loaded only in Modus 1. The search order is SYMBOLS\TV\, then
                        // SYMBOLS\, then STDPATH itself, then an embedded resource
                        // "<AssemblyName>.icons.<name>".
                        if (Modus == 1)
                        {
                            string FileName = "";
                            string y1 = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\TV\\" + MyEntry.ImgName);
                            if (File.Exists(y1))
                                FileName = y1;
                            else
                            {
                                y1 = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + "SYMBOLS\\" + MyEntry.ImgName);
                                if (File.Exists(y1))
                                    FileName = y1;
                                else
                                {
                                    y1 = MyGlobal.LINUXFilePath(MyGlobal.STDPATH + MyEntry.ImgName);
                                    if (File.Exists(y1))
                                        FileName = y1;
                                    else
                                    {
                                        try
                                        {
                                            FileName = "";
                                            // A missing resource throws inside the try, and the
                                            // image stays null.
                                            MyEntry.Img = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(MyGlobal.Cfg.AssemblyName + ".icons." + MyEntry.ImgName));
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                            if (FileName != "")
                            {
                                try
                                {
                                    MyEntry.Img = new Bitmap(FileName);
                                }
                                catch
                                {
                                    MyEntry.Img = null;
                                }
                            }
                        }
                        else
                            MyEntry.Img = null;
                    }
                    else if (MyLine.StartsWith("PRIORITY="))
                    {
                        MyScan.Load(MyLine.Substring(9, MyLine.Length - 9));
                        if (MyScan.ScanInteger(ref MyValue))
                        {
                            MyEntry.Wertigkeit = MyValue;
                            if (MyAdd)
                                MyList.Add(MyEntry);
                        }
                        MyAdd = true;
                    }
                }
                // Sorting must happen before generateGroups, because each Index is taken from the
                // sorted position.
                MyList.Sort(new ListSorter());
                ListIndex = 0;
                MyGroup = "[ALL]";
                generateFavourites();
                generateGroups();
            }
        }

        public void generateFavourites()
        {
            MyFavourites.Clear();
            foreach (ListEntry MyListEntry in MyList)
                if (MyListEntry.Favorit)
                    MyFavourites.Add(MyListEntry);
        }

        public void generateGroups()
        {
            int i;
            bool Hit;
            bool AndCondition = false;
            bool OrCondition = false;
            bool AndNameCondition = false;
            bool OrNameCondition = false;
            bool OrValueCondition = false;
            int j;
            MyGroupList.Clear();
            string ActGroup = MyGroup.Replace("[", "");
            ActGroup = ActGroup.Replace("]", "");
            string[] Groups = ActGroup.Split(new char[] { ',' });
            if (Groups.Length > 1)
            {
                AndCondition = false;
                OrCondition = true;
                AndNameCondition = false;
                OrNameCondition = false;
                OrValueCondition = false;
                j = 0;
                if (Groups[0] == "@OR")
                {
                    AndCondition = false;
                    OrCondition = true;
                    j = 1;
                }
                if (Groups[0] == "@AND")
                {
                    AndCondition = true;
                    OrCondition = false;
                    j = 1;
                }
                if (Groups[0] == "@TEXT")
                {
                    OrNameCondition = true;
                    OrCondition = false;
                    j = 1;
                }
                if (Groups[0] == "@TEXTAND")
                {
                    AndNameCondition = true;
                    OrCondition = false;
                    j = 1;
                }
                if (Groups[0] == "@TEXTOR")
                {
                    OrNameCondition = true;
                    OrCondition = false;
                    j = 1;
                }
                if (Groups[0] == "@PARAMA")
                {
                    OrValueCondition = true;
                    OrCondition = false;
                    j = 1;
                }
                for (i = 0; i < MyList.Count; i++)
                {
                    Hit = false;
                    ListEntry MyEntry = (ListEntry)MyList[i];
                    MyEntry.Index = i;
                    // Group terms are matched as substrings without brackets. For example, "A"
                    // also matches "[AB]".
                    if (OrCondition)
                        for (int k = j; k < Groups.Length; k++)
                            if (MyEntry.Groups.IndexOf(Groups[k]) >= 0)
                            {
                                Hit = true;
                                break;
                            }
                    if (AndCondition)
                    {
                        Hit = true;
                        for (int k = j; k < Groups.Length; k++)
                            if (MyEntry.Groups.IndexOf(Groups[k]) < 0)
                            {
                                Hit = false;
                                break;
                            }
                    }
                    // Name search uses the evaluated DynamicName for '@' entries and the raw Name
                    // otherwise.
                    if (OrNameCondition)
                    {
                        Hit = false;
                        for (int k = j; k < Groups.Length; k++)
                            if (MyGlobal.IsNotEmpty(MyEntry.Name))
                            {
                                if (MyEntry.Name.StartsWith("@"))
                                {
                                    if (MyEntry.DynamicName.IndexOf(Groups[k]) < 0)
                                        continue;
                                    Hit = true;
                                    break;
                                }
                                else
                                {
                                    if (MyEntry.Name.IndexOf(Groups[k]) >= 0)
                                    {
                                        Hit = true;
                                        break;
                                    }
                                }
                            }
                    }
                    if (OrValueCondition)
                    {
                        Hit = false;
                        for (int k = j; k < Groups.Length; k++)
                            if (MyGlobal.IsNotEmpty(MyEntry.ParamAText))
                            {
                                if (MyEntry.ParamAText.StartsWith("@"))
                                {
                                    string Result = "";
                                    double FResult = 0;
                                    Expression MyExpression = new Expression(MyGlobal, null);
                                    MyExpression.EvalExpression(0, MyEntry.ParamAText.Substring(1, MyEntry.ParamAText.Length - 1), ref FResult, ref Result);
                                    // Compares the number as text in the current culture, so "1.5"
                                    // and "1,5" depend on the culture.
                                    if (FResult.ToString() != Groups[k])
                                        continue;
                                    Hit = true;
                                    break;
                                }
                                else
                                {
                                    if (MyEntry.ParamA.ToString() == Groups[k])
                                    {
                                        Hit = true;
                                        break;
                                    }
                                }
                            }
                    }
                    if (AndNameCondition)
                    {
                        Hit = true;
                        for (int k = j; k < Groups.Length; k++)
                            if (MyGlobal.IsNotEmpty(MyEntry.Name))
                            {
                                if (MyEntry.Name.StartsWith("@"))
                                {
                                    if (MyEntry.DynamicName.IndexOf(Groups[k]) >= 0)
                                        continue;
                                    Hit = false;
                                    break;
                                }
                                else
                                {
                                    if (MyEntry.Name.IndexOf(Groups[k]) < 0)
                                    {
                                        Hit = false;
                                        break;
                                    }
                                }
                            }
                    }
                    // '@' entries whose evaluated name is empty, starts with "FREI" or equals
                    // "Undefiniert" are always hidden, whatever the filter says.
                    if (MyGlobal.IsNotEmpty(MyEntry.SortName))
                        if (MyEntry.Name.StartsWith("@"))
                            if ((MyEntry.DynamicName == "") || (MyEntry.DynamicName.StartsWith("FREI")) || (MyEntry.DynamicName == "Undefiniert"))
                                Hit = false;
                    if (Hit)
                        MyGroupList.Add(MyEntry);
                }
            }
            else
            {
                for (i = 0; i < MyList.Count; i++)
                {
                    Hit = false;
                    ListEntry MyEntry = (ListEntry)MyList[i];
                    MyEntry.Index = i;
                    // Single-group mode matches the bracketed text, so "[PUMP]" does not match
                    // "[PUMPS]".
                    if (MyEntry.Groups.IndexOf(MyGroup) >= 0)
                        Hit = true;
                    if (MyGlobal.IsNotEmpty(MyEntry.SortName))
                        if (MyEntry.Name.StartsWith("@"))
                            if ((MyEntry.DynamicName == "") || (MyEntry.DynamicName.StartsWith("FREI")) || (MyEntry.DynamicName == "Undefiniert"))
                                Hit = false;
                    if (Hit)
                        MyGroupList.Add(MyEntry);
                }
            }
        }

        /// <summary>
        /// Sort first, then regroup, so the Index values and the visible order follow the new
        /// names.
        /// </summary>
        public void resortDynamicList()
        {
            MyList.Sort(new ListSorter());
            generateGroups();
        }

        /// <summary>
        /// Returns the distinct group names over all entries, without brackets and excluding
        /// "FREI…". They are sorted, joined with newlines, and start at position AStartIndex.
        /// </summary>
        public string getGroupList(int AStartIndex)
        {
            string Result = "";
            int Index = 0;
            List<string> AResult = new List<string>();
            for (int i = 0; i < MyList.Count; i++)
            {
                ListEntry ALE = (ListEntry)MyList[i];
                string[] AStr = ALE.Groups.Split('[', ']');
                foreach (string G in AStr)
                {
                    string E = G.Trim();
                    if (E != "")
                        if (!AResult.Contains(E))
                            if (!E.StartsWith("FREI"))
                                AResult.Add(E);
                }
            }
            AResult.Sort();
            for (int i = 0; i < AResult.Count; i++)
            {
                if (Index >= AStartIndex)
                {
                    if (Result != "")
                        Result += "\n";
                    Result += AResult[i];
                }
                Index++;
            }
            return Result;
        }

        public int getGroupListSize()
        {
            return MyGroupList.Count;
        }

    }

}
