/*
 * Turns a call NAME(arg;...) inside an expression into an action on the program's links, dialogs,
 * lists or system, using dictionaries of delegates keyed by name. EvalFunction scans the name,
 * ScanArgs evaluates each argument through EvalExpr into an Args pair of lists, and Call checks
 * the argument count of the table row before running its delegate. Several rows dispatch again
 * through a second table keyed on an argument text and hand it the same Args, so those rows'
 * counts include the arguments already used. A null result or any exception makes EvalFunction
 * restore the scanner and report failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace WELDEREN
{
    /// <summary>
    /// The expression functions NAME(arg;arg;...): the way from a scene to its links, dialogs and
    /// lists. Each function is one row of a table: its name, its least and most argument count and
    /// what it does. A number result is returned as a number, a text as a text, a bool as 1 or 0;
    /// null means the call failed.
    /// </summary>
    public partial class Expression
    {
        /// <summary>
        /// The evaluated arguments: V holds each value, T each text ("&lt;NAT&gt;" for a number).
        /// </summary>
        private class Args
        {
            /// <summary>
            /// V and T grow together, one entry each per argument, so N counts the arguments and
            /// index k means the same argument in both lists.
            /// </summary>
            public List<double> V = new List<double>();
            public List<string> T = new List<string>();
            public int N { get { return V.Count; } }
            /// <summary>
            /// Truncates toward zero through long, so 3.9 gives 3 and -2.7 gives -2; the unchecked
            /// long to int step keeps the low 32 bits, so 4294967297 gives 1.
            /// </summary>
            public int I(int k) { return unchecked((int)(long)V[k]); }
            public double D(int k) { return V[k]; }
            // A number given where a text is wanted counts as its digits.
            public string S(int k) { return T[k] == "<NAT>" ? V[k].ToString() : T[k]; }
            /// <summary>
            /// Returns the argument with its kind kept, a boxed double for a number and the string
            /// for a text, in the form EvalFunction converts back; ZIGBEESET uses it to echo its
            /// last argument.
            /// </summary>
            public object R(int k) { return T[k] == "<NAT>" ? (object)V[k] : T[k]; }
        }

        /// <summary>
        /// One row per name: Item1 and Item2 bound the argument count, Item3 gets the target object
        /// and the arguments and returns the result, with null for failure. The four-value Add lets
        /// the tables below be written as collection initializers.
        /// </summary>
        private class Table<X> : Dictionary<string, Tuple<int, int, Func<X, Args, object>>>
        {
            public void Add(string AName, int AMin, int AMax, Func<X, Args, object> AFunc)
            {
                Add(AName, Tuple.Create(AMin, AMax, AFunc));
            }
        }

        /// <summary>
        /// The shape of the SQLReadString methods handed to Db: an index goes in and the text read
        /// comes out through the ref string.
        /// </summary>
        private delegate bool SQLRead(int AIndex, ref string AString);

        /// <summary>
        /// Scans NAME( args ) and runs the function. On any failure (not a function, an unknown
        /// name, a wrong argument count, a link index out of range, a failing backing call) the
        /// scanner is put back where it was and false is returned.
        /// </summary>
        private bool EvalFunction(ref double AValue, ref string AText)
        {
            string AName = "";
            string ARest;
            object r = null;
            Args a = new Args();

            s.ScanDelimiter();
            // The scanner text after the delimiters is kept, so that any failure can put the
            // scanner back here as if nothing had been read.
            ARest = s.GetText();

            // Everything that can throw sits inside this try: argument evaluation, the cast in L
            // on a wrong index or link type, a missing key in ListFields and a throwing backing
            // call; each ends as r = null.
            try
            {
                // The name must be in Functions before any argument is evaluated, but the count is
                // only checked in Call after all of them are, so calls nested in the arguments
                // have already run when the count then fails.
                if (s.ScanName(ref AName) && s.ScanToken("(") && Functions.ContainsKey(AName) && ScanArgs(AName, a))
                {
                    r = Call(Functions, AName, this, a);
                }
            }
            catch
            {
                r = null;
            }

            if (r == null)
            {
                // Restores the text saved before the name, so the scanner stands where
                // EvalFunction found it.
                s.SetText(ARest);
                return false;
            }

            // A string result is a text with value 0; a delegate that returns the string "<NAT>"
            // therefore reads as the number 0.
            if (r is string)
            {
                AValue = 0;
                AText = (string)r;
            }
            else
            {
                AValue = (r is bool) ? ((bool)r ? 1 : 0) : Convert.ToDouble(r);
                AText = "<NAT>";
            }
            return true;
        }

        /// <summary>
        /// Reads the arguments up to the closing ")", separated by ";" or ",". The second argument
        /// of KNX may be a literal group a.b.c.
        /// </summary>
        private bool ScanArgs(string AName, Args a)
        {
            double v = 0;
            string t = "";
            int g = 0;

            s.ScanDelimiter();
            // An immediate ")" means no arguments, so MINIMIZE() reaches Call with N = 0.
            if (s.ScanToken(")"))
            {
                return true;
            }
            do
            {
                s.ScanDelimiter();
                // Only while exactly one argument has been read, that is for KNX's second
                // argument, is a group literal tried first; when ScanKNXGroup returns false the
                // same argument goes to EvalExpr as usual. The group is stored as a numeric
                // argument.
                if (AName == "KNX" && a.N == 1 && s.ScanKNXGroup(ref g))
                {
                    v = g;
                    t = "<NAT>";
                }
                else if (!EvalExpr(ref v, ref t))
                {
                    // An argument that does not evaluate fails the whole call; EvalFunction then
                    // restores the scanner.
                    return false;
                }
                a.V.Add(v);
                a.T.Add(t);
                s.ScanDelimiter();
            } while (s.ScanToken(";") || s.ScanToken(","));

            // Semicolon and comma separate alike, so KNX(0;1.2.3;1) and KNX(0,1.2.3,1) read the
            // same; without the closing ")" the call fails even when every argument evaluated.
            return s.ScanToken(")");
        }

        /// <summary>
        /// Shared by the function table and the sub-tables: it returns null, the failure value, for
        /// a name not in the table or a count outside the row's bounds. A LISTDO with only the list
        /// and NEXT has N = 2, below NEXT's least count of 3, so it fails.
        /// </summary>
        private static object Call<X>(Table<X> ATable, string AName, X ATarget, Args a)
        {
            Tuple<int, int, Func<X, Args, object>> f;

            if (!ATable.TryGetValue(AName, out f) || a.N < f.Item1 || a.N > f.Item2)
            {
                return null;
            }
            // The delegate gets the whole Args, so a sub-table row reads its own arguments at the
            // positions they have in the outer call.
            return f.Item3(ATarget, a);
        }

        /// <summary>
        /// The link of the first argument: its position among the config lines of its kind.
        /// </summary>
        private static X L<X>(ArrayList ALinks, Args a)
        {
            // a.I(0) indexes the ArrayList and the entry is cast to X; an index out of range or an
            // entry of another type throws, which EvalFunction turns into a failed call.
            return (X)ALinks[a.I(0)];
        }

        private static object Tok(double AValue, string AText)
        {
            // "<NAT>" marks a number, as in the FindToken methods, so a token's value comes back
            // as a double and its text as a string.
            return AText == "<NAT>" ? (object)AValue : AText;
        }

        /// <summary>
        /// A dialog closed other than with OK sets DoAbbr, so that nothing is assigned.
        /// </summary>
        private object Dlg(DialogResult ADialog, object AResult)
        {
            // The result is returned in either case, so the call itself succeeds; the cancel is
            // carried only by DoAbbr.
            if (ADialog != DialogResult.OK)
            {
                DoAbbr = true;
            }
            return AResult;
        }

        /// <summary>
        /// Compares the value with the one kept in the slot and keeps the new one. Kind 0 rise
        /// (0 to not 0), 1 fall, 2 both, 3 any change.
        /// </summary>
        private static object Edge(double[] ABuffer, Args a, int AKind)
        {
            // The slot is the first argument and the new value the second; the slots live in
            // arrays on Global, so every expression using the same slot with the same function
            // shares its history.
            double old = ABuffer[a.I(0)];
            double now = a.D(1);

            // Storing before comparing makes each call compare with the previous call on that
            // slot: RISE with stored 0 and value 5 gives true, the next RISE with 5 gives false,
            // and a later 0 arms it again.
            ABuffer[a.I(0)] = now;
            switch (AKind)
            {
                case 0: return old == 0 && now != 0;
                case 1: return old != 0 && now == 0;
                case 2: return (old == 0) != (now == 0);
            }
            // Kind 3, and any other kind, reports every change of value, including 2 to 3, which
            // RISE, FALL and BOTH ignore.
            return old != now;
        }

        /// <summary>
        /// Evaluates the scene's MACRO1..9 in an expression of its own; a link or minimise it asks
        /// for is passed on.
        /// </summary>
        private object Macro(int AIndex)
        {
            double v = 0;
            string t = "";
            // MACRO takes 1 to 9; 0 or 10 index outside the array and throw, which fails the call.
            string m = new string[] { MyScene.Macro1, MyScene.Macro2, MyScene.Macro3, MyScene.Macro4, MyScene.Macro5,
                                      MyScene.Macro6, MyScene.Macro7, MyScene.Macro8, MyScene.Macro9 }[AIndex - 1];
            // A separate Expression on the same Global and scene, given this one's MyValue and
            // MyText, so the macro sees the same input while its flags stay apart from this
            // expression's.
            Expression e = new Expression(MyGlobal, MyScene);

            e.SetValue(MyValue, MyText);
            if (!e.EvalExpression(MySession, m, ref v, ref t))
            {
                // A macro that does not evaluate makes MACRO return null and so fail.
                return null;
            }
            if (e.IsLink())
            {
                // The link is set here only when the macro asked for one; a link set earlier in
                // this expression stays otherwise.
                LinkTo = true;
                LinkGoal = e.GetLinkGoal();
            }
            // OR-ed, so a MINIMIZE from either this expression or the macro remains.
            DoMinimize = DoMinimize || e.IsMinimize();
            return Tok(v, t);
        }

        /// <summary>
        /// The first argument picks the action and each action checks its own count: EXEC, UPDATE
        /// and READ take two arguments, NEXT one; an unknown action or a wrong count gives null.
        /// The ODBC and SQL rows pass their object's four methods.
        /// </summary>
        private static object Db(Args a, Func<string, bool> AExecute, Action<string> AUpdate, Func<bool> ANext, SQLRead ARead)
        {
            string r = "";

            switch (a.S(0))
            {
                case "EXEC": return a.N == 2 ? (object)AExecute(a.S(1)) : null;
                case "UPDATE": if (a.N != 2) return null; AUpdate(a.S(1)); return 1;
                case "NEXT": return a.N == 1 ? (object)ANext() : null;
                // The bool from ARead is not used: the text read is returned, or "" when ARead
                // leaves it unchanged.
                case "READ": if (a.N != 2) return null; ARead(a.I(1), ref r); return r;
            }
            return null;
        }

        private static object SetTime(Args a)
        {
            SYSTEMTIME t = new SYSTEMTIME();

            // The six arguments are year, month, day, hour, minute and second; each is cast to
            // ushort, so -1 becomes 65535.
            t.wYear = (ushort)a.I(0);
            t.wMonth = (ushort)a.I(1);
            t.wDay = (ushort)a.I(2);
            t.wHour = (ushort)a.I(3);
            t.wMinute = (ushort)a.I(4);
            t.wSecond = (ushort)a.I(5);
            try
            {
                // SetLocalTime returns nonzero on success, which becomes 1 for SETTIME.
                return SetLocalTime(ref t) != 0;
            }
            catch
            {
                // kernel32 is not there (Linux): the clock is not set.
                return false;
            }
        }

        private object Modbus(Args a)
        {
            // MODBUS(link;type;register[;value]). With the value it is handed to the AddWrite
            // method of that type and the given value is returned, not one read back; an unknown
            // type fails.
            MODBUS m = L<MODBUS>(MyGlobal.MyMBTCPServers, a);
            string ty = a.S(1);
            int r = a.I(2);

            if (a.N == 4)
            {
                switch (ty)
                {
                    case "c": m.AddWriteSingleCoil(r, a.I(3)); break;
                    case "u16": m.AddWriteU16(r, a.I(3)); break;
                    case "s16": m.AddWriteS16(r, a.I(3)); break;
                    case "u32": m.AddWriteU32(r, a.I(3)); break;
                    case "f32": m.AddWriteF32(r, (float)a.D(3)); break;
                    default: return null;
                }
                return a.D(3);
            }
            // Reads by type; a type other than c, u16, s16, u32 and f32 yields null, which skips
            // AddList and fails the call.
            object v = ty == "c" ? (object)m.MODBUS_ReadCoil(r) : ty == "u16" ? m.MODBUS_ReadHoldingRegWord(r) :
                       ty == "s16" ? m.MODBUS_ReadHoldingRegSWord(r) : ty == "u32" ? (uint)m.MODBUS_ReadHoldingRegDWord(r) :
                       ty == "f32" ? (object)m.MODBUS_ReadHoldingRegFloat32(r) : null;
            if (v != null)
            {
                // After a read with a known type the link's AddList is called with the type, the
                // register and 1.
                m.AddList(ty, r, 1);
            }
            return v;
        }

        private object ModbusRTU(Args a)
        {
            // MODBUSRTU has one more argument, the third, before the register; otherwise it works
            // as Modbus does.
            MODBUSMaster m = L<MODBUSMaster>(MyGlobal.MyMBRTUServers, a);
            string ty = a.S(1);
            int b = a.I(2);
            int r = a.I(3);

            if (a.N == 5)
            {
                switch (ty)
                {
                    case "c": m.AddWriteSingleCoil(b, r, a.I(4)); break;
                    case "u16": m.AddWriteU16(b, r, a.I(4)); break;
                    case "s16": m.AddWriteS16(b, r, a.I(4)); break;
                    case "u32": m.AddWriteU32(b, r, a.I(4)); break;
                    // Writes also accept s32; the read chain does not, so a four-argument s32 call
                    // yields null and fails.
                    case "s32": m.AddWriteS32(b, r, a.I(4)); break;
                    case "f32": m.AddWriteF32(b, r, (float)a.D(4)); break;
                    default: return null;
                }
                return a.D(4);
            }
            object v = ty == "c" ? (object)m.MODBUS_ReadCoil(b, r) : ty == "u16" ? m.MODBUS_ReadHoldingRegWord(b, r) :
                       ty == "s16" ? m.MODBUS_ReadHoldingRegSWord(b, r) : ty == "u32" ? (uint)m.MODBUS_ReadHoldingRegDWord(b, r) :
                       ty == "f32" ? (object)m.MODBUS_ReadHoldingRegFloat32(b, r) : null;
            if (v != null)
            {
                m.AddList(ty, b, r, 1);
            }
            return v;
        }

        private object MBServer(Args a)
        {
            // MBSERVER uses the single MyMODBUSServer instead of a link list; its first argument
            // is passed on as the first parameter of each call.
            MODBUSServer m = MyGlobal.MyMODBUSServer;
            int u = a.I(0);
            int r = a.I(2);
            // With a fourth argument the value is written first and then read back, so the result
            // is what the read returns; a u16 value of 70000 is cast to 70000 - 65536 = 4464
            // before it is written.
            bool w = a.N == 4;

            switch (a.S(1))
            {
                case "u16": if (w) m.WriteMODBUSHoldingRegister(u, r, (UInt16)a.I(3)); return m.ReadMODBUSHoldingRegister(u, r);
                case "u32": if (w) m.WriteMODBUSHoldingRegisterU32(u, r, (long)a.D(3)); return m.ReadMODBUSHoldingRegisterU32(u, r);
                case "f32": if (w) m.WriteMODBUSHoldingRegisterF32(u, r, (float)a.D(3)); return m.ReadMODBUSHoldingRegisterF32(u, r);
            }
            // A type other than u16, u32 or f32 fails.
            return null;
        }

        private object Relux(Args a)
        {
            RELUX r = L<RELUX>(MyGlobal.MyRELUXServers, a);
            // RELUX(link;name[;value]): a third argument makes the call a write.
            bool w = a.N == 3;
            int v = w ? a.I(2) : 0;

            switch (a.S(1))
            {
                case "MODE":
                    if (!w) return r.GetMode();
                    // MODE accepts only 0 (ModeOff) and 1 (ModeManual); another value fails
                    // without calling either.
                    if (v == 0) r.ModeOff(); else if (v == 1) r.ModeManual(); else return null;
                    return v;
                // Each colour writes when given a value and returns its getter's result in both
                // cases.
                case "RED": if (w) r.SetManualRed(v); return r.GetManualRed();
                case "GREEN": if (w) r.SetManualGreen(v); return r.GetManualGreen();
                case "BLUE": if (w) r.SetManualBlue(v); return r.GetManualBlue();
                case "YELLOW": if (w) r.SetManualYellow(v); return r.GetManualYellow();
                // TIMER only writes; without a value it fails.
                case "TIMER": if (!w) return null; r.SetTimer(v); return v;
            }
            return null;
        }

        private object WinAmp(Args a)
        {
            WinAMP w = L<WinAMP>(MyGlobal.MyWINAMPServers, a);
            Func<WinAMP_Data, object> f;

            // A read name wins when there are exactly two arguments, so a command spelled like
            // TITLE or VOLUME is read rather than sent.
            if (a.N == 2 && WinAMPReads.TryGetValue(a.S(1), out f))
            {
                return f(w.MyData);
            }
            // The third argument's kind picks the AddCommand overload: a number is passed as a
            // double, a text as a string.
            if (a.N == 2) w.AddCommand(a.S(1));
            else if (a.T[2] == "<NAT>") w.AddCommand(a.S(1), a.D(2));
            else w.AddCommand(a.S(1), a.S(2));
            return 1;
        }

        /// <summary>
        /// The values WINAMP(link;name) reads from the link's MyData.
        /// </summary>
        private static readonly Dictionary<string, Func<WinAMP_Data, object>> WinAMPReads = new Dictionary<string, Func<WinAMP_Data, object>>
        {
            { "TITLE", d => d.CurrentTitle }, { "TIME", d => d.CurrentTimeAsString }, { "SONGTIME", d => d.SongTimeAsString },
            { "PLAYING", d => d.IsPlaying }, { "SHUFFLE", d => d.Shuffle_Status }, { "REPEAT", d => d.Repeat_Status },
            { "VOLUME", d => d.CurrentVolume }, { "POSITION", d => d.CurrentPlayListPosition },
        };

        // LIST(list;field;row)
        private static readonly Dictionary<string, Func<List, int, object>> ListFields = new Dictionary<string, Func<List, int, object>>
        {
            { "NAME", (l, i) => l.getName(i) }, { "IMAGE", (l, i) => l.getImageName(i) },
            { "ATTRIBUTE", (l, i) => l.getAttribute(i) }, { "COMMAND", (l, i) => l.getCommand(i) },
            { "VISIBLE", (l, i) => l.getVisible(i) }, { "FAVOURITE", (l, i) => l.getFavourite(i) },
            { "PARAMA", (l, i) => l.getParamA(i) }, { "PARAMB", (l, i) => l.getParamB(i) },
            { "PARAMC", (l, i) => l.getParamC(i) }, { "PARAMD", (l, i) => l.getParamD(i) },
            { "TEXTA", (l, i) => l.getTextA(i) }, { "TEXTB", (l, i) => l.getTextB(i) },
            { "TEXTC", (l, i) => l.getTextC(i) }, { "TEXTD", (l, i) => l.getTextD(i) },
            { "FAVNAME", (l, i) => l.getFavName(i) }, { "FAVIMAGE", (l, i) => l.getFavImageName(i) },
            { "FAVATTRIBUTE", (l, i) => l.getFavAttribute(i) }, { "FAVCOMMAND", (l, i) => l.getFavCommand(i) },
            { "FAVVISIBLE", (l, i) => l.getFavVisible(i) },
            { "FAVPARAMA", (l, i) => l.getFavParamA(i) }, { "FAVPARAMB", (l, i) => l.getFavParamB(i) },
            { "FAVPARAMC", (l, i) => l.getFavParamC(i) }, { "FAVPARAMD", (l, i) => l.getFavParamD(i) },
        };

        // LISTDO(list;action[;arg[;arg]])
        private static readonly Table<List> ListActions = new Table<List>
        {
            { "RESET", 2, 2, (l, a) => { l.Reset(); return 1; } },
            { "NEXT", 3, 3, (l, a) => { l.Next(a.I(2)); return 1; } },
            { "PREV", 3, 3, (l, a) => { l.Prev(a.I(2)); return 1; } },
            { "GROUP", 3, 3, (l, a) => { l.setGroup(a.S(2)); return 1; } },
            { "TOUCH", 3, 3, (l, a) => { l.Touch(a.I(2)); return 1; } },
            { "COMMAND", 4, 4, (l, a) => { l.doCommand(a.I(2), a.D(3)); return 1; } },
            { "FAVOURITE", 4, 4, (l, a) => { l.setFavourite(a.I(2), a.D(3) != 0); return 1; } },
            { "SAVE", 2, 2, (l, a) => { l.saveToFile(); return 1; } },
        };

        // ZIGBEEGET(link;name[;index])
        private static readonly Table<ZIGBEE> ZigbeeGet = new Table<ZIGBEE>
        {
            { "PANID", 2, 2, (z, a) => z.GetPANID() },
            { "CENTRAL_ID", 3, 3, (z, a) => z.GetCENTRAL_ID(a.I(2)) },
            { "CENTRAL_MIN", 3, 3, (z, a) => z.GetCENTRAL_MIN(a.I(2)) },
            { "CENTRAL_MAX", 3, 3, (z, a) => z.GetCENTRAL_MAX(a.I(2)) },
            { "CENTRAL_LUX", 3, 3, (z, a) => z.GetCENTRAL_LUX(a.I(2)) },
            { "CENTRAL_STATE", 3, 3, (z, a) => z.GetCENTRAL_STATE(a.I(2)) },
            { "BRIGHTNESSID", 2, 2, (z, a) => z.GetBRIGHTNESSID() },
            { "BRIGHTNESSLUX", 2, 2, (z, a) => z.GetBRIGHTNESSLUX() },
            { "BRIGHTNESSMIN", 2, 2, (z, a) => z.GetBRIGHTNESSMIN() },
            { "BRIGHTNESSMAX", 2, 2, (z, a) => z.GetBRIGHTNESSMAX() },
            { "BRIGHTNESSOUT", 2, 2, (z, a) => z.GetBRIGHTNESSOUT() },
            { "BRIGHTNESSGROUP", 2, 2, (z, a) => z.GetBRIGHTNESSGROUP() },
            { "BRIGHTNESSSTATE", 2, 2, (z, a) => z.GetBRIGHTNESSSTATE() },
            { "DOBRIGHTNESS", 2, 2, (z, a) => z.GetDOBRIGHTNESS() },
            { "LAMPSEARCHSORTCRITERIA", 2, 2, (z, a) => z.GetLampSearchSortCriteria() },
            { "LAMPSEARCHLIST", 3, 3, (z, a) => z.GetLampSearchList(a.S(2)) },
            { "LAMPSEARCHLISTCOUNT", 2, 2, (z, a) => z.GetLampSearchListCount() },
            { "LAMPSEARCHLISTALLGROUPS", 2, 2, (z, a) => z.GetLampSearchListAllGroups() },
            // the lamp's serial number, its key
            { "LAMPSEARCHACTUAL", 3, 3, (z, a) => z.GetLampSearchActual(a.I(2)).SN },
        };

        // ZIGBEESET(link;name[;index];value)
        private static readonly Table<ZIGBEE> ZigbeeSet = new Table<ZIGBEE>
        {
            { "PANID", 3, 3, (z, a) => { z.SetPANID(a.S(2)); return 1; } },
            { "CENTRAL_ID", 4, 4, (z, a) => { z.SetCENTRAL_ID(a.I(2), a.S(3)); return 1; } },
            { "CENTRAL_MIN", 4, 4, (z, a) => { z.SetCENTRAL_MIN(a.I(2), a.I(3)); return 1; } },
            { "CENTRAL_MAX", 4, 4, (z, a) => { z.SetCENTRAL_MAX(a.I(2), a.I(3)); return 1; } },
            { "BRIGHTNESSID", 3, 3, (z, a) => { z.SetBRIGHTNESSID(a.S(2)); return 1; } },
            { "BRIGHTNESSMIN", 3, 3, (z, a) => { z.SetBRIGHTNESSMIN(a.I(2)); return 1; } },
            { "BRIGHTNESSMAX", 3, 3, (z, a) => { z.SetBRIGHTNESSMAX(a.I(2)); return 1; } },
            { "BRIGHTNESSOUT", 3, 3, (z, a) => { z.SetBRIGHTNESSOUT(a.I(2)); return 1; } },
            { "BRIGHTNESSGROUP", 3, 3, (z, a) => { z.SetBRIGHTNESSGROUP(a.S(2)); return 1; } },
            { "DOBRIGHTNESS", 3, 3, (z, a) => { z.SetDOBRIGHTNESS(a.I(2)); return 1; } },
            { "UPDATE", 3, 3, (z, a) => { z.SetUpdate(a.I(2)); return 1; } },
            { "LAMPSEARCHSORTCRITERIA", 3, 3, (z, a) => { z.SetLampSearchSortCriteria(a.S(2)); return 1; } },
        };

        // VM(action;index[;name[;value]]): the WELMELIO_ methods
        private static readonly Table<Global> VMActions = new Table<Global>
        {
            { "INIT", 3, 3, (g, a) => g.WELMELIO_Init(a.I(1), a.S(2)) },
            { "CONNECTED", 2, 2, (g, a) => g.WELMELIO_IsConnected(a.I(1)) },
            { "CLOSE", 2, 2, (g, a) => g.WELMELIO_Close(a.I(1)) },
            { "GETBIT", 3, 3, (g, a) => { bool w = false; g.WELMELIO_GetBit(a.I(1), a.S(2), ref w); return w; } },
            { "GETINT", 3, 3, (g, a) => { int w = 0; g.WELMELIO_GetInt(a.I(1), a.S(2), ref w); return w; } },
            { "GETNUM", 3, 3, (g, a) => { double w = 0; g.WELMELIO_GetNum(a.I(1), a.S(2), ref w); return w; } },
            { "GETSTRING", 3, 3, (g, a) => { string w = ""; g.WELMELIO_GetString(a.I(1), a.S(2), ref w); return w; } },
            { "SETBIT", 4, 4, (g, a) => g.WELMELIO_SetBit(a.I(1), a.S(2), a.D(3) != 0) },
            { "SETINT", 4, 4, (g, a) => g.WELMELIO_SetInt(a.I(1), a.S(2), a.I(3)) },
            { "SETNUM", 4, 4, (g, a) => g.WELMELIO_SetNum(a.I(1), a.S(2), a.D(3)) },
            { "SETSTRING", 4, 4, (g, a) => g.WELMELIO_SetString(a.I(1), a.S(2), a.S(3)) },
            { "USECALENDAR", 3, 3, (g, a) => g.WELMELIO_UseCalendar(a.I(1), a.S(2)) },
            { "CHECKCALENDAR", 3, 3, (g, a) => { string w = ""; g.WELMELIO_CheckCalendar(a.I(1), a.S(2), ref w); return w; } },
            { "CALENDARCOUNT", 2, 2, (g, a) => { int w = 0; g.WELMELIO_GetCalendarValueCount(a.I(1), ref w); return w; } },
            { "CALENDARBYINDEX", 3, 3, (g, a) => { string w = ""; g.WELMELIO_GetCalendarValueByIndex(a.I(1), a.I(2), ref w); return w; } },
            { "CALENDARBYTIME", 3, 3, (g, a) => { string w = ""; g.WELMELIO_GetCalendarValueByTime(a.I(1), a.S(2), ref w); return w; } },
            { "CLOSECALENDAR", 2, 2, (g, a) => g.WELMELIO_CloseCalendar(a.I(1)) },
        };

        // shared/FUNCTIONS.md: name, least and most arguments, what it does
        private static readonly Table<Expression> Functions = new Table<Expression>
        {
            // scenes and the operator
            { "LINKTO", 1, 1, (x, a) => { x.LinkTo = true; x.LinkGoal = a.S(0); return 1; } },
            { "MINIMIZE", 0, 0, (x, a) => { x.DoMinimize = true; return 1; } },
            { "MACRO", 1, 1, (x, a) => x.Macro(a.I(0)) },
            { "EDITFLOAT", 10, 10, (x, a) => { EditFloat f = new EditFloat(x.MyGlobal);
                // Arguments run left to right, so GetFloat is read after the dialog has closed; a
                // nonzero eighth argument becomes true.
                return x.Dlg(f.ShowEditFloat(a.S(0), a.S(1), a.D(2), a.D(3), a.D(4), a.D(5), a.S(6), a.D(7) != 0, a.I(8), a.I(9)), f.GetFloat()); } },
            { "EDITTEXT", 5, 5, (x, a) => { EditText f = new EditText(x.MyGlobal);
                // The dialog's text is returned even after a cancel; Dlg only sets DoAbbr.
                return x.Dlg(f.ShowEditText(a.S(0), a.S(1), a.S(2), a.I(3), a.I(4)), f.GetText()); } },
            { "EDITMENU", 4, 4, (x, a) => { EditMenu f = new EditMenu(x.MyGlobal);
                // The result is the list index chosen, a number.
                return x.Dlg(f.ShowEditMenu(a.S(0), a.S(1), a.S(2), a.I(3)), f.GetListIndex()); } },
            { "EDITLIST", 4, 4, (x, a) => { EditList f = new EditList(x.MyGlobal);
                // Works as EDITMENU does, with the list dialog.
                return x.Dlg(f.ShowEditList(a.S(0), a.S(1), a.S(2), a.I(3)), f.GetListIndex()); } },
            // No is an answer here (0), not a cancel.
            { "YESNO", 4, 4, (x, a) => new EditYesNo(x.MyGlobal, 0).ShowEditYesNo(a.S(0), a.S(1), a.D(2) != 0, a.D(3) != 0) == DialogResult.OK },
            { "SCREENCLEAN", 2, 2, (x, a) => { new FScreenClean(x.MyGlobal).ShowScreenClean(a.S(0), a.I(1)); return 1; } },
            { "WAVPLAY", 1, 1, (x, a) => { x.MyGlobal.WAVPlay(a.S(0)); return 1; } },
            { "WAVSTOP", 0, 0, (x, a) => { x.MyGlobal.WAVStop(); return 1; } },
            { "RISE", 2, 2, (x, a) => Edge(x.MyGlobal.RiseBuffer, a, 0) },
            { "FALL", 2, 2, (x, a) => Edge(x.MyGlobal.FallBuffer, a, 1) },
            { "BOTH", 2, 2, (x, a) => Edge(x.MyGlobal.BothBuffer, a, 2) },
            { "CHANGE", 2, 2, (x, a) => Edge(x.MyGlobal.ChangeBuffer, a, 3) },
            { "MD5", 1, 1, (x, a) => x.CalculateMD5Hash(a.S(0)) },
            { "LOGIN", 2, 2, (x, a) => { x.MyGlobal.MyUserClient.AddTxCommand("ALMERIA:USER:LOGIN:" + a.S(0) + ":" + x.CalculateMD5Hash(a.S(1))); return 1; } },
            { "LOGOFF", 0, 0, (x, a) => { x.MyGlobal.MyUserClient.AddTxCommand("ALMERIA:USER:LOGOFF"); return 1; } },

            // lists
            { "LIST", 3, 3, (x, a) => ListFields[a.S(1)](L<List>(x.MyGlobal.MyLISTs, a), a.I(2)) },
            { "LISTDO", 2, 4, (x, a) => Call(ListActions, a.S(1), L<List>(x.MyGlobal.MyLISTs, a), a) },

            // links
            { "MODBUS", 3, 4, (x, a) => x.Modbus(a) },
            { "MODBUSRTU", 4, 5, (x, a) => x.ModbusRTU(a) },
            { "SIGRAPHCLOCK", 2, 2, (x, a) => { MODBUSMaster m = L<MODBUSMaster>(x.MyGlobal.MyMBRTUServers, a); DateTime n = DateTime.Now;
                // The year goes as two digits, 2024 as 24; the weekday comes from
                // getSIGRAPHWeekDay, and weeks start on Monday with week 1 the first that has at
                // least four days of the year.
                m.SendSIGRAPHSetClock(a.I(1), n.Year % 100, n.Month, n.Day, n.Hour, n.Minute, n.Second, m.getSIGRAPHWeekDay(),
                    CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(n, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday)); return 1; } },
            { "MBSERVER", 3, 4, (x, a) => x.MBServer(a) },
            { "KNX", 2, 3, (x, a) => { KNXMaster k = L<KNXMaster>(x.MyGlobal.MyKNXServers, a); int g = a.I(1);
                // Two arguments read the group's value.
                if (a.N == 2) return k.GetValue(g);
                // Three arguments write: a bit group gets true for any nonzero value, other groups
                // the number; the value given is returned.
                if (k.IsBitGroup(g)) k.AddWriteBit(g, a.D(2) != 0); else k.AddWriteValue(g, a.D(2));
                return a.D(2); } },
            { "ASCII", 3, 3, (x, a) => { L<ASCIIMaster>(x.MyGlobal.MyASCIIServers, a).AddCommand(a.S(1), a.I(2)); return 1; } },
            { "TEXT", 2, 2, (x, a) => { double v = 0; string t = ""; L<TextSocket>(x.MyGlobal.MyTXTServers, a).FindToken(a.S(1), ref v, ref t); return Tok(v, t); } },
            { "TEXTCMD", 2, 2, (x, a) => { L<TextSocket>(x.MyGlobal.MyTXTServers, a).CheckAndAddTxCommand(a.S(1)); return 1; } },
            { "TEXTRX", 1, 1, (x, a) => { string t = ""; L<TextSocket>(x.MyGlobal.MyTXTServers, a).CheckRxCommand(ref t); return t; } },
            { "ZIGBEE", 4, 5, (x, a) => { ZIGBEE z = L<ZIGBEE>(x.MyGlobal.MyZIGBEEServers, a); string d = "";
                // Five arguments hand arguments two to five to AddTxCommand and return the fifth
                // as text.
                if (a.N == 5) { z.AddTxCommand(a.S(1), a.S(2), a.S(3), a.S(4)); return a.S(4); }
                // Four arguments look up a token; the result is d, which stays "" if FindToken
                // does not set it.
                z.FindToken(a.S(1), a.S(2), a.S(3), ref d); return d; } },
            { "ZIGBEESET", 3, 4, (x, a) => Call(ZigbeeSet, a.S(1), L<ZIGBEE>(x.MyGlobal.MyZIGBEEServers, a), a) == null ? null : a.R(a.N - 1) },
            { "ZIGBEEGET", 2, 3, (x, a) => Call(ZigbeeGet, a.S(1), L<ZIGBEE>(x.MyGlobal.MyZIGBEEServers, a), a) },
            { "RELUX", 2, 3, (x, a) => x.Relux(a) },
            { "WINAMP", 2, 3, (x, a) => x.WinAmp(a) },
            { "HTTP", 2, 2, (x, a) => { L<HTTP>(x.MyGlobal.MyHTTPServers, a).AddCommand(a.S(1)); return 1; } },
            { "HTTPPAUSE", 2, 2, (x, a) => { L<HTTP>(x.MyGlobal.MyHTTPServers, a).AddPause(a.I(1)); return 1; } },
            { "FILE", 2, 2, (x, a) => { double v = 0; string t = ""; L<FileServer>(x.MyGlobal.MyFILEServers, a).FindToken(a.S(1), ref v, ref t); return Tok(v, t); } },
            { "EMAIL", 2, 2, (x, a) => { double v = 0; string t = ""; L<EMAILServer>(x.MyGlobal.MyEMAILServers, a).FindToken(a.S(1), ref v, ref t); return Tok(v, t); } },
            { "ODBC", 1, 2, (x, a) => { ODBC_DB d = x.MyGlobal.MyODBC; return Db(a, d.SQLExecute, d.SQLUpdate, d.SQLNextLine, d.SQLReadString); } },
            { "SQL", 1, 2, (x, a) => { SQL_DB d = x.MyGlobal.MySQL; return Db(a, d.SQLExecute, d.SQLUpdate, d.SQLNextLine, d.SQLReadString); } },
            { "UDPSEND", 1, 1, (x, a) => { x.MyGlobal.UDPSend(a.S(0)); return 1; } },
            { "UDPRECEIVE", 0, 0, (x, a) => { string t = ""; x.MyGlobal.UDPReceive(ref t); return t; } },
            { "WIKIREAD", 4, 4, (x, a) => x.MyGlobal.WIKIReadPage(a.S(0), a.S(1), a.S(2), a.S(3)) },
            { "WIKIWRITE", 6, 6, (x, a) => { x.MyGlobal.WIKIModifyPage(a.S(0), a.S(1), a.S(2), a.S(3), a.S(4), (WIKITypes)a.I(5)); return 1; } },
            { "WIKIPARSE", 4, 4, (x, a) => x.MyGlobal.WIKIParsePage(a.S(0), a.S(1), a.S(2), a.S(3)) },
            { "WIKIQUERY", 4, 4, (x, a) => x.MyGlobal.WIKIQueryWIKIPage(a.S(0), a.S(1), a.S(2), a.S(3)) },
            { "RSS", 6, 6, (x, a) => x.UpdateRSSFeed(a.S(0), a.S(1), a.S(2), a.S(3), a.S(4), a.S(5)) },
            { "SETTIME", 6, 6, (x, a) => SetTime(a) },
            { "VM", 2, 4, (x, a) => Call(VMActions, a.S(0), x.MyGlobal, a) },
        };
    }
}
