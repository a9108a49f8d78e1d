/*
 * Converts colour text to System.Drawing colours, persists numeric and text globals to a config
 * file under STDPATH, and keeps MyDEFs, a list of named definitions that is loaded from and saved
 * to a second config file. The definition lookups use BinarySearch with DEFComparer, so the list
 * must stay sorted by that comparer, and every lookup miss adds a default entry and re-sorts.
 * Changes set DEFModified and push DEFSaveTime ten seconds ahead. DoDEFSave writes the file only
 * after that time, so it has to be called repeatedly. Names starting with MAGENTA are added or
 * changed without scheduling a save.
 */
using System;
using S = System.Windows.Forms;
using CF = System.Configuration;
using D = System.Data;
using WB = System.Windows;
using DR = System.Drawing;
using WF = System.Windows.Forms;
using W = System.Web;
using IO = System.IO;
using Microsoft.Win32;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace WELDEREN
{
	public partial class Global
	{
		/// <summary>
		/// Uppercases the text, then accepts a triple "(r,g,b)" whose separators may be ',', ';' or
		/// '#' and whose parts are tried as hex before integer. A malformed triple gives White; a
		/// plain name goes to the switch below.
		/// </summary>
		public DR.Color ALMERIAColorFromName(string AName)
		{
			int R = 0;
			int G = 0;
			int B = 0;
			AName = AName.ToUpper();
			Scanner MyScanner = new Scanner();
			MyScanner.Load(AName);
			MyScanner.ScanDelimiter();
			if (MyScanner.ScanToken("("))
			{
				if (
					!(MyScanner.ScanHex(ref R) || MyScanner.ScanInteger(ref R)) ||
					!(MyScanner.ScanToken(",") || MyScanner.ScanToken(";") || MyScanner.ScanToken("#")) ||
					!(MyScanner.ScanHex(ref G) || MyScanner.ScanInteger(ref G)) ||
					!(MyScanner.ScanToken(",") || MyScanner.ScanToken(";") || MyScanner.ScanToken("#")) ||
					!(MyScanner.ScanHex(ref B) || MyScanner.ScanInteger(ref B)) ||
					!MyScanner.ScanToken(")")
				)
					return DR.Color.White;
				// Each component is clamped to 0..255, so a part parsed as 300 becomes 255 instead
				// of making FromArgb throw.
				if (R < 0) R = 0; if (R > 255) R = 255;
				if (G < 0) G = 0; if (G > 255) G = 255;
				if (B < 0) B = 0; if (B > 255) B = 255;
				return DR.Color.FromArgb(R, G, B);
			}
			// Only these fifteen names are recognised; any other text that is not a triple gives
			// Pink.
			switch (AName)
			{
				case "BLACK": { return DR.Color.Black; }
				case "WHITE": { return DR.Color.White; }
				case "YELLOW": { return DR.Color.Yellow; }
				case "BLUE": { return DR.Color.Blue; }
				case "RED": { return DR.Color.Red; }
				case "GREEN": { return DR.Color.Green; }
				case "GRAY": { return DR.Color.Gray; }
				case "LIGHTGRAY": { return DR.Color.LightGray; }
				case "VIOLET": { return DR.Color.Violet; }
				case "DARKGREEN": { return DR.Color.DarkGreen; }
				case "ORANGE": { return DR.Color.Orange; }
				case "DARKBLUE": { return DR.Color.DarkBlue; }
				case "DARKRED": { return DR.Color.DarkRed; }
				case "SILVER": { return DR.Color.Silver; }
				case "GOLD": { return DR.Color.Gold; }
			}
			return DR.Color.Pink;
		}

		/// <summary>
		/// Parses the triple the same way as ALMERIAColorFromName but does not uppercase, and hands
		/// anything else to Color.FromName, which yields a colour that is not a known colour for
		/// names it does not recognise.
		/// </summary>
		public DR.Color ParseColorName(string AName)
		{
			int R = 0;
			int G = 0;
			int B = 0;
			Scanner MyScanner = new Scanner();
			MyScanner.Load(AName);
			MyScanner.ScanDelimiter();
			if (MyScanner.ScanToken("("))
			{
				if (
					!(MyScanner.ScanHex(ref R) || MyScanner.ScanInteger(ref R)) ||
					!(MyScanner.ScanToken(",") || MyScanner.ScanToken(";") || MyScanner.ScanToken("#")) ||
					!(MyScanner.ScanHex(ref G) || MyScanner.ScanInteger(ref G)) ||
					!(MyScanner.ScanToken(",") || MyScanner.ScanToken(";") || MyScanner.ScanToken("#")) ||
					!(MyScanner.ScanHex(ref B) || MyScanner.ScanInteger(ref B)) ||
					!MyScanner.ScanToken(")")
				)
					return DR.Color.White;
				// Same clamping as above, keeping FromArgb within its valid 0..255 range.
				if (R < 0) R = 0; if (R > 255) R = 255;
				if (G < 0) G = 0; if (G > 255) G = 255;
				if (B < 0) B = 0; if (B > 255) B = 255;
				return DR.Color.FromArgb(R, G, B);
			}
			else
				return DR.Color.FromName(AName);
		}

		/// <summary>
		/// Writes MAX_GLOBALS numbers and then MAX_GLOBALS strings, one per line; LoadGlobals reads
		/// them back by position, so the order must match. Any exception is logged and not
		/// rethrown.
		/// </summary>
		public void SaveGlobals()
		{
			string MyGlobalsFileToSave = this.STDPATH + "ALMERIA_GLOBALS.CFG";
			try
			{
				if (IO.File.Exists(MyGlobalsFileToSave))
					IO.File.Delete(MyGlobalsFileToSave);
				// The old file was just deleted, so opening in append mode still starts from an
				// empty file.
				IO.StreamWriter sw = new IO.StreamWriter(MyGlobalsFileToSave, true);
				for (int g = 0; g < this.MAX_GLOBALS; g++)
					sw.WriteLine(GlobalValues[g].ToString());
				for (int g = 0; g < this.MAX_GLOBALS; g++)
					sw.WriteLine(GlobalStrings[g].ToString());
				sw.Close();
			}
			catch (Exception ex)
			{
				this.Log("Exception SaveGlobals:" + ex.Message);
			}
		}

		/// <summary>
		/// Reads the first MAX_GLOBALS lines as numbers into GlobalValues and the next MAX_GLOBALS
		/// lines into GlobalStrings. A missing file changes nothing; a short file stops early and
		/// leaves the remaining entries as they were.
		/// </summary>
		public void LoadGlobals()
		{
			int l = 0;
			string GlobalsFile = this.STDPATH + "ALMERIA_GLOBALS.CFG";
			Scanner MyScanner = new Scanner();
			if (IO.File.Exists(GlobalsFile))
			{
				IO.StreamReader sr = new IO.StreamReader(GlobalsFile);
				for (l = 0; l < this.MAX_GLOBALS; l++)
				{
					if (sr.EndOfStream)
					{
						sr.Close();
						return;
					}
					MyScanner.Load(sr.ReadLine());
					MyScanner.ScanFloat(ref GlobalValues[l]);
				}
				for (l = 0; l < this.MAX_GLOBALS; l++)
				{
					if (sr.EndOfStream)
					{
						sr.Close();
						return;
					}
					GlobalStrings[l] = sr.ReadLine();
				}
				sr.Close();
			}
		}

		/// <summary>
		/// Each line is split on '=' and kept only if it yields exactly two parts, so a value
		/// containing '=' is dropped. A value that opens with a quote but does not close on the
		/// same line keeps reading lines until one ends in a quote, joined with "\n": NAME="a then
		/// b" on the next line gives TxtValue "a\nb". Entries are appended to MyDEFs as it stands
		/// and sorted once at the end.
		/// </summary>
		public void LoadAllDefinitions()
		{
			string MyDEFsFileToLoad = this.STDPATH + "ALMERIA_DEFS.CFG";
			string MyReadLine = "";
			DEFEntry MyDEF = new DEFEntry();
			Scanner MyScanner = new Scanner();
			if (IO.File.Exists(MyDEFsFileToLoad))
			{
				IO.StreamReader MyDEFsStream = new IO.StreamReader(MyDEFsFileToLoad);
				while (!MyDEFsStream.EndOfStream)
				{
					MyReadLine = MyDEFsStream.ReadLine();

					string[] MyValues = MyReadLine.Split('=');

					if (MyValues.Length == 2)
					{
						// DEFEntry is a struct, so reusing MyDEF is harmless: Add stores a copy.
						MyDEF.Name = MyValues[0];
						MyDEF.DblValue = 0.0;

						if (MyValues[1].Length > 0 && MyValues[1][0] == '"') // esta comillad, lo trato como texto
						{
							if (MyValues[1].EndsWith("\"") && MyValues[1].Length > 1)
								MyDEF.TxtValue = MyValues[1].Substring(1, MyValues[1].Length - 2);
							else
							{
								MyDEF.TxtValue = MyValues[1].Substring(1, MyValues[1].Length - 1); // quitando las comillas
								while (!MyDEFsStream.EndOfStream)
								{
									MyReadLine = MyDEFsStream.ReadLine();
									if (MyReadLine != null)
									{
										if (MyReadLine.EndsWith("\"")) // cierro string de muchas lineas
										{
											MyDEF.TxtValue += "\n" + MyReadLine.Substring(0, MyReadLine.Length - 1);
											break; // salida del while
										}
										else
											MyDEF.TxtValue += "\n" + MyReadLine; // sumo siguiente línea completa

									}
								}
							}
						}
						else
							MyDEF.TxtValue = MyValues[1];

						// pruebo si además es un valor numérico
						MyDEF.ItsAValue = false;
						// The numeric test runs on the raw first-line value, quotes included, and
						// ScanFloatWithCommas decides whether ItsAValue is set, which controls how
						// SaveAllDefinitions writes the entry back.
						MyScanner.Load(MyValues[1]);
						if (MyScanner.ScanFloatWithCommas(ref MyDEF.DblValue))
							MyDEF.ItsAValue = true;

						// ya tengo todas las variables del DEF cargadas, así que ya lo agrego a la lista
						MyDEFs.Add(MyDEF);
					}
				}

				MyDEFsStream.Close();
				MyDEFsStream = null;

				// tengo que ordenarla
				MyDEFs.Sort(new DEFComparer());
			}
		}

		/// <summary>
		/// Overwrites the file and writes numeric entries as DblValue.ToString() and text entries
		/// in quotes, so multi-line text comes back through the multi-line branch of
		/// LoadAllDefinitions. Unlike SaveGlobals, IO errors are not caught here.
		/// </summary>
		public void SaveAllDefinitions()
		{
			string MyDEFsFileToSave = this.STDPATH + "ALMERIA_DEFS.CFG";
			IO.StreamWriter MyDEFsStream = new IO.StreamWriter(MyDEFsFileToSave);

			foreach (DEFEntry MyDEF in MyDEFs)
			{
				if (MyDEF.ItsAValue)
					MyDEFsStream.WriteLine(MyDEF.Name + "=" + MyDEF.DblValue.ToString());
				else
					MyDEFsStream.WriteLine(MyDEF.Name + "=" + '"' + MyDEF.TxtValue + '"');
			}

			MyDEFsStream.Close();
			MyDEFsStream = null;
		}

		/// <summary>
		/// The probe carries only the name; a negative BinarySearch result means no match, and a
		/// numeric entry with 0 and empty text is then added.
		/// </summary>
		public double SearchDblDefinition(string AName)
		{
			DEFEntry MySearch;
			int MyIndex;
			MySearch.Name = AName;
			MySearch.DblValue = 0.0;
			MySearch.TxtValue = "";
			MySearch.ItsAValue = false;
			MyIndex = MyDEFs.BinarySearch(MySearch, new DEFComparer());
			if (MyIndex < 0)
			{
				// la agrego con valor 0
				MySearch.Name = AName;
				MySearch.ItsAValue = true;
				MySearch.DblValue = 0.0d;
				MyDEFs.Add(MySearch);
				MyDEFs.Sort(new DEFComparer());
				if (!AName.StartsWith("MAGENTA"))
				{
					DEFModified = true;
					DEFSaveTime = DateTime.Now.AddSeconds(10);
				}
				return 0.0;
			}
			return MyDEFs[MyIndex].DblValue;
		}

		/// <summary>
		/// Adds a numeric entry when missing, otherwise replaces only DblValue. ItsAValue is left
		/// as it was, so an existing text entry keeps being saved as text. Always returns true.
		/// </summary>
		public bool SetDblDefinition(string AName, double AValue)
		{
			DEFEntry MySearch;
			int MyIndex;
			MySearch.Name = AName;
			MySearch.DblValue = 0.0;
			MySearch.TxtValue = "";
			MySearch.ItsAValue = false;
			MyIndex = MyDEFs.BinarySearch(MySearch, new DEFComparer());
			if (MyIndex < 0)
			{
				// la agrego con el valor dado
				MySearch.Name = AName;
				MySearch.ItsAValue = true;
				MySearch.DblValue = AValue;
				MyDEFs.Add(MySearch);
				// tengo que oordenarla
				MyDEFs.Sort(new DEFComparer());
				if (!AName.StartsWith("MAGENTA"))
				{
					DEFModified = true;
					DEFSaveTime = DateTime.Now.AddSeconds(10);
				}
				return true;
			}
			// The list holds struct copies, so the entry is read, changed and stored back;
			// changing MyDEFs[MyIndex] directly would not compile.
			MySearch = MyDEFs[MyIndex];
			MySearch.DblValue = AValue;
			MyDEFs[MyIndex] = MySearch;
			if (!AName.StartsWith("MAGENTA"))
			{
				DEFModified = true;
				DEFSaveTime = DateTime.Now.AddSeconds(10);
			}
			return true;
		}

		/// <summary>
		/// Returns TxtValue even for numeric entries. That is the text read from the file, or empty
		/// for entries created by the numeric methods. A miss adds an empty text entry.
		/// </summary>
		public string SearchStringDefinition(string AName)
		{
			DEFEntry MySearch;
			int MyIndex;
			MySearch.Name = AName;
			MySearch.DblValue = 0.0;
			MySearch.TxtValue = "";
			MySearch.ItsAValue = false;
			MyIndex = MyDEFs.BinarySearch(MySearch, new DEFComparer());
			if (MyIndex < 0)
			{
				// la agrego con texto vacío
				MySearch.Name = AName;
				MySearch.ItsAValue = false;
				MySearch.TxtValue = "";
				MyDEFs.Add(MySearch);
				MyDEFs.Sort(new DEFComparer());
				if (!AName.StartsWith("MAGENTA"))
				{
					DEFModified = true;
					DEFSaveTime = DateTime.Now.AddSeconds(10);
				}
				return "";
			}
			return MyDEFs[MyIndex].TxtValue;
		}

		/// <summary>
		/// Mirrors SetDblDefinition for text: adds a text entry when missing, otherwise replaces
		/// only TxtValue; always returns true.
		/// </summary>
		public bool SetStringDefinition(string AName, string AValue)
		{
			DEFEntry MySearch;
			int MyIndex;
			MySearch.Name = AName;
			MySearch.DblValue = 0.0;
			MySearch.TxtValue = "";
			MySearch.ItsAValue = false;
			MyIndex = MyDEFs.BinarySearch(MySearch, new DEFComparer());
			if (MyIndex < 0)
			{
				// la agrego con el valor dado
				MySearch.Name = AName;
				MySearch.ItsAValue = false;
				MySearch.TxtValue = AValue;
				MyDEFs.Add(MySearch);
				// tengo que oordenarla
				MyDEFs.Sort(new DEFComparer());
				if (!AName.StartsWith("MAGENTA"))
				{
					DEFModified = true;
					DEFSaveTime = DateTime.Now.AddSeconds(10);
				}
				return true;
			}
			MySearch = MyDEFs[MyIndex];
			MySearch.TxtValue = AValue;
			MyDEFs[MyIndex] = MySearch;
			if (!AName.StartsWith("MAGENTA"))
			{
				DEFModified = true;
				DEFSaveTime = DateTime.Now.AddSeconds(10);
			}
			return true;
		}

		/// <summary>
		/// Each change pushes DEFSaveTime ten seconds ahead, so a steady run of changes postpones
		/// the write. The flag is cleared before saving, so a save that throws is not retried until
		/// the next change.
		/// </summary>
		public void DoDEFSave()
		{
			if (this.DEFModified && this.DEFSaveTime < DateTime.Now)
			{
				this.DEFModified = false;
				this.SaveAllDefinitions();
			}
		}

		/// <summary>
		/// True only for non-null, non-empty text; whitespace-only text counts as not empty.
		/// </summary>
		public bool IsNotEmpty(string s)
		{
			return ((s != "") && (s != null));
		}
}
}
