/*
 * Resolves a symbol, given as unit, type and name, to a number and a text for expression
 * evaluation. Type "A" selects the numeric branch and every other type selects the text branch.
 * Each branch switches on the unit to reach clock readings, built-in info, this expression's own
 * value, definitions, local, global and temporary variables, constants or per-session variables.
 * Recognized symbols return true. Unmatched ones fall through to 0, "<NAT>" and false. SetValue
 * and SetSession supply the state that the ME and SESSION lookups read.
 */
using System;
using System.Windows.Forms;

namespace WELDEREN {
	public partial class Expression {
		public bool EvalSymbolName(String AUnit,int AAddress,String AType,String ASymbol,
														   ref double AValue,ref String AText) {
			// A null or empty AType compares unequal to "A", so it also takes the text branch.
			int TypeIndex;
			if (AType=="A") {
				TypeIndex=0;
			} else {
				TypeIndex=1;
			}
			switch (TypeIndex) {
			case 0:
				switch (AUnit) {
				case "INT":
					if (ASymbol=="BLINK1S") {
						// AND with 1 keeps the low bit, so second 37 gives 1 and second 38 gives
						// 0, toggling every second.
						AValue=(DateTime.Now.Second & 1);
						AText="<NAT>";
						return true;
					}
					if (ASymbol=="RND") {
						Random Rnd=new Random();
						// Next(101) returns an integer from 0 to 100 inclusive.
						AValue=Rnd.Next(101);
						AText="<NAT>";
						return true;
					}
					break;
				case "CLOCK":
					if (ASymbol=="SECONDS")   { AValue=DateTime.Now.Second;    AText="<NAT>"; return true; }
					if (ASymbol=="MINUTES")   { AValue=DateTime.Now.Minute;    AText="<NAT>"; return true; }
					if (ASymbol=="HOURS")     { AValue=DateTime.Now.Hour;      AText="<NAT>"; return true; }
					if (ASymbol=="DAYS")      { AValue=DateTime.Now.Day;       AText="<NAT>"; return true; }
					if (ASymbol=="MONTHS")    { AValue=DateTime.Now.Month;     AText="<NAT>"; return true; }
					if (ASymbol=="YEARS")     { AValue=DateTime.Now.Year;      AText="<NAT>"; return true; }
					if (ASymbol=="MILLISECONDS") { AValue=DateTime.Now.Millisecond;   AText="<NAT>"; return true; }
					// The DayOfWeek cast gives Sunday as 0 through Saturday as 6.
					if (ASymbol=="DAYOFWEEK")    { AValue=(int)DateTime.Now.DayOfWeek; AText="<NAT>"; return true; }
					if (ASymbol=="DAYOFYEAR")    { AValue=DateTime.Now.DayOfYear;      AText="<NAT>"; return true; }
					break;
				case "ALMERIA":
					if (ASymbol=="SWVERSION") { AValue=SWVERSION;			  AText="<NAT>"; return true; }
					if (ASymbol=="OSVERSION") { AValue=1;                     AText="<NAT>"; return true; }
					break;
				case "ME":
					if (ASymbol=="VALUE")     { AValue=MyValue;               AText="<NAT>"; return true; }
					if (ASymbol=="LIST")      { AValue=0;                     AText="<NAT>"; return true; }
					if (ASymbol=="ROOMTEMP") {
						// A sine with a 60-second period, amplitude 5, centred on 23, so the value
						// stays within 18 to 28; at second 15, sin(π/2)=1 gives 28.
						AValue=Math.Sin(DateTime.Now.Second*2.0*Math.PI/60.0)*5.0+23.0;
						AText="<NAT>";
						return true;
					}
					break;
				case "DEF":
					// Returns true whatever SearchDblDefinition found.
					AValue=MyGlobal.SearchDblDefinition(ASymbol);
					AText="<NAT>"; return true;
				case "L":
					// "V12" parses to index 12. An index outside 0 to MAX_LOCAL-1 yields 0 but
					// still returns true, while a non-numeric suffix such as "VX" makes int.Parse
					// throw and returns false.
					if (ASymbol.StartsWith("V")) {
						try {
							int VarNum=int.Parse(ASymbol.Substring(1));
							if ((VarNum>=0)&&(VarNum<MAX_LOCAL)) {
								AValue=LocalValues[VarNum];
								AText="<NAT>";
								return true;
							} else {
								AValue=0; AText="<NAT>"; return true;
							}
						} catch {
							AValue=0; AText="<NAT>"; return false;
						}
					}
					break;
				case "G":
					if (ASymbol.StartsWith("V")) {
						try {
							int VarNum=int.Parse(ASymbol.Substring(1));
							if ((VarNum>=0)&&(VarNum<MyGlobal.MAX_GLOBALS)) {
								AValue=MyGlobal.GlobalValues[VarNum];
								AText="<NAT>";
								return true;
							} else {
								AValue=0; AText="<NAT>"; return true;
							}
						} catch {
							AValue=0; AText="<NAT>"; return false;
						}
					}
					// "TV3" does not start with "V", so temporary variables reach this test after
					// the plain-variable test above.
					if (ASymbol.StartsWith("TV")) {
						try {
							int VarNum=int.Parse(ASymbol.Substring(2));
							if ((VarNum>=0)&&(VarNum<MyGlobal.MAX_GLOBALS)) {
								AValue=MyGlobal.GlobalTmpValues[VarNum];
								AText="<NAT>";
								return true;
							} else {
								AValue=0; AText="<NAT>"; return true;
							}
						} catch {
							AValue=0; AText="<NAT>"; return false;
						}
					}
					break;
				case "C":
					// Integer constants are searched before double constants; an unknown name
					// still returns true with 0.
					int IntVal=0;
					if (MyGlobal.SearchIntConst(ASymbol,ref IntVal)) {
						AValue=IntVal; AText="<NAT>"; return true;
					}
					if (MyGlobal.SearchDblConst(ASymbol,ref AValue)) {
						AText="<NAT>"; return true;
					}
					AValue=0; AText="<NAT>"; return true;
				case "SESSION":
					if (ASymbol.StartsWith("V")) {
						try {
							int VarNum=int.Parse(ASymbol.Substring(1));
							// No range check is made here; an index that throws is caught and
							// falls through to the false result. On success AText is not assigned,
							// so the caller's value is kept.
							AValue=MyGlobal.SessionVars[MySession,VarNum];
							return true;
						} catch {
						}
					}
					break;
				} // switch AUnit
				// Reached after any break, including units and symbols that match no case.
				AValue=0;
				AText="<NAT>";
				return false;
			case 1:
				switch (AUnit) {
				case "CLOCK":
					if (ASymbol=="CLOCK") {
						AValue=0;
						// Two-digit padding gives day 5 and month 3 as "05.03."; the year keeps
						// all its digits.
						AText=DateTime.Now.Day.ToString("00")+"."+DateTime.Now.Month.ToString("00")+
						      "."+DateTime.Now.Year.ToString("00");
						AText=AText+" "+DateTime.Now.Hour.ToString("00")+
						      ":"+DateTime.Now.Minute.ToString("00")+
							  ":"+DateTime.Now.Second.ToString("00");
						return true;
					}
					if (ASymbol=="DATE") {
						AValue=0;
						AText=DateTime.Now.Day.ToString("00")+"."+DateTime.Now.Month.ToString("00")+
						      "."+DateTime.Now.Year.ToString("00");
						return true;
					}
					if (ASymbol=="TIME") {
						AValue=0;
						AText=DateTime.Now.Hour.ToString("00")+
						      ":"+DateTime.Now.Minute.ToString("00")+
							  ":"+DateTime.Now.Second.ToString("00");
						return true;
					}
					break;
				case "ALMERIA":
					// "0.00" always prints two decimals, so 1.5 becomes "1.50".
					if (ASymbol=="SWVERSION") { AValue=0; AText="WELDEREN_"+SWVERSION.ToString("0.00"); return true; }
					if (ASymbol=="OSVERSION") { AValue=0; AText="WindowsXP"; return true; }
					if (ASymbol=="COPYRIGHT") { AValue=0; AText="(C) 2007-2015 by ALMERIA(R) und DI JP Muster,MSc"; return true; }
					if (ASymbol=="CREATOR")   { AValue=0; AText="DI Jan-Peter MUSTER"; return true; }
					break;
				case "ME":
					// The text set by SetValue; the other ME texts come from MainFrm and MyScene.
					if (ASymbol=="VALUE")    { AValue=0;  AText= MyText; return true;  }
					if (ASymbol=="TITLE")    { AValue=0;  AText= MainFrm.NewTitle; return true;  }
					if (ASymbol=="PAGE")     { AValue=0;  AText= MyScene.Name; return true;  }
					if (ASymbol=="HEADER")   { AValue=0;  AText= MainFrm.NewHeader; return true;  }
					if (ASymbol=="TEXT1")    { AValue=0;  AText= MainFrm.NewText1; return true;  }
					if (ASymbol=="TEXT2")    { AValue=0;  AText= MainFrm.NewText2; return true;  }
					break;
				case "DEF":
					AText=MyGlobal.SearchStringDefinition(ASymbol);
					AValue=0; return true;
				case "L":
					if (ASymbol.StartsWith("V")) {
						try {
							int VarNum=int.Parse(ASymbol.Substring(1));
							if ((VarNum>=0)&&(VarNum<MAX_LOCAL)) {
								// Out-of-range text indices give an empty string rather than
								// "<NAT>", but still return true.
								AValue=0; AText=LocalStrings[VarNum]; return true;
							} else {
								AValue=0; AText=""; return true;
							}
						} catch {
							AValue=0; AText="<NAT>"; return false;
						}
					}
					break;
				case "G":
					if (ASymbol.StartsWith("V")) {
						try {
							int VarNum=int.Parse(ASymbol.Substring(1));
							if ((VarNum>=0)&&(VarNum<MyGlobal.MAX_GLOBALS)) {
								AValue=0; AText=MyGlobal.GlobalStrings[VarNum]; return true;
							} else {
								AValue=0; AText=""; return true;
							}
						} catch {
							AValue=0; AText="<NAT>"; return false;
						}
					}
					if (ASymbol.StartsWith("TV")) {
						try {
							int VarNum=int.Parse(ASymbol.Substring(2));
							if ((VarNum>=0)&&(VarNum<MyGlobal.MAX_GLOBALS)) {
								AValue=0; AText=MyGlobal.GlobalTmpStrings[VarNum]; return true;
							} else {
								AValue=0; AText=""; return true;
							}
						} catch {
							AValue=0; AText="<NAT>"; return false;
						}
					}
					break;
				case "C":
					if (MyGlobal.SearchStringConst(ASymbol,ref AText)) {
						AValue=0; return true;
					}
					// Unknown string constants still return true, with "<NAT>".
					AValue=0; AText="<NAT>"; return true;
				case "SESSION":
					if (ASymbol.StartsWith("V")) {
						try {
							int VarNum=int.Parse(ASymbol.Substring(1));
							// Same handling as the numeric session lookup: AText changes only on
							// success, and any exception leads to false.
							AText=MyGlobal.SessionTexts[MySession,VarNum];
							return true;
						} catch {
						}
					}
					break;
				}
				AValue=0;
				AText="<NAT>";
				return false;
			}
			// Every path must assign the ref parameters and return, and the int switch has no
			// default case.
			AValue=0;
			AText="<NAT>";
			return false;
		}
			
		/// <summary>
		/// The stored pair is what ME.VALUE returns in the numeric and text branches.
		/// </summary>
		public void SetValue(double AValue,String AText) {
			
			MyValue=AValue;
			MyText=AText;
			
		}
		
		/// <summary>
		/// Selects the first index into SessionVars and SessionTexts for SESSION lookups.
		/// </summary>
		public void SetSession(int ASession) {
			
			MySession=ASession;
			
		}
		
	}
}
