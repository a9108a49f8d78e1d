using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

namespace WELDEREN
{
	public class FileScanner
	{
	private string file;
	private string shortfile;
	private string Line;
	private int LineNr;
	private System.IO.StreamReader fileR;
	private int TemplateLine;
	private string[] TemplateLines;
	private int TemplateStartLine;
	private string TemplateName="";

	public FileScanner()
	{
		Line="";
		file="";
		shortfile="";
		fileR=null;
		LineNr=0;
	}
	~FileScanner()
	{
		Close();
	}
	public string GetTemplateName()
	{
		return TemplateName;
	}
	public void LoadTemplate(string AName, string[] ATemplate, int AStartLine)
	{
		TemplateStartLine=AStartLine;
		TemplateName=AName;
		TemplateLines=new string[ATemplate.Length];
		for (int i=0; i<ATemplate.Length; i++)
		{
			TemplateLines[i]=ATemplate[i];
		}
		TemplateLine=0;
	}

	public int GetAsc(string z)
	{
		if (z=="0") return 0;
		else if (z=="1") return 1;
		else if (z=="2") return 2;
		else if (z=="3") return 3;
		else if (z=="4") return 4;
		else if (z=="5") return 5;
		else if (z=="6") return 6;
		else if (z=="7") return 7;
		else if (z=="8") return 8;
		else if (z=="9") return 9;
		else return 0;
	}
	public double CvtDbl(string x)
	{
		double res;
		bool sign;
		int i;
		int s=0;
		int pp=0;
		string ch;
		res=0.0;
		sign=false;
		i=0;
		while (i<x.Length)
		{
			ch=x.Substring(i,1);
			switch (s)
			{
			case 0:
				if (ch=="+") { s=1; sign=false; }
				else if (ch=="-") { s=1; sign=true; }
				else if (ch[0]>=48 && ch[0]<=57) { s=1; res=res*10.0+GetAsc(ch); }
				break;
			case 1:
				if (ch[0]>=48 && ch[0]<=57) { s=1; res=res*10.0+GetAsc(ch); }
				else if (ch=="," || ch==".") { s=100; }
				break;
			case 100:
				if (ch[0]>=48 && ch[0]<=57) { res=res*10.0+GetAsc(ch); pp++; }
				else return 0.0;
				break;
			}
			i++;
		}
		if (pp>0)
		{
			for (i=0; i<pp; i++) res=res/10.0;
		}
		if (sign) res=-res;
		return res;
	}
	public int CvtInt(string x)
	{
		int res;
		bool sign;
		int i;
		int s=0;
		string ch;
		res=0;
		sign=false;
		for (i=0; i<x.Length; i++)
		{
			ch=x.Substring(i,1);
			switch (s)
			{
			case 0:
				if (ch=="+") { s=1; sign=false; }
				else if (ch=="-") { s=1; sign=true; }
				else if (ch[0]>=48 && ch[0]<=57) { s=1; res=res*10+GetAsc(ch); }
				break;
			case 1:
				if (ch[0]>=48 && ch[0]<=57) { s=1; res=res*10+GetAsc(ch); }
				else { return 0; }
				break;
			}
		}
		if (sign) res=-res;
		return res;
	}
	public bool Open(string AFile, string AShortFile)
	{
		file=AFile;
		shortfile=AShortFile;
		Line="";

		try
		{
			fileR=new System.IO.StreamReader(file,System.Text.Encoding.Default);
		}
		catch (Exception)
		{
			fileR=null;
			return false;
		}
		return true;
	}
	public string GetFileName()
	{
		return file;
	}
	public string GetShortFileName()
	{
		return shortfile;
	}
	public void Close()
	{
		if (fileR==null) return;
		fileR.Close();
	}
	public void SearchForFunction(string AFunction, string AArgument)
	{
		string str;
		string res;
		int pos;
		int i;
		int op;
		int pp;
		str=ReadLine();
		AFunction+="(";
		while(true)
		{
			pos=str.ToUpper().IndexOf(AFunction);
			if (pos<0) return;

			op=1;
			res=AFunction;
			for (i=pos+AFunction.Length; i<str.Length; i++)
			{
				res=res+str[i];
				if (str[i]=='(') op++;
				if (str[i]==')') op--;
				if (op==0) break;
			}
			str=(i<str.Length)?str.Substring(i+1,str.Length-i-1):"";

			if (AArgument!="")
			{
				pp=res.ToUpper().IndexOf(AArgument);
				if (pp>=0)
				{
					Console.WriteLine(file + "(" + LineNr + ")# " + res);
				}
			}
			else
			{
				Console.WriteLine(file + "(" + LineNr + ")# " + res);
			}
		}
	}
	public void SearchForConstant(string AArgument)
	{
		string str;
		string res;
		int pos;
		int i;
		int pp;
		str=ReadLine();
		while(true)
		{
			pos=str.ToUpper().IndexOf("C!A!");
			if (pos<0) break;
			res="C!A!";

			for (i=pos+4; i<str.Length; i++)
			{
				if ((str[i]>=97 && str[i]<=122) || 
					(str[i]>=65 && str[i]<=90) || 
					(str[i]>=48 && str[i]<=57) || 
					(str[i]==46) || 
					(str[i]==95) || 
					(str[i]==228) || 
					(str[i]==246) || 
					(str[i]==252) || 
					(str[i]==223) || 
					(str[i]==196) || 
					(str[i]==214) || 
					(str[i]==220))
				{
					res+=str[i];
				}
				else
				{
					break;
				}
			}
			str=(i<str.Length)?str.Substring(i+1,str.Length-i-1):"";

			if (AArgument!="")
			{
				pp=res.ToUpper().IndexOf(AArgument);
				if (pp>=0)
				{
					Console.WriteLine(file + "(" + LineNr + ")# " + res);
				}
			}
			else
			{
				Console.WriteLine(file + "(" + LineNr + ")# " + res);
			}
		}

		str=ReadLine();
		while(true)
		{
			pos=str.ToUpper().IndexOf("C!T!");
			if (pos<0) break;

			res="C!T!";
			for (i=pos+4; i<str.Length; i++)
			{
				if ((str[i]>=97 && str[i]<=122) || 
					(str[i]>=65 && str[i]<=90) || 
					(str[i]>=48 && str[i]<=57) || 
					(str[i]==46) || 
					(str[i]==95) || 
					(str[i]==228) || 
					(str[i]==246) || 
					(str[i]==252) || 
					(str[i]==223) || 
					(str[i]==196) || 
					(str[i]==214) || 
					(str[i]==220))
				{
					res+=str[i];
				}
				else
				{
					break;
				}
			}
			str=(i<str.Length)?str.Substring(i+1,str.Length-i-1):"";

			if (AArgument!="")
			{
				pp=res.ToUpper().IndexOf(AArgument);
				if (pp>=0)
				{
					Console.WriteLine(file + "(" + LineNr + ")# " + res);
				}
			}
			else
			{
				Console.WriteLine(file + "(" + LineNr + ")# " + res);
			}
		}
	}
	public void SearchForGlobal(string AArgument)
	{
		string str;
		string res;
		int pos;
		int i;
		int pp;
		str=ReadLine();
		while(true)
		{
			pos=str.ToUpper().IndexOf("G!A!");
			if (pos<0) break;
			res="G!A!";

			for (i=pos+4; i<str.Length; i++)
			{
				if ((str[i]>=97 && str[i]<=122) || 
					(str[i]>=65 && str[i]<=90) || 
					(str[i]>=48 && str[i]<=57) || 
					(str[i]==46) || 
					(str[i]==95) || 
					(str[i]==228) || 
					(str[i]==246) || 
					(str[i]==252) || 
					(str[i]==223) || 
					(str[i]==196) || 
					(str[i]==214) || 
					(str[i]==220))
				{
					res+=str[i];
				}
				else
				{
					break;
				}
			}
			str=(i<str.Length)?str.Substring(i+1,str.Length-i-1):"";

			if (AArgument!="")
			{
				pp=res.ToUpper().IndexOf(AArgument);
				if (pp>=0)
				{
					Console.WriteLine(file + "(" + LineNr + ")# " + res);
				}
			}
			else
			{
				Console.WriteLine(file + "(" + LineNr + ")# " + res);
			}
		}

		str=ReadLine();
		while(true)
		{
			pos=str.ToUpper().IndexOf("G!T!");
			if (pos<0) break;

			res="G!T!";
			for (i=pos+4; i<str.Length; i++)
			{
				if ((str[i]>=97 && str[i]<=122) || 
					(str[i]>=65 && str[i]<=90) || 
					(str[i]>=48 && str[i]<=57) || 
					(str[i]==46) || 
					(str[i]==95) || 
					(str[i]==228) || 
					(str[i]==246) || 
					(str[i]==252) || 
					(str[i]==223) || 
					(str[i]==196) || 
					(str[i]==214) || 
					(str[i]==220))
				{
					res+=str[i];
				}
				else
				{
					break;
				}
			}
			str=(i<str.Length)?str.Substring(i+1,str.Length-i-1):"";

			if (AArgument!="")
			{
				pp=res.ToUpper().IndexOf(AArgument);
				if (pp>=0)
				{
					Console.WriteLine(file + "(" + LineNr + ")# " + res);
				}
			}
			else
			{
				Console.WriteLine(file + "(" + LineNr + ")# " + res);
			}
		}
	}
	public void SearchForDefs(string AArgument)
	{
		string str;
		string res;
		int pos;
		int i;
		int pp;
		str=ReadLine();
		while(true)
		{
			pos=str.ToUpper().IndexOf("DEF!A!");
			if (pos<0) break;
			res="DEF!A!";

			for (i=pos+6; i<str.Length; i++)
			{
				if ((str[i]>=97 && str[i]<=122) || 
					(str[i]>=65 && str[i]<=90) || 
					(str[i]>=48 && str[i]<=57) || 
					(str[i]==46) || 
					(str[i]==95) || 
					(str[i]==228) || 
					(str[i]==246) || 
					(str[i]==252) || 
					(str[i]==223) || 
					(str[i]==196) || 
					(str[i]==214) || 
					(str[i]==220))
				{
					res+=str[i];
				}
				else
				{
					break;
				}
			}
			str=(i<str.Length)?str.Substring(i+1,str.Length-i-1):"";

			if (AArgument!="")
			{
				pp=res.ToUpper().IndexOf(AArgument);
				if (pp>=0)
				{
					Console.WriteLine(file + "(" + LineNr + ")# " + res);
				}
			}
			else
			{
				Console.WriteLine(file + "(" + LineNr + ")# " + res);
			}
		}

		str=ReadLine();
		while(true)
		{
			pos=str.ToUpper().IndexOf("DEF!T!");
			if (pos<0) break;

			res="DEF!T!";
			for (i=pos+6; i<str.Length; i++)
			{
				if ((str[i]>=97 && str[i]<=122) || 
					(str[i]>=65 && str[i]<=90) || 
					(str[i]>=48 && str[i]<=57) || 
					(str[i]==46) || 
					(str[i]==95) || 
					(str[i]==228) || 
					(str[i]==246) || 
					(str[i]==252) || 
					(str[i]==223) || 
					(str[i]==196) || 
					(str[i]==214) || 
					(str[i]==220))
				{
					res+=str[i];
				}
				else
				{
					break;
				}
			}
			str=(i<str.Length)?str.Substring(i+1,str.Length-i-1):"";

			if (AArgument!="")
			{
				pp=res.ToUpper().IndexOf(AArgument);
				if (pp>=0)
				{
					Console.WriteLine(file + "(" + LineNr + ")# " + res);
				}
			}
			else
			{
				Console.WriteLine(file + "(" + LineNr + ")# " + res);
			}
		}
	}
	public bool InTemplate()
	{
		if (TemplateLines!=null) return true;
		return false;
	}
	public int GetTemplateLine()
	{
		if (TemplateLines!=null) return TemplateLine+TemplateStartLine;
		return 0;
	}
	public bool NextLine()
	{
		if (TemplateLines!=null)
		{
			if (TemplateLine<TemplateLines.Length)
			{
				Line=TemplateLines[TemplateLine++];
				return true;
			}
			TemplateLines=null;
			TemplateName="";
		}
		LineNr++;
		try
		{
			Line=fileR.ReadLine();
			if (Line==null) return false;
			Line.Trim();
			if (MainFrm.DoSpecial!=0)
			{
				if (MainFrm.DoSpecialCommand=="SCENES")
				{
					SearchForFunction("LINKTO", MainFrm.DoSpecialArgument);
				}
				else if (MainFrm.DoSpecialCommand=="KNX")
				{
					SearchForFunction("KNX", MainFrm.DoSpecialArgument);
				}
				else if (MainFrm.DoSpecialCommand=="CONSTS")
				{
					SearchForConstant(MainFrm.DoSpecialArgument);
				}
				else if (MainFrm.DoSpecialCommand=="GLOBALS")
				{
					SearchForGlobal(MainFrm.DoSpecialArgument);
				}
				else if (MainFrm.DoSpecialCommand=="DEFS")
				{
					SearchForDefs(MainFrm.DoSpecialArgument);
				}
			}
			if (Line==null) return false;
		}
		catch
		{
			return false;
		}
		return true;
	}
	public int GetLine()
	{
		return LineNr;
	}
	public string ReadLine()
	{
		return Line;
	}
	public void IgnoreBlanks()
	{
		while (Line.Length>0)
		{
			if (Line.StartsWith(" ") || Line.StartsWith("\t"))
			{
				Line=Line.Remove(0, 1);
			}
			else
			{
				break;
			}
		}
	}
	public bool CheckString(string AToken, ref string AStrValue)
	{
		string token1, token2, token3;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + " ";
		token3=AToken + "(";
		AStrValue="";

		if (Line.StartsWith(token1) || Line.StartsWith(token2) || Line.StartsWith(token3))
		{
			if (Line.StartsWith(token3))
			{
				canclose=true;
			}
			Scanner scan=new Scanner();

			scan.Load(Line.Substring(token1.Length, Line.Length-token1.Length));
			if (!scan.ScanText(ref AStrValue))
			{
				return false;
			}
			if (canclose)
			{
				if (!scan.ScanToken(")"))
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}
	public bool CheckLine(string AToken, ref string AStrValue)
	{
		string token1, token2, token3;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + " ";
		token3=AToken + "(";
		AStrValue="";

		Line=Line.Trim();
		while(Line.EndsWith("\t"))
		{
			Line=Line.Substring(0,Line.Length-1);
		}

		if (Line.StartsWith(token1) || Line.StartsWith(token2) || Line.StartsWith(token3))
		{
			if (Line.StartsWith(token3))
			{
				canclose=true;
			}

			AStrValue=Line.Substring(token1.Length, Line.Length-token1.Length);

			if (canclose)
			{
				if (AStrValue.Substring(AStrValue.Length-1, 1)!=")")
				{
					return false;
				}
				AStrValue=AStrValue.Substring(0, AStrValue.Length-1);
			}
			return true;
		}
		return false;
	}
	public bool CheckIP(string AToken, ref long AIPValue, ref string AIPString)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AIPValue=0;
		AIPString="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AIPString=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AIPString);
				if (!sc.ScanIP(ref AIPValue))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				sc=null;
				return true;
			}
		}
		return false;
	}
	public bool CheckMODBUS(string AToken, ref long AIPValue, ref string AIPString, ref int APort, ref int AUnit)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AIPValue=0;
		AIPString="";
		APort=0;
		AUnit=0;
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AIPString=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AIPString);
				if (!sc.ScanIP(ref AIPValue))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref APort))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AUnit))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				long w, x, y, z;
				w=AIPValue&0xFF;
				x=(AIPValue>>8)&0xFF;
				y=(AIPValue>>16)&0xFF;
				z=(AIPValue>>24)&0xFF;
				AIPString=w.ToString() 
					+ "." + x.ToString() 
					+ "." + y.ToString() 
					+ "." + z.ToString();

				sc=null;
				return true;
			}
		}
		return false;
	}
	public bool CheckMODBUSorConsts(string AToken, ref long AIPValue, ref string AIPString, ref int APort, ref int AUnit, ref string AConstValue1, ref string AConstValue2, ref string AConstValue3)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AIPValue=0;
		AIPString="";
		APort=0;
		AUnit=0;
		AConstValue1="";
		AConstValue2="";
		AConstValue3="";

		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AIPString=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AIPString);
				if (!sc.ScanIP(ref AIPValue) && !sc.ScanName(ref AConstValue1))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref APort) && !sc.ScanName(ref AConstValue2))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AUnit) && !sc.ScanName(ref AConstValue3))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				long w, x, y, z;
				w=AIPValue&0xFF;
				x=(AIPValue>>8)&0xFF;
				y=(AIPValue>>16)&0xFF;
				z=(AIPValue>>24)&0xFF;
				AIPString=w.ToString() 
					+ "." + x.ToString() 
					+ "." + y.ToString() 
					+ "." + z.ToString();

				sc=null;
				return true;
			}
		}
		return false;
	}
	public bool CheckSOCKET(string AToken, ref long AIPValue, ref string AIPString, ref int APort)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AIPValue=0;
		AIPString="";
		APort=0;
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AIPString=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AIPString);
				if (!sc.ScanIP(ref AIPValue))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref APort))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				long w, x, y, z;
				w=AIPValue&0xFF;
				x=(AIPValue>>8)&0xFF;
				y=(AIPValue>>16)&0xFF;
				z=(AIPValue>>24)&0xFF;
				AIPString=w.ToString() 
					+ "." + x.ToString() 
					+ "." + y.ToString() 
					+ "." + z.ToString();

				sc=null;
				return true;
			}
		}
		return false;
	}

	public bool CheckTwoInts(string AToken, ref int AIntValue1, ref int AIntValue2)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				string str=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(str);
				if (!sc.ScanInteger(ref AIntValue1))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AIntValue2))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}
	
	public bool CheckTwoStrings(string AToken, ref string AStrValue, ref string AStrValue1)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AStrValue="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AStrValue=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AStrValue);
				if (!sc.ScanText(ref AStrValue))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanText(ref AStrValue1))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}

	public bool CheckThreeStrings(string AToken, ref string AStrValue, ref string AStrValue1, ref string AStrValue2)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AStrValue="";
		AStrValue1="";
		AStrValue2="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AStrValue=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AStrValue);
				if (!sc.ScanText(ref AStrValue))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanText(ref AStrValue1))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanText(ref AStrValue2))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}

	public bool CheckTwoStringsOrTwoConsts(string AToken, ref string AStrValue, ref string AStrValue1, ref string AConstName, ref string AConstName1)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AStrValue="";
		AConstName="";
		AConstName1="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AStrValue=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AStrValue);
				if (!sc.ScanText(ref AStrValue) && !sc.ScanName(ref AConstName))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanText(ref AStrValue1) && !sc.ScanName(ref AConstName1))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}
	public bool CheckTwoStringsOrConst(string AToken, ref string AStrValue, ref string AStrValue1, ref string AConstValue)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AStrValue="";
		AConstValue="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AStrValue=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AStrValue);
				if (!sc.ScanText(ref AStrValue))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanText(ref AStrValue1) && !sc.ScanName(ref AConstValue))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}

	public bool CheckOneStringOrConst(string AToken, ref string AStrValue, ref string AConstValue)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AStrValue="";
		AConstValue="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AStrValue=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AStrValue);
				if (!sc.ScanText(ref AStrValue) && !sc.ScanName(ref AConstValue))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}


	public bool CheckOneStringOneInteger(string AToken, ref string AStrValue, ref int AIntValue)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AStrValue="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AStrValue=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AStrValue);
				if (!sc.ScanText(ref AStrValue))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AIntValue))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}

	public bool CheckOneStringOneIntegerOrConst(string AToken, ref string AStrValue, ref int AIntValue, ref string AStrValue1)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AStrValue="";
		AStrValue1="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AStrValue=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AStrValue);
				if (!sc.ScanText(ref AStrValue))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AIntValue) && !sc.ScanName(ref AStrValue1))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}

	public bool CheckThreeStringsThreeIntegersA(string AToken, ref string AStrValue1, ref string AStrValue2,
		ref string AStrValue3, ref int AIntValue1, ref int AIntValue2, ref int AIntValue3)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AStrValue1="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AStrValue1=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AStrValue1);
				if (!sc.ScanText(ref AStrValue1))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AIntValue1))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanText(ref AStrValue2))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AIntValue2))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanText(ref AStrValue3))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AIntValue3))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}
	public bool CheckOneStringOneFloat(string AToken, ref string AStrValue, ref double AFloatValue)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AStrValue="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AStrValue=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AStrValue);
				if (!sc.ScanText(ref AStrValue))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanFloat(ref AFloatValue))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}

	public bool CheckOneStringOneFloatOrConst(string AToken, ref string AStrValue, ref double AFloatValue, ref string AConstValue)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AStrValue="";
		AConstValue="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AStrValue=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AStrValue);
				if (!sc.ScanText(ref AStrValue))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanFloat(ref AFloatValue) && !sc.ScanName(ref AConstValue))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}

	public bool CheckTwoStringOneInteger(string AToken, ref string AStrValue, ref string AStrValue1, ref int AIntValue)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AStrValue="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AStrValue=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AStrValue);
				if (!sc.ScanText(ref AStrValue))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanText(ref AStrValue1))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AIntValue))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}
	public bool CheckTwoStringTwoInteger(string AToken, ref string AStrValue, ref string AStrValue1, ref int AIntValue1, ref int AIntValue2)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AStrValue="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AStrValue=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AStrValue);
				if (!sc.ScanText(ref AStrValue))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanText(ref AStrValue1))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AIntValue1))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AIntValue2))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}
	public bool CheckTwoStringOneIntegerOrConst(string AToken, ref string AStrValue, ref string AStrValue1, ref int AIntValue, ref string AConstName)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AStrValue="";
		AConstName="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				AStrValue=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AStrValue);
				if (!sc.ScanText(ref AStrValue))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanText(ref AStrValue1))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AIntValue) && !sc.ScanName(ref AConstName))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}
	public bool CheckOneInteger(string AToken, ref int AIntValue)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AIntValue=0;
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				string str=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(str);
				if (sc.ScanHex(ref AIntValue))
				{
					return true;
				}
				if (!sc.ScanNumber(ref AIntValue))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}
	public bool CheckThreeFloats(string AToken, ref double AValue1, ref double AValue2, ref double AValue3)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AValue1=0.0;
		AValue2=0.0;
		AValue3=0.0;
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}

				string str=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(str);
				if (!sc.ScanFloat(ref AValue1))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanFloat(ref AValue2))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanFloat(ref AValue3))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}
	public bool CheckFourIntegers(string AToken, ref int AValue1, ref int AValue2, ref int AValue3, ref int AValue4)
	{
		string str;
		string token2="";
		string token3="";
		bool canclose=false;

		token3=AToken + "=";
		token2=AToken + "(";
		AValue1=0;
		AValue2=0;
		AValue3=0;
		AValue4=0;
		if (Line.Length>=token3.Length)
		{
			if (Line.Substring(0, token3.Length)==token3 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}
				str=Line.Substring(token3.Length, Line.Length-token3.Length);
				Scanner sc=new Scanner();
				sc.Load(str);
				if (!sc.ScanInteger(ref AValue1))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AValue2))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AValue3))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanInteger(ref AValue4))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}
	public bool CheckThreeFloatsOrConsts(string AToken, ref double AValue1, ref double AValue2, ref double AValue3, ref string AConstValue1, ref string AConstValue2, ref string AConstValue3)
	{
		string str;
		string token2="";
		string token3="";
		bool canclose=false;

		token3=AToken + "=";
		token2=AToken + "(";
		AValue1=0.0;
		AValue2=0.0;
		AValue3=0.0;
		AConstValue1="";
		AConstValue2="";
		AConstValue3="";
		if (Line.Length>=token3.Length)
		{
			if (Line.Substring(0, token3.Length)==token3 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}
				str=Line.Substring(token3.Length, Line.Length-token3.Length);
				Scanner sc=new Scanner();
				sc.Load(str);
				if (!sc.ScanFloat(ref AValue1) && !sc.ScanName(ref AConstValue1))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanFloat(ref AValue2) && !sc.ScanName(ref AConstValue2))
				{
					return false;
				}
				if (!sc.ScanToken(",") && !sc.ScanToken(";"))
				{
					return false;
				}
				if (!sc.ScanFloat(ref AValue3) && !sc.ScanName(ref AConstValue3))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}
	public bool CheckOneString(string AToken, ref string AStrValue)
	{
		string token1, token2;
		bool canclose=false;

		token1=AToken + "=";
		token2=AToken + "(";
		AStrValue="";
		if (Line.Length>=token1.Length)
		{
			if (Line.Substring(0, token1.Length)==token1 || Line.Substring(0, token2.Length)==token2)
			{
				if (Line.Substring(0, token2.Length)==token2)
				{
					canclose=true;
				}
				AStrValue=Line.Substring(token1.Length, Line.Length-token1.Length);
				Scanner sc=new Scanner();
				sc.Load(AStrValue);
				if (!sc.ScanText(ref AStrValue))
				{
					return false;
				}
				if (canclose)
				{
					if (!sc.ScanToken(")"))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}
	public bool ReadToken(ref string AToken)
	{
		int pos;
		pos=Line.IndexOf('(');
		if (pos!=-1)
		{
			AToken=Line.Substring(0, pos);
			return true;
		}
		pos=Line.IndexOf(' ');
		if (pos!=-1)
		{
			AToken=Line.Substring(0, pos);
			return true;
		}
		pos=Line.IndexOf('\t');
		if (pos!=-1)
		{
			AToken=Line.Substring(0, pos);
			return true;
		}
		if (Line.Trim()=="")
		{
			return false;
		}
		AToken=Line;
		return true;
	}
	public bool CheckToken(string AToken)
	{
		if (Line.Length>=AToken.Length)
		{
			if (Line.Substring(0, AToken.Length)==AToken)
			{
				return true;
			}
		}
		return false;
	}
	public bool CheckIntegerOrString(string AToken, ref int AIntValue, ref string AStrValue)
	{
		AToken+="=";
		AIntValue=0;
		AStrValue="";
		if (Line.Length>=AToken.Length)
		{
			if (Line.Substring(0, AToken.Length)==AToken)
			{
				string str=Line.Substring(AToken.Length, Line.Length-AToken.Length);
				try
				{
					AIntValue=int.Parse(str);
				}
				catch
				{
					AStrValue=str;
				}
				return true;
			}
		}
		return false;
	}
	public bool CheckInteger(string AToken, ref int AIntValue)
	{
		AToken+="=";
		AIntValue=0;
		if (Line.Length>=AToken.Length)
		{
			if (Line.Substring(0, AToken.Length)==AToken)
			{
				string str=Line.Substring(AToken.Length, Line.Length-AToken.Length);
				AIntValue=CvtInt(str);
				return true;
			}
		}
		return false;
	}
	public bool CheckFloat(string AToken, ref double AFloatValue)
	{
		AToken+="=";
		AFloatValue=0.0;
		if (Line.Length>=AToken.Length)
		{
			if (Line.Substring(0, AToken.Length)==AToken)
			{
				string str=Line.Substring(AToken.Length, Line.Length-AToken.Length);
				AFloatValue=CvtDbl(str);
				return true;
			}
		}
		return false;
	}

	public bool ParseStringToken(string AToken, ref string AValue)
	{
		Scanner sc=new Scanner();
		sc.Load(Line);
		sc.ScanDelimiter();
		if (!sc.ScanToken(AToken + "("))
		{
			return false;
		}
		if (!sc.ScanText(ref AValue))
		{
			return false;
		}
		if (!sc.ScanToken(")"))
		{
			return false;
		}
		return true;
	}
	public bool ParseExprToken(string AToken, ref string AValue)
	{
		int r=1;
		AValue="";
		if (!Line.StartsWith(AToken + "("))
		{
			return false;
		}
		Line=Line.Substring(AToken.Length+1, Line.Length-AToken.Length-1);
		int lines=0;
		int l=GetLine();
		for (int i=0; i<Line.Length; i++)
		{
			if (Line[i]=='(') r++;
			if (Line[i]==')') r--;
			if (r==0) break;
			AValue+=Line[i];
		}
		if (r!=0)
		{
			AValue=AValue.Trim();
			if (AValue!="") AValue+="\r\n";
			while (NextLine()) 
			{
				lines++;
				for (int i=0; i<Line.Length; i++)
				{
					if (Line[i]=='(') r++;
					if (Line[i]==')') r--;
					if (r==0) break;
					AValue+=Line[i];
				}
				AValue=AValue.Trim();
				AValue+="\r\n";
				if (r==0) break;
				if (lines>1000)
				{
					if (MainFrm.DoCompile!=0)
					{
						Console.WriteLine(file + "(" + LineNr + "):EXPRTOKEN:" + ReadLine());
						Console.WriteLine(file + "(" + l + "):EXPRTOKEN:Too many lines for expression starting in line " + l);
					}
					else
					{
						MessageBox.Show("FEHLER:Zuviele Zeilen für Ausdruck, der in Zeile " + l + " begonnen hat", "AUSDRUCKFEHLER");
						Application.Exit();
					}
					return false;
				}
			}
		}
		return true;
	}
	public bool ParseExprMacro(string AToken, ref string AMacro, ref string AValue)
	{
		Scanner sc = new Scanner();
		int r=1;
		AValue="";
		if (!Line.StartsWith(AToken + "("))
		{
			return false;
		}
		Line=Line.Substring(AToken.Length+1, Line.Length-AToken.Length-1);
		sc.Load(Line);
		sc.ScanDelimiter();
		if (!sc.ScanName(ref AMacro))
		{
			return false;
		}
		if (!sc.ScanToken(";"))
		{
			return false;
		}
		Line=sc.GetText();
		for (int i=0; i<Line.Length; i++)
		{
			if (Line[i]=='(') r++;
			if (Line[i]==')') r--;
			if (r==0) break;
			AValue+=Line[i];
		}
		if (r!=0)
		{
			while (NextLine()) 
			{
				if (MainFrm.DoCompile!=0)
				{
					Console.WriteLine(file + "(" + LineNr + "):EXPR_MACRO:" + ReadLine());
				}
				for (int i=0; i<Line.Length; i++)
				{
					if (Line[i]=='(') r++;
					if (Line[i]==')') r--;
					if (r==0) break;
					AValue+=Line[i];
				}
				if (r==0) break;
			}
		}
		return true;
	}
	public bool ParseNameToken(string AToken, ref string AValue)
	{
		Scanner sc=new Scanner();
		sc.Load(Line);
		sc.ScanDelimiter();
		if (!sc.ScanToken(AToken + "("))
		{
			return false;
		}
		if (!sc.ScanName(ref AValue))
		{
			return false;
		}
		if (!sc.ScanToken(")"))
		{
			return false;
		}
		return true;
	}
	public bool ParseIntToken(string AToken, ref int AValue)
	{
		Scanner sc=new Scanner();
		sc.Load(Line);
		sc.ScanDelimiter();
		if (!sc.ScanToken(AToken + "("))
		{
			return false;
		}
		if (!sc.ScanHex(ref AValue))
		{
			if (!sc.ScanInteger(ref AValue))
			{
				return false;
			}
		}
		if (!sc.ScanToken(")"))
		{
			return false;
		}
		return true;
	}
	public bool ParseFontToken(string AToken, ref string AName, ref float ASize, ref FontStyle AStyle)
	{
		string str="";
		AName="Arial";
		ASize=8.0F;
		AStyle=FontStyle.Regular;
		Scanner sc=new Scanner();
		sc.Load(Line);
		sc.ScanDelimiter();
		if (!sc.ScanToken(AToken + "("))
		{
			return false;
		}
		if (!sc.ScanText(ref AName))
		{
			return false;
		}
		if (!sc.ScanToken(",") && !sc.ScanToken(";"))
		{
			return false;
		}
		if (!sc.ScanOnlyFloat(ref ASize))
		{
			return false;
		}
		if (sc.ScanToken(","))
		{
			if (!sc.ScanName(ref str))
			{
				return false;
			}
			str=str.ToUpper();
			if (str=="ITALIC") AStyle=FontStyle.Italic;
			else if (str=="BOLD") AStyle=FontStyle.Bold;
			else if (str=="STRIKEOUT") AStyle=FontStyle.Strikeout;
			else if (str=="UNDERLINE") AStyle=FontStyle.Underline;
			else if (str=="REGULAR") AStyle=FontStyle.Regular;
		}
		else if (sc.ScanToken(";"))
		{
			if (!sc.ScanName(ref str))
			{
				return false;
			}
			str=str.ToUpper();
			if (str=="ITALIC") AStyle=FontStyle.Italic;
			else if (str=="BOLD") AStyle=FontStyle.Bold;
			else if (str=="STRIKEOUT") AStyle=FontStyle.Strikeout;
			else if (str=="UNDERLINE") AStyle=FontStyle.Underline;
			else if (str=="REGULAR") AStyle=FontStyle.Regular;
		}
		if (!sc.ScanToken(")"))
		{
			return false;
		}
		return true;
	}
	public bool ParseTwoIntsToken(string AToken, ref int AValue1, ref int AValue2)
	{
		Scanner sc=new Scanner();
		sc.Load(Line);
		sc.ScanDelimiter();
		if (!sc.ScanToken(AToken + "("))
		{
			return false;
		}
		if (!sc.ScanInteger(ref AValue1))
		{
			return false;
		}
		if (!sc.ScanToken(",") && !sc.ScanToken(";"))
		{
			return false;
		}
		if (!sc.ScanInteger(ref AValue2))
		{
			return false;
		}
		if (!sc.ScanToken(")"))
		{
			return false;
		}
		return true;
	}
	public bool ParseFourIntsToken(string AToken, ref int AValue1, ref int AValue2, ref int AValue3, ref int AValue4)
	{
		Scanner sc=new Scanner();
		sc.Load(Line);
		sc.ScanDelimiter();
		if (!sc.ScanToken(AToken + "("))
		{
			return false;
		}
		if (!sc.ScanInteger(ref AValue1))
		{
			return false;
		}
		if (!sc.ScanToken(",") && !sc.ScanToken(";"))
		{
			return false;
		}
		if (!sc.ScanInteger(ref AValue2))
		{
			return false;
		}
		if (!sc.ScanToken(",") && !sc.ScanToken(";"))
		{
			return false;
		}
		if (!sc.ScanInteger(ref AValue3))
		{
			return false;
		}
		if (!sc.ScanToken(",") && !sc.ScanToken(";"))
		{
			return false;
		}
		if (!sc.ScanInteger(ref AValue4))
		{
			return false;
		}
		if (!sc.ScanToken(")"))
		{
			return false;
		}
		return true;
	}
	public bool ParseColorToken(string AToken, ref Color AColor)
	{
		string str="";
		int r=0;
		int g=0;
		int b=0;
		Scanner sc=new Scanner();
		sc.Load(Line);
		sc.ScanDelimiter();
		if (!sc.ScanToken(AToken + "("))
		{
			return false;
		}
		if (!sc.ScanName(ref str))
		{
			if (!sc.ScanHex(ref r))
			{
				if (!sc.ScanInteger(ref r))
				{
					return false;
				}
			}
			if (!sc.ScanToken(",") && !sc.ScanToken(";") && !sc.ScanToken("#"))
			{
				return false;
			}
			if (!sc.ScanHex(ref g))
			{
				if (!sc.ScanInteger(ref g))
				{
					return false;
				}
			}
			if (!sc.ScanToken(",") && !sc.ScanToken(";") && !sc.ScanToken("#"))
			{
				return false;
			}
			if (!sc.ScanHex(ref b))
			{
				if (!sc.ScanInteger(ref b))
				{
					return false;
				}
			}
		}
		if (!sc.ScanToken(")"))
		{
			return false;
		}
		if (str!="")
		{
			str=str.ToUpper();
			if (str=="WHITE") AColor=Color.White;
			else if (str=="RED") AColor=Color.Red;
			else if (str=="DARKRED") AColor=Color.DarkRed;
			else if (str=="GREEN") AColor=Color.Green;
			else if (str=="DARKGREEN") AColor=Color.DarkGreen;
			else if (str=="BLACK") AColor=Color.Black;
			else if (str=="BLUE") AColor=Color.Blue;
			else if (str=="ORANGE") AColor=Color.Orange;
			else if (str=="DARKBLUE") AColor=Color.DarkBlue;
			else if (str=="YELLOW") AColor=Color.Yellow;
			else if (str=="VIOLET") AColor=Color.Violet;
			else if (str=="SILVER") AColor=Color.Silver;
			else if (str=="GOLD") AColor=Color.Gold;
			else if (str=="GRAY") AColor=Color.Gray;
			else if (str=="LIGHTGRAY") AColor=Color.LightGray;
			else
			{
				AColor=Color.White;
			}
		}
		else
		{
			AColor=Color.FromArgb(r, g, b);
		}
		return true;
	}
	}
}
