/*
 * Polls one configured data source on a background thread and publishes the parsed values as named
 * entries in a sorted token list, which other code reads through FindToken. Start launches
 * ThreadProc. ThreadProc sleeps MySpeed milliseconds per pass and, once per MyCycle seconds, moves
 * the state field s from 0 to a parsing state chosen by MyType: an hourly temperature CSV file
 * (1000), two HTML pages fetched over HTTP (10000 and 11000), or a semicolon-separated list file
 * (20000). Each parsing state writes its results with UpdateToken, sets ComError and returns s to
 * 0. UpdateToken and FindToken hold both locks while touching the list, and ClearAllTokens empties
 * it and flags the worker to clear it again before its next parse.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Net;

namespace WELDEREN
{
	
	/// <summary>
	/// One instance serves one source. Its type, path and cycle are fixed by the constructor, and
	/// the token list it fills belongs to that instance alone.
	/// </summary>
	public class FileServer
	{
		
		/// <summary>
		/// State of the worker's state machine. 0 waits for the next cycle, and 1000, 10000, 11000
		/// and 20000 are the parsing states. Each parsing state sets s back to 0 when it finishes,
		/// and getState exposes the current value.
		/// </summary>
		public int s;
		public int Pause;
		private Thread t;
		/// <summary>
		/// Result of the most recent parsing state. It is true if the source could not be read or
		/// its content did not match the expected layout, and it keeps that value until the next
		/// parsing state ends.
		/// </summary>
		public bool ComError;
		
		private Global MyGlobal;
		
		private  int Errors;
		
		/// <summary>
		/// Loop condition of ThreadProc. It is volatile so that a false written by Stop on another
		/// thread is seen by the worker on its next pass.
		/// </summary>
		protected volatile bool running;
		
		/// <summary>
		/// UpdateToken and FindToken take mut first and clrmut second for every list access.
		/// ClearAllTokens takes only clrmut, which is enough to keep it out while either method
		/// holds both locks.
		/// </summary>
		private object clrmut = new object();
		private object mut=new object();
		
		/// <summary>
		/// Overwritten by the constructor argument and used with AddSeconds. A value of 0 therefore
		/// starts a new parse on every loop pass.
		/// </summary>
		public int MyCycle=1; 	// Cycle Time for updating [sec]
		/// <summary>
		/// SetSpeed keeps this between 10 and 5000.
		/// </summary>
		private int MySpeed=50;   // Speed for Loop [msec]
		
		// List for Scanner-Tokens for TEXTLIST (Send to Data/Send Processes)
		public List<FileTokens> MyTokens=new List<FileTokens>();
		
		int TokenIndex;
		bool DoClearAllTokens;
		
		/// <summary>
		/// Set through SetSendLength, which clamps it to 0..2000.
		/// </summary>
		int MySendLength;		// length of the lowest Token for Scanning
		
		public int MyMaxSendLength;
		
		public string MyLine;
		public string MyType;
		public string MyPath;
		
		/// <summary>
		/// Time after which case 0 starts the next parsing state. The constructor sets it to the
		/// construction time, so the first parse begins on the first pass whose clock reading is
		/// later.
		/// </summary>
		public DateTime LastCheck;
		
		/// <summary>
		/// Three days of hourly rows for state 1000. The row is the day offset times 24 plus the
		/// hour; column 0 holds the temperature and column 1 the delta. A 99 marks an hour the file
		/// did not supply.
		/// </summary>
		public double[,] ZAMGData = new double[72,2];
		
		/// <summary>
		/// Only stores the settings. No thread exists until Start is called.
		/// </summary>
		public FileServer(Global AGlobal,string AFileType,string AFilePath,int ACycle,string ALine)
		{
			MyLine=ALine;
			MyType=AFileType;
			MyPath=AFilePath;
			MyCycle=ACycle;
			
			LastCheck=DateTime.Now;
			
			Errors=0;
			
			// t stays null until Start. SetPriority dereferences it, so it must not be called
			// before Start.
			t=null;
			
			s=0;
			
			MyTokens.Clear();
			
			TokenIndex=0;
		}
		
		~FileServer()
		{
			
		}
		
		///
		/// Set or get the Running State of the Thread
		///
		public bool Running
		{
			get { return running; }
			set { this.running = value; }
		}
		
		///
		/// true if there is a Communication Error
		///
		public bool GetComError()
		{
			return ComError;
		}
		
		
		///
		/// Tokenlist for Responses and Requests
		///
		
		/// To written to the Tokenlist
		public void UpdateToken(string AToken,double AValue,string AText)
		{
			// FileTokens is a value type: its fields are assigned on an unassigned local, which
			// the language allows only for structs. Every item read from the list is therefore a
			// copy.
			FileTokens ATokenItem;
			
			ATokenItem.Name=AToken;
			ATokenItem.Text=AText;
			ATokenItem.Value=AValue;
			
			// Binary Search is for find the Entry for faster access
			
			int AToken_Pos;
			
			// BinarySearch only gives correct positions because the list is kept sorted by the
			// same comparer, since every insertion below re-sorts it. A negative result means the
			// name is absent.
			lock(mut)
				lock(clrmut)
					AToken_Pos=MyTokens.BinarySearch(ATokenItem,new FILETOKENComparer());
			
			
			// The search and the change run in two separate locked sections, so another thread can
			// alter the list between them.
			if (AToken_Pos<0)
				lock(mut)
					lock(clrmut)
			{
				// Appending and then re-sorting restores the order that BinarySearch depends on.
				// Writing the same name twice therefore inserts it once and updates it the second
				// time.
				MyTokens.Add(ATokenItem);
				MyTokens.Sort(new FILETOKENComparer());
			}
			else
				lock(mut)
					lock(clrmut)
			{
				// An index found in the first locked section can be past the end if the list was
				// cleared in between. That exception is swallowed, and the update is lost for this
				// call.
				try
				{
					// Update Value and Text
					ATokenItem=MyTokens[AToken_Pos];
					ATokenItem.Text=AText;
					ATokenItem.Value=AValue;
					// The item is a copy, so the changed copy must be stored back at the same
					// index, or the list keeps the old value and text.
					MyTokens[AToken_Pos]=ATokenItem;
				}
				catch(System.ArgumentOutOfRangeException)
				{
					
				}
				
			}
		}
		
		/// To read from the tokenlist
		public bool FindToken(string AToken,ref double AValue,ref String AText)
		{
			// Outputs are preset so that a miss hands back 0 and "<NAT>".
			AValue=0;
			AText="<NAT>";
			
			FileTokens ATokenItem;
			
			ATokenItem.Name=AToken;
			ATokenItem.Text="<NAT>";
			ATokenItem.Value=0;
			
			/// Binary Search is for find the Entry
			int AToken_Pos;
			
			lock(mut)
				lock(clrmut)
					AToken_Pos=MyTokens.BinarySearch(ATokenItem,new FILETOKENComparer());
			
			
			if (AToken_Pos>=0)
				lock(mut)
					lock(clrmut)
			{
				AValue=MyTokens[AToken_Pos].Value;
				AText=MyTokens[AToken_Pos].Text;
			}
			else
			{
				// A miss inserts the name with value 0 and text "<NAT>". Later lookups of that
				// name then succeed and return those placeholder values until a real value is
				// written.
				UpdateToken(AToken,0,"<NAT>");			// for future use NAT (NotAvailablebale)
			}
			
			
			// The result reports only whether the name existed before this call, not whether it
			// exists now.
			if (AToken_Pos<0)
				return false;
			
			return true;
		}
		
		/// Workerthread
		public void ThreadProc()
		{
			
			// One Scanner is reused for every line, and each parse starts with Load.
			Scanner MyScanner;
			// This local hides the field MyLine, so lines read by the worker never change the
			// field.
			string MyLine;
			
			// Counts the lines read. State 1000 resets it for each file and uses the value 1 to
			// recognise the header.
			int CycleCount=0;
			
			MyScanner=new Scanner();
			
			// The loop re-checks Running only after a full pass, including the sleep and any
			// parsing state.
			while (Running)
			{
				
#pragma warning disable 162
				// wait
				Thread.Sleep(MySpeed);
				
				switch(s)
				{
						
					case 0:
						
						// Each parse pushes LastCheck MyCycle seconds ahead. With MyCycle 60 and a
						// 50 ms sleep, about 1200 idle passes fall between two parses.
						if (DateTime.Now>LastCheck)
						{
							LastCheck=DateTime.Now.AddSeconds(MyCycle);
							
							// The comparison is exact and case-sensitive. A MyType matching none
							// of these strings leaves s at 0, so that instance only advances
							// LastCheck and never reads its source.
							if (MyType=="ZAMG")
								s=1000;
							else if (MyType=="WWW.WETTER.AT/HEUTE")
								s=10000;
							else if (MyType=="WWW.WETTER.AT/24H")
								s=11000;
							else if (MyType=="KAPSCH.PVA")
								s=20000;

						}
						
						break;
						
						// read and checkt for new values
					case 1000:
						
						// A clear requested through ClearAllTokens is repeated here, on the worker
						// thread, before any new tokens are written.
						if (DoClearAllTokens)
						{
							MyTokens.Clear();
							TokenIndex=0;
							DoClearAllTokens=false;
						}
						
						// Declared in this switch section but in scope for the later sections too,
						// which assign it again.
						bool bComError=false;
						
#pragma warning disable 168
						
						try
						{
							
							// If the file cannot be opened, control goes to the catch below, which
							// sets ComError and leaves all tokens from the previous run unchanged.
							StreamReader MyReader=new StreamReader(MyPath);
							CycleCount=0;
							
							// Every row is reset to the 99 marker before reading, so hours missing
							// from this file do not keep values from the previous run. The loop
							// variable t hides the thread field of the same name.
							for(int t=0;t<72;t++)
							{
								ZAMGData[t,0]=99;
								ZAMGData[t,1]=99;
							}
							while (!MyReader.EndOfStream)
							{
								MyLine=MyReader.ReadLine();
								CycleCount++;
								
								// A first line that differs from the expected header in any
								// character ends the reading. The code after the loop still runs,
								// so every hourly token is then published as 99 and ComError ends
								// up true.
								if (CycleCount==1)	// Header falsch?
								{
									if (MyLine!="DD.MM.YYYY;HH;TIMESTAMP;T[C];SCHWANKUNG[+/-C]")
									{
										bComError=true;
										break;
									}
									else
										continue;
								}
								
								// jetzt die Zeile scannen
								
								CultureInfo ci = CultureInfo.GetCultureInfo("de-DE");
								
								// Every field scan is attempted even after an earlier one fails.
								// The flag records any failure, and the whole line is then
								// rejected.
								bool bLineFormatOK=true;
								
								int Day=0,Month=0,Year=0,Hour=0;
								string Time="";
								double Temp=0;
								double Delta=0;
								
								MyScanner.Load(MyLine);
								
								// Read Day
								if (!MyScanner.ScanInteger(ref Day))
									bLineFormatOK=false;
								
								// Read Dot
								if (!MyScanner.ScanToken("."))
									bLineFormatOK=false;
								
								// Read Month
								if (!MyScanner.ScanInteger(ref Month))
									bLineFormatOK=false;
								
								// Read Dot
								if (!MyScanner.ScanToken("."))
									bLineFormatOK=false;
								
								// Read Year
								if (!MyScanner.ScanInteger(ref Year))
									bLineFormatOK=false;
								
								// Expected layout: day.month.year;hour;time
								// text;temperature;delta, where the delta may also be "--" and is
								// then stored as 0.
								if (!MyScanner.ScanToken(";"))
									bLineFormatOK=false;
								
								// Read Hour
								if (!MyScanner.ScanInteger(ref Hour))
									bLineFormatOK=false;
								
								if (!MyScanner.ScanToken(";"))
									bLineFormatOK=false;
								
								// Read MessDatum
								if (!MyScanner.ScanNumberText(ref Time))
									bLineFormatOK=false;
								
								if (!MyScanner.ScanToken(";"))
									bLineFormatOK=false;
								
								// Read Temperature
								if (!MyScanner.ScanFloatWithCommas(ref Temp))
									bLineFormatOK=false;
								
								if (!MyScanner.ScanToken(";"))
									bLineFormatOK=false;
								
								// Read Delta
								if (MyScanner.ScanToken("--"))
									Delta=0;
								else if (!MyScanner.ScanFloatWithCommas(ref Delta))
									bLineFormatOK=false;
								
								// Any text after the delta field makes the line invalid.
								if (!MyScanner.ScanEOL())
									bLineFormatOK=false;
								
								// Only valid lines reach the date handling below, so a malformed
								// date field can never be parsed.
								if (bLineFormatOK)
								{
									// The de-DE culture reads the joined text as day.month.year. A
									// text it cannot parse throws, and the catch below handles it.
									DateTime dt=DateTime.Parse(Day.ToString()+"."+Month.ToString()+"."+Year.ToString(),ci);
									
									// Both sides are dates at midnight, so ts.Days is the
									// calendar-day distance: 0 for today, 1 for tomorrow, negative
									// for past days.
									TimeSpan ts=dt-DateTime.Parse(DateTime.Now.Day.ToString()+"."+DateTime.Now.Month.ToString()+"."+DateTime.Now.Year.ToString(),ci);
									
									if (ts.Days>=0 && ts.Days<3)
									{
										// Row index is whole days from today times 24 plus the
										// hour, so today 14:00 lands at row 14 and tomorrow 03:00
										// at row 27. Rows from earlier days (ts.Days below zero)
										// and from three or more days ahead are skipped.
										ZAMGData[(int)(ts.Days*24)+Hour,0]=Temp;
										ZAMGData[(int)(ts.Days*24)+Hour,1]=Delta;
									}
								}
								else
								{
									// An invalid line marks ComError, but the remaining lines are
									// still read and stored.
									bComError=true;								
								}
								
							}
							
							MyReader.Close();
							MyReader=null;
							
							// Update Ringbuffer
							
							int MAX_ZAMG_DATA;
							
							// Aggregates over all 72 rows, leaving out rows whose column 0 still
							// holds 99. If no row has data, the minimum tokens stay at 999 and the
							// maximum tokens at -999.
							int AZAMG_RECORDS=0;
							double MIN_TEMP=999;
							double MAX_TEMP=-999;
							double AVG_TEMP=0;
							
							double MIN_DELTA=999;
							double MAX_DELTA=-999;
							double AVG_DELTA=0;
							
							// Update all 72 Values
							MAX_ZAMG_DATA=72;
							
							string WHAT;
							
							for(int t=0;t<MAX_ZAMG_DATA;t++)
							{
								int ATag=(int)(t/24);
								int AZeit=(int)(t%24);
								
								// Token names encode day and hour. Row 27 gives ATag 1 and AZeit
								// 3, so it is published as ZAMG_1_03_TEMP and ZAMG_1_03_DELTA.
								// Rows holding the 99 marker are published too.
								WHAT="ZAMG_"+ATag.ToString("0")+"_"+AZeit.ToString("00");
								
								if (ZAMGData[t,0]!=99)
								{
									AZAMG_RECORDS++;
									
									if (ZAMGData[t,0]<MIN_TEMP) MIN_TEMP=ZAMGData[t,0];
									if (ZAMGData[t,0]>MAX_TEMP) MAX_TEMP=ZAMGData[t,0];
									AVG_TEMP+=ZAMGData[t,0];
									
									if (ZAMGData[t,1]<MIN_DELTA) MIN_DELTA=ZAMGData[t,1];
									if (ZAMGData[t,1]>MAX_DELTA) MAX_DELTA=ZAMGData[t,1];
									AVG_DELTA+=ZAMGData[t,1];
								}
								
								
								UpdateToken(WHAT+"_TEMP",ZAMGData[t,0],"<NAT>");
								UpdateToken(WHAT+"_DELTA",ZAMGData[t,1],"<NAT>");
							}
							
							UpdateToken("ZAMG_VALUES",AZAMG_RECORDS,"<NAT>");
							
							// The average divides by the number of rows with data, not by 72. With
							// only rows 10, 12 and 14 present, it is their sum divided by 3.
							if (AZAMG_RECORDS>0)
								AVG_TEMP=AVG_TEMP/AZAMG_RECORDS;
							else
								AVG_TEMP=0;
							
							if (AZAMG_RECORDS>0)
								AVG_DELTA=AVG_DELTA/AZAMG_RECORDS;
							else
								AVG_DELTA=0;
							
							UpdateToken("ZAMG_MIN_TEMP",MIN_TEMP,"<NAT>");
							UpdateToken("ZAMG_MAX_TEMP",MAX_TEMP,"<NAT>");
							UpdateToken("ZAMG_AVG_TEMP",AVG_TEMP,"<NAT>");
							
							UpdateToken("ZAMG_MIN_DELTA",MIN_DELTA,"<NAT>");
							UpdateToken("ZAMG_MAX_DELTA",MAX_DELTA,"<NAT>");
							UpdateToken("ZAMG_AVG_DELTA",AVG_DELTA,"<NAT>");
							
							// Update all 24H Values
							
							int ASTART_HOUR=DateTime.Now.Hour;
							// The 24H window starts at the current hour of today. At 15:xx it
							// covers rows 15 to 38, so ZAMG_24H_00 is today 15:00 and ZAMG_24H_09
							// is tomorrow 00:00.
							MAX_ZAMG_DATA=24;
							
							// The aggregates restart for the window, with the same empty-case
							// values as the 72-row pass.
							MIN_TEMP=999;
							MAX_TEMP=-999;
							AVG_TEMP=0;
							AZAMG_RECORDS=0;
							MIN_DELTA=999;
							MAX_DELTA=-999;
							AVG_DELTA=0;
							
							// These collect separate temperature statistics for hours whose delta
							// does not exceed a threshold.
							double MIN_DELTA_MAX=999;
							double MAX_DELTA_MAX=-999;
							double AVG_DELTA_MAX=0;
							
							double MAX_DELTA2=0;
							string R="";
							int DELTA_COUNT=0;
							
							// The threshold is the number stored under ZAMG_24H_DELTAMAX in the
							// token list. If that name is absent, FindToken inserts it with 0, and
							// 0 is used.
							if (FindToken("ZAMG_24H_DELTAMAX",ref MAX_DELTA2,ref R))
								MAX_DELTA2=MAX_DELTA2;
							else
								MAX_DELTA2=0;
							
							// ASTART_HOUR is at most 23, so t stays below 47. The t<72 bound never
							// shortens the window, and the loop always runs 24 times.
							for(int t=ASTART_HOUR,j=0;t<72 && t<ASTART_HOUR+24;j++,t++)
							{
								WHAT="ZAMG_24H_"+j.ToString("00");
								
								// Write Temperaturs and Delta Values
								UpdateToken(WHAT+"_TEMP",ZAMGData[t,0],"<NAT>");
								UpdateToken(WHAT+"_DELTA",ZAMGData[t,1],"<NAT>");
								
								// Fix out the Min, Max, Avg Values
								if (ZAMGData[t,0]!=99)
								{
									AZAMG_RECORDS++;
									
									if (ZAMGData[t,0]<MIN_TEMP) MIN_TEMP=ZAMGData[t,0];
									if (ZAMGData[t,0]>MAX_TEMP) MAX_TEMP=ZAMGData[t,0];
									AVG_TEMP+=ZAMGData[t,0];
									
									if (ZAMGData[t,1]<MIN_DELTA) MIN_DELTA=ZAMGData[t,1];
									if (ZAMGData[t,1]>MAX_DELTA) MAX_DELTA=ZAMGData[t,1];
									AVG_DELTA+=ZAMGData[t,1];
									
									//DELTA							
									
									if (ZAMGData[t,1]<=MAX_DELTA2)
									{
										// Only hours with a temperature other than 99 get here.
										// With a threshold of 1.5, an hour with delta 1.0 adds its
										// temperature to the DELTAMAX statistics, while an hour
										// with delta 2.0 does not.
										if (ZAMGData[t,0]<MIN_DELTA_MAX) MIN_DELTA_MAX=ZAMGData[t,0];
										if (ZAMGData[t,0]>MAX_DELTA_MAX) MAX_DELTA_MAX=ZAMGData[t,0];
										AVG_DELTA_MAX+=ZAMGData[t,0];
										DELTA_COUNT++;
									}
									
								}
								
							}
							
							// Counts only hours with data inside the window, so it can be below 24
							// near the end of the file's range.
							UpdateToken("ZAMG_24H_VALUES",AZAMG_RECORDS,"<NAT>");
							
							if (AZAMG_RECORDS>0)
								AVG_TEMP=AVG_TEMP/AZAMG_RECORDS;
							else
								AVG_TEMP=0;
							
							if (AZAMG_RECORDS>0)
								AVG_DELTA=AVG_DELTA/AZAMG_RECORDS;
							else
								AVG_DELTA=0;
							
							UpdateToken("ZAMG_24H_MIN_TEMP",MIN_TEMP,"<NAT>");
							UpdateToken("ZAMG_24H_MAX_TEMP",MAX_TEMP,"<NAT>");
							UpdateToken("ZAMG_24H_AVG_TEMP",AVG_TEMP,"<NAT>");
							
							UpdateToken("ZAMG_24H_MIN_DELTA",MIN_DELTA,"<NAT>");
							UpdateToken("ZAMG_24H_MAX_DELTA",MAX_DELTA,"<NAT>");
							UpdateToken("ZAMG_24H_AVG_DELTA",AVG_DELTA,"<NAT>");
							
							// With no qualifying hour the average becomes 0, while the minimum
							// stays 999 and the maximum -999.
							if (DELTA_COUNT>0)
								AVG_DELTA_MAX=AVG_DELTA_MAX/DELTA_COUNT;
							else
								AVG_DELTA_MAX=0;
							
							UpdateToken("ZAMG_24H_MIN_DELTAMAX",MIN_DELTA_MAX,"<NAT>");
							UpdateToken("ZAMG_24H_MAX_DELTAMAX",MAX_DELTA_MAX,"<NAT>");
							UpdateToken("ZAMG_24H_AVG_DELTAMAX",AVG_DELTA_MAX,"<NAT>");
							
							UpdateToken("ZAMG_24H_CNT_DELTAMAX",DELTA_COUNT,"<NAT>");
							
						}
						catch(Exception ex)
						{
							// Any exception skips the rest of this state. Tokens already written
							// during this pass keep their new values.
							Log("EXCEPTION"+ex.Message);            
							bComError=true;
						}
						
						ComError=bComError;
						
						// Every path through this state returns to idle, so the next parse waits
						// for the following cycle.
						s=0;
						break;
						
					case 10000:
						
						if (DoClearAllTokens)
						{
							MyTokens.Clear();
							TokenIndex=0;
							DoClearAllTokens=false;
						}
						
						// Reuses the variable declared in state 1000. This state sets ComError
						// directly in its two branches.
						bComError=false;
						
						try
						{
							
							// The page is requested with POST and read whole as UTF-8, then split
							// on line feeds only. Any carriage return stays at the end of each
							// line.
							HttpWebRequest req = (HttpWebRequest)WebRequest.Create(MyPath);
							req.Method = "POST";
							req.MediaType = "HTTP/1.1";
							req.ContentType = "text/xml";
							req.UserAgent="MSIE 6.0";
							HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
							Stream strm = resp.GetResponseStream();
							StreamReader rdr = new StreamReader(strm,System.Text.Encoding.UTF8);
							// Inside this try block s is the response text and hides the state
							// field. The s=0 after the catch again refers to the field.
							string s = rdr.ReadToEnd();
							rdr.Close();
							
							string[] Lines;
							
							Lines=s.Split(new char[] {'\x0A'});
							
							for(int l=0;l<Lines.Length;l++)
							{
								
								// Process Day
								
								if (Lines[l].IndexOf("<div class=\"detailCard")>=0)
								{
									// Each block is recognised by its opening line and checked for
									// class markers at fixed line offsets; offsets 3, 5 and 7 are
									// not checked. Values are read only when every marker is
									// present.
									bool bLineFormatOK=true;
									
									string AALT;
									double ATEMP;
									string AWIND_ART;
									double AWIND_SPD;
									double ANIEDERSCHLAG;
									double ABEWOELKUNG;
									
									AALT="";
									ATEMP=0;
									AWIND_ART="";
									AWIND_SPD=0;
									ANIEDERSCHLAG=0;
									ABEWOELKUNG=0;
									
									// An opening marker within the last 14 lines makes these
									// indexes run past the array. The exception then ends the
									// whole state in the catch, with ComError set.
									if (Lines[l+1].IndexOf("class=\"current\"")<0) bLineFormatOK=false;
									if (Lines[l+2].IndexOf("class=\"a\"")<0) bLineFormatOK=false;
									if (Lines[l+4].IndexOf("class=\"b\"")<0) bLineFormatOK=false;
									if (Lines[l+6].IndexOf("class=\"s\"")<0) bLineFormatOK=false;
									if (Lines[l+8].IndexOf("class=\"c\"")<0) bLineFormatOK=false;
									if (Lines[l+9].IndexOf("class=\"d\"")<0) bLineFormatOK=false;
									if (Lines[l+10].IndexOf("class=\"e\"")<0) bLineFormatOK=false;
									if (Lines[l+11].IndexOf("class=\"f\"")<0) bLineFormatOK=false;
									if (Lines[l+12].IndexOf("class=\"g\"")<0) bLineFormatOK=false;
									if (Lines[l+13].IndexOf("class=\"h\"")<0) bLineFormatOK=false;
									if (Lines[l+14].IndexOf("class=\"i\"")<0) bLineFormatOK=false;
									
									if (bLineFormatOK)
									{
										// hier die Daten extrahieren
										
										MyScanner.Load(Lines[l+3]);
										
										// Text values go into the token's Text with value 0, and
										// numeric values go into Value with text "<NAT>".
										if (MyScanner.FindToken("alt=") && MyScanner.ScanText(ref AALT))
										{
											UpdateToken("HEUTE.DETAIL.HELLIGKEIT",0,AALT);
										}
										
										MyScanner.Load(Lines[l+5]);
										
										MyScanner.ScanDelimiter();
										
										if (MyScanner.ScanFloatWithCommas(ref ATEMP))
										{
											UpdateToken("HEUTE.DETAIL.TEMP",ATEMP,"<NAT>");
										}
										
										// The same line is loaded twice because the wind direction
										// and the wind speed are each found by their own search.
										MyScanner.Load(Lines[l+9]);
										
										
										if (MyScanner.FindToken(" km/h<br/>") && MyScanner.ScanTextWithoutQuotes(ref AWIND_ART))
										{
											UpdateToken("HEUTE.DETAIL.WINDRICHTUNG",0,AWIND_ART);
										}
										
										MyScanner.Load(Lines[l+9]);
										
										
										if (MyScanner.FindToken("<span class=\"big\">") && MyScanner.ScanFloatWithCommas(ref AWIND_SPD))
										{
											// Speed is converted from km/h to m/s, matching the
											// units used for the 24H tokens: 36 km/h gives
											// 36*1000/3600 = 10.
											UpdateToken("HEUTE.DETAIL.WINDGESCHWINDIGKEIT",AWIND_SPD*1000/3600,"<NAT>");
										}
										
										
										MyScanner.Load(Lines[l+14]);
										
										if (MyScanner.FindToken("<div class=\"i\">") && MyScanner.ScanFloatWithCommas(ref ANIEDERSCHLAG))
										{
											UpdateToken("HEUTE.DETAIL.NIEDERSCHLAG",ANIEDERSCHLAG,"<NAT>");
										}
										
										MyScanner.Load(Lines[l+12]);
										
										
										if (MyScanner.FindToken("<div class=\"g\">") && MyScanner.ScanFloatWithCommas(ref ABEWOELKUNG))
										{
											UpdateToken("HEUTE.DETAIL.BEWOELKUNG",ABEWOELKUNG,"<NAT>");
										}
										
										
									}							
								}
								
								// Process 6-14
								
								if (Lines[l].IndexOf("<div class=\"box vorm\">")>=0)
								{
									// All four period blocks share one layout: offset 2 holds the
									// icon text, 3 the maximum, 4 the minimum, 6 the wind
									// direction and speed, 8 the precipitation and 9 the cloud
									// cover. Only the token prefix differs between them.
									bool bLineFormatOK=true;
									
									string AALT;
									double AMIN;
									double AMAX;
									string AWIND_ART;
									double AWIND_SPD;
									double ANIEDERSCHLAG;
									double ABEWOELKUNG;
									
									AALT="";
									AMIN=0;
									AMAX=0;
									AWIND_ART="";
									AWIND_SPD=0;
									ANIEDERSCHLAG=0;
									ABEWOELKUNG=0;
									
									if (Lines[l+1].IndexOf("class=\"title\"")<0) bLineFormatOK=false;
									if (Lines[l+2].IndexOf("class=\"a\"")<0) bLineFormatOK=false;
									if (Lines[l+3].IndexOf("class=\"b\"")<0) bLineFormatOK=false;
									if (Lines[l+4].IndexOf("class=\"c\"")<0) bLineFormatOK=false;
									if (Lines[l+5].IndexOf("class=\"d\"")<0) bLineFormatOK=false;
									if (Lines[l+6].IndexOf("class=\"e\"")<0) bLineFormatOK=false;
									if (Lines[l+7].IndexOf("class=\"f\"")<0) bLineFormatOK=false;
									if (Lines[l+8].IndexOf("class=\"g\"")<0) bLineFormatOK=false;
									if (Lines[l+9].IndexOf("class=\"h\"")<0) bLineFormatOK=false;
									
									if (bLineFormatOK)
									{
										// hier die Daten extrahieren
										
										MyScanner.Load(Lines[l+2]);
										
										if (MyScanner.FindToken("alt=") && MyScanner.ScanText(ref AALT))
										{
											UpdateToken("HEUTE.VORMITTAG.HELLIGKEIT",0,AALT);
										}
										
										MyScanner.Load(Lines[l+3]);
										
										if (MyScanner.FindToken("<div class=\"b\">") && MyScanner.ScanFloatWithCommas(ref AMAX))
										{
											UpdateToken("HEUTE.VORMITTAG.MAXTEMP",AMAX,"<NAT>");
										}
										
										MyScanner.Load(Lines[l+4]);
										
										if (MyScanner.FindToken("<div class=\"c\">") && MyScanner.ScanFloatWithCommas(ref AMIN))
										{
											UpdateToken("HEUTE.VORMITTAG.MINTEMP",AMIN,"<NAT>");
										}
										
										
										MyScanner.Load(Lines[l+6]);
										
										
										if (MyScanner.FindToken("<strong>") && MyScanner.ScanTextWithoutQuotes(ref AWIND_ART))
										{
											UpdateToken("HEUTE.VORMITTAG.WINDRICHTUNG",0,AWIND_ART);
										}
										
										MyScanner.Load(Lines[l+6]);
										
										
										if (MyScanner.FindToken("<div class=\"e\">") && MyScanner.ScanFloatWithCommas(ref AWIND_SPD))
										{
											UpdateToken("HEUTE.VORMITTAG.WINDGESCHWINDIGKEIT",AWIND_SPD*1000/3600,"<NAT>");
										}
										
										
										MyScanner.Load(Lines[l+8]);
										
										if (MyScanner.FindToken("<div class=\"g\">Niederschlag: ") && MyScanner.ScanFloatWithCommas(ref ANIEDERSCHLAG))
										{
											UpdateToken("HEUTE.VORMITTAG.NIEDERSCHLAG",ANIEDERSCHLAG,"<NAT>");
										}
										
										MyScanner.Load(Lines[l+9]);
										
										if (MyScanner.FindToken("<div class=\"h\">Bew&ouml;lkung: ") && MyScanner.ScanFloatWithCommas(ref ABEWOELKUNG))
										{
											UpdateToken("HEUTE.VORMITTAG.BEWOELKUNG",ABEWOELKUNG,"<NAT>");
										}
										
										
									}							
								}
								
								// Process 14-20
								
								if (Lines[l].IndexOf("<div class=\"box nachm\">")>=0)
								{
									// Same layout and checks as the block above, written under the
									// HEUTE.NACHMITTAG prefix.
									bool bLineFormatOK=true;
									
									string AALT;
									double AMIN;
									double AMAX;
									string AWIND_ART;
									double AWIND_SPD;
									double ANIEDERSCHLAG;
									double ABEWOELKUNG;
									
									AALT="";
									AMIN=0;
									AMAX=0;
									AWIND_ART="";
									AWIND_SPD=0;
									ANIEDERSCHLAG=0;
									ABEWOELKUNG=0;
									
									if (Lines[l+1].IndexOf("class=\"title\"")<0) bLineFormatOK=false;
									if (Lines[l+2].IndexOf("class=\"a\"")<0) bLineFormatOK=false;
									if (Lines[l+3].IndexOf("class=\"b\"")<0) bLineFormatOK=false;
									if (Lines[l+4].IndexOf("class=\"c\"")<0) bLineFormatOK=false;
									if (Lines[l+5].IndexOf("class=\"d\"")<0) bLineFormatOK=false;
									if (Lines[l+6].IndexOf("class=\"e\"")<0) bLineFormatOK=false;
									if (Lines[l+7].IndexOf("class=\"f\"")<0) bLineFormatOK=false;
									if (Lines[l+8].IndexOf("class=\"g\"")<0) bLineFormatOK=false;
									if (Lines[l+9].IndexOf("class=\"h\"")<0) bLineFormatOK=false;
									
									if (bLineFormatOK)
									{
										// hier die Daten extrahieren
										
										MyScanner.Load(Lines[l+2]);
										
										if (MyScanner.FindToken("alt=") && MyScanner.ScanText(ref AALT))
										{
											UpdateToken("HEUTE.NACHMITTAG.HELLIGKEIT",0,AALT);
										}
										
										MyScanner.Load(Lines[l+3]);
										
										if (MyScanner.FindToken("<div class=\"b\">") && MyScanner.ScanFloatWithCommas(ref AMAX))
										{
											UpdateToken("HEUTE.NACHMITTAG.MAXTEMP",AMAX,"<NAT>");
										}
										
										MyScanner.Load(Lines[l+4]);
										
										if (MyScanner.FindToken("<div class=\"c\">") && MyScanner.ScanFloatWithCommas(ref AMIN))
										{
											UpdateToken("HEUTE.NACHMITTAG.MINTEMP",AMIN,"<NAT>");
										}
										
										
										MyScanner.Load(Lines[l+6]);
										
										
										if (MyScanner.FindToken("<strong>") && MyScanner.ScanTextWithoutQuotes(ref AWIND_ART))
										{
											UpdateToken("HEUTE.NACHMITTAG.WINDRICHTUNG",0,AWIND_ART);
										}
										
										MyScanner.Load(Lines[l+6]);
										
										
										if (MyScanner.FindToken("<div class=\"e\">") && MyScanner.ScanFloatWithCommas(ref AWIND_SPD))
										{
											UpdateToken("HEUTE.NACHMITTAG.WINDGESCHWINDIGKEIT",AWIND_SPD*1000/3600,"<NAT>");
										}
										
										
										MyScanner.Load(Lines[l+8]);
										
										if (MyScanner.FindToken("<div class=\"g\">Niederschlag: ") && MyScanner.ScanFloatWithCommas(ref ANIEDERSCHLAG))
										{
											UpdateToken("HEUTE.NACHMITTAG.NIEDERSCHLAG",ANIEDERSCHLAG,"<NAT>");
										}
										
										MyScanner.Load(Lines[l+9]);
										
										if (MyScanner.FindToken("<div class=\"h\">Bew&ouml;lkung: ") && MyScanner.ScanFloatWithCommas(ref ABEWOELKUNG))
										{
											UpdateToken("HEUTE.NACHMITTAG.BEWOELKUNG",ABEWOELKUNG,"<NAT>");
										}
										
										
									}							
								}
								
								// Process 20-24
								
								if (Lines[l].IndexOf("<div class=\"box abend\">")>=0)
								{
									// Same layout and checks as the block above, written under the
									// HEUTE.ABEND prefix.
									bool bLineFormatOK=true;
									
									string AALT;
									double AMIN;
									double AMAX;
									string AWIND_ART;
									double AWIND_SPD;
									double ANIEDERSCHLAG;
									double ABEWOELKUNG;
									
									AALT="";
									AMIN=0;
									AMAX=0;
									AWIND_ART="";
									AWIND_SPD=0;
									ANIEDERSCHLAG=0;
									ABEWOELKUNG=0;
									
									if (Lines[l+1].IndexOf("class=\"title\"")<0) bLineFormatOK=false;
									if (Lines[l+2].IndexOf("class=\"a\"")<0) bLineFormatOK=false;
									if (Lines[l+3].IndexOf("class=\"b\"")<0) bLineFormatOK=false;
									if (Lines[l+4].IndexOf("class=\"c\"")<0) bLineFormatOK=false;
									if (Lines[l+5].IndexOf("class=\"d\"")<0) bLineFormatOK=false;
									if (Lines[l+6].IndexOf("class=\"e\"")<0) bLineFormatOK=false;
									if (Lines[l+7].IndexOf("class=\"f\"")<0) bLineFormatOK=false;
									if (Lines[l+8].IndexOf("class=\"g\"")<0) bLineFormatOK=false;
									if (Lines[l+9].IndexOf("class=\"h\"")<0) bLineFormatOK=false;
									
									if (bLineFormatOK)
									{
										// hier die Daten extrahieren
										
										MyScanner.Load(Lines[l+2]);
										
										if (MyScanner.FindToken("alt=") && MyScanner.ScanText(ref AALT))
										{
											UpdateToken("HEUTE.ABEND.HELLIGKEIT",0,AALT);
										}
										
										MyScanner.Load(Lines[l+3]);
										
										if (MyScanner.FindToken("<div class=\"b\">") && MyScanner.ScanFloatWithCommas(ref AMAX))
										{
											UpdateToken("HEUTE.ABEND.MAXTEMP",AMAX,"<NAT>");
										}
										
										MyScanner.Load(Lines[l+4]);
										
										if (MyScanner.FindToken("<div class=\"c\">") && MyScanner.ScanFloatWithCommas(ref AMIN))
										{
											UpdateToken("HEUTE.ABEND.MINTEMP",AMIN,"<NAT>");
										}
										
										
										MyScanner.Load(Lines[l+6]);
										
										
										if (MyScanner.FindToken("<strong>") && MyScanner.ScanTextWithoutQuotes(ref AWIND_ART))
										{
											UpdateToken("HEUTE.ABEND.WINDRICHTUNG",0,AWIND_ART);
										}
										
										MyScanner.Load(Lines[l+6]);
										
										
										if (MyScanner.FindToken("<div class=\"e\">") && MyScanner.ScanFloatWithCommas(ref AWIND_SPD))
										{
											UpdateToken("HEUTE.ABEND.WINDGESCHWINDIGKEIT",AWIND_SPD*1000/3600,"<NAT>");
										}
										
										MyScanner.Load(Lines[l+8]);
										
										if (MyScanner.FindToken("<div class=\"g\">Niederschlag: ") && MyScanner.ScanFloatWithCommas(ref ANIEDERSCHLAG))
										{
											UpdateToken("HEUTE.ABEND.NIEDERSCHLAG",ANIEDERSCHLAG,"<NAT>");
										}
										
										MyScanner.Load(Lines[l+9]);
										
										if (MyScanner.FindToken("<div class=\"h\">Bew&ouml;lkung: ") && MyScanner.ScanFloatWithCommas(ref ABEWOELKUNG))
										{
											UpdateToken("HEUTE.ABEND.BEWOELKUNG",ABEWOELKUNG,"<NAT>");
										}
										
										
									}							
								}
								
								// Process NACHT ->
								
								if (Lines[l].IndexOf("<div class=\"box nacht\">")>=0)
								{
									// Same layout and checks as the block above, written under the
									// HEUTE.NACHT prefix.
									bool bLineFormatOK=true;
									
									string AALT;
									double AMIN;
									double AMAX;
									string AWIND_ART;
									double AWIND_SPD;
									double ANIEDERSCHLAG;
									double ABEWOELKUNG;
									
									AALT="";
									AMIN=0;
									AMAX=0;
									AWIND_ART="";
									AWIND_SPD=0;
									ANIEDERSCHLAG=0;
									ABEWOELKUNG=0;
									
									if (Lines[l+1].IndexOf("class=\"title\"")<0) bLineFormatOK=false;
									if (Lines[l+2].IndexOf("class=\"a\"")<0) bLineFormatOK=false;
									if (Lines[l+3].IndexOf("class=\"b\"")<0) bLineFormatOK=false;
									if (Lines[l+4].IndexOf("class=\"c\"")<0) bLineFormatOK=false;
									if (Lines[l+5].IndexOf("class=\"d\"")<0) bLineFormatOK=false;
									if (Lines[l+6].IndexOf("class=\"e\"")<0) bLineFormatOK=false;
									if (Lines[l+7].IndexOf("class=\"f\"")<0) bLineFormatOK=false;
									if (Lines[l+8].IndexOf("class=\"g\"")<0) bLineFormatOK=false;
									if (Lines[l+9].IndexOf("class=\"h\"")<0) bLineFormatOK=false;
									
									if (bLineFormatOK)
									{
										// hier die Daten extrahieren
										
										MyScanner.Load(Lines[l+2]);
										
										if (MyScanner.FindToken("alt=") && MyScanner.ScanText(ref AALT))
										{
											UpdateToken("HEUTE.NACHT.HELLIGKEIT",0,AALT);
										}
										
										MyScanner.Load(Lines[l+3]);
										
										if (MyScanner.FindToken("<div class=\"b\">") && MyScanner.ScanFloatWithCommas(ref AMAX))
										{
											UpdateToken("HEUTE.NACHT.MAXTEMP",AMAX,"<NAT>");
										}
										
										MyScanner.Load(Lines[l+4]);
										
										if (MyScanner.FindToken("<div class=\"c\">") && MyScanner.ScanFloatWithCommas(ref AMIN))
										{
											UpdateToken("HEUTE.NACHT.MINTEMP",AMIN,"<NAT>");
										}
										
										
										MyScanner.Load(Lines[l+6]);
										
										
										if (MyScanner.FindToken("<strong>") && MyScanner.ScanTextWithoutQuotes(ref AWIND_ART))
										{
											UpdateToken("HEUTE.NACHT.WINDRICHTUNG",0,AWIND_ART);
										}
										
										MyScanner.Load(Lines[l+6]);
										
										
										if (MyScanner.FindToken("<div class=\"e\">") && MyScanner.ScanFloatWithCommas(ref AWIND_SPD))
										{
											UpdateToken("HEUTE.NACHT.WINDGESCHWINDIGKEIT",AWIND_SPD*1000/3600,"<NAT>");
										}
										
										MyScanner.Load(Lines[l+8]);
										
										if (MyScanner.FindToken("<div class=\"g\">Niederschlag: ") && MyScanner.ScanFloatWithCommas(ref ANIEDERSCHLAG))
										{
											UpdateToken("HEUTE.NACHT.NIEDERSCHLAG",ANIEDERSCHLAG,"<NAT>");
										}
										
										MyScanner.Load(Lines[l+9]);
										
										if (MyScanner.FindToken("<div class=\"h\">Bew&ouml;lkung: ") && MyScanner.ScanFloatWithCommas(ref ABEWOELKUNG))
										{
											UpdateToken("HEUTE.NACHT.BEWOELKUNG",ABEWOELKUNG,"<NAT>");
										}
										
										
									}							
								}
								
							}
							
							// Reached only when no exception occurred. A block whose markers did
							// not match is skipped and does not set ComError.
							ComError=false;
						}
						catch
						{
							
							// Tokens written by blocks handled before the failure keep their new
							// values.
							ComError=true;
						}
						
						s=0;
						break;
						
					case 11000:
						
						if (DoClearAllTokens)
						{
							MyTokens.Clear();
							TokenIndex=0;
							DoClearAllTokens=false;
						}
						
						bComError=false;
						
						try
						{
							
							HttpWebRequest req = (HttpWebRequest)WebRequest.Create(MyPath);
							req.Method = "POST";
							req.MediaType = "HTTP/1.1";
							req.ContentType = "text/xml";
							req.UserAgent="Example Client";
							HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
							Stream strm = resp.GetResponseStream();
							StreamReader rdr = new StreamReader(strm,System.Text.Encoding.UTF8);
							string s = rdr.ReadToEnd();
							rdr.Close();
							
							// DEBUG only
							
							StreamWriter wtr = new StreamWriter("ALMERIA.TMP");
							// Each cycle overwrites the file written here with the latest raw
							// response, in the working directory.
							wtr.Write(s);
							wtr.Close();
							wtr=null;
							
							string[] Lines;
							
							Lines=s.Split(new char[] {'\x0A'});
							
							// Per-hour results, indexed by the hour number read from each tooltip
							// line. Temperatures start at 99 and the other arrays at 9999, and the
							// aggregates below skip those markers.
							double[] HOUR_MAX_RAIN=new double[24];
							double[] HOUR_MAX_COVER=new double[24];
							double[] HOUR_MAX_SPEED=new double[24];
							double[] HOUR_MIN_TEMP=new double[24];
							double[] HOUR_MAX_TEMP=new double[24];
							
							// 9999 is published as the start hour when no tooltip with index 0
							// carried a time.
							int START_HOUR=9999;
							
							for(int r=0;r<24;r++)
							{
								HOUR_MIN_TEMP[r]=99;
								HOUR_MAX_TEMP[r]=99;
								HOUR_MAX_RAIN[r]=9999;
								HOUR_MAX_COVER[r]=9999;
								HOUR_MAX_SPEED[r]=9999;
							}
							
							
							for(int l=0;l<Lines.Length;l++)
							{
								// Chart 0 lines carry the minimum and maximum temperature. Charts
								// 1, 2 and 3 each carry one maximum, for rain, cloud cover and
								// wind speed in that order.
								if (Lines[l].IndexOf("jsChartsInstance0.setTooltip([")>=0)
								{
									int HOUR=99;
									double MIN_TEMP=99;
									double MAX_TEMP=99;
									
									int H=99;
									
									MyScanner.Load(Lines[l]);
									
									if (MyScanner.FindToken("jsChartsInstance0.setTooltip(["))
										MyScanner.ScanInteger(ref HOUR);
									
									// Reloaded so the tooltip searches start at the beginning of
									// the line rather than after the hour. Min is searched before
									// Max.
									MyScanner.Load(Lines[l]);
									
									if (MyScanner.FindToken("<div class='tooltip'>Min<br><b>"))
										MyScanner.ScanFloatWithCommas(ref MIN_TEMP);
									
									if (MyScanner.FindToken("<div class='tooltip'>Max<br><b>"))
										MyScanner.ScanFloatWithCommas(ref MAX_TEMP);
									
									// The time in any chart's index-0 tooltip becomes the start
									// hour, and the last such line read wins.
									if (MyScanner.FindToken("<span class='hide text'>"))
									{
										MyScanner.ScanInteger(ref H);
										if (HOUR==0)
											START_HOUR=H;
									}
									
									// An index still at 99 means the hour could not be read, and
									// the line is ignored. A temperature still at 99 does not
									// overwrite its slot.
									if (HOUR!=99)
									{
										if (MIN_TEMP!=99)
											HOUR_MIN_TEMP[HOUR]=MIN_TEMP;
										
										if (MAX_TEMP!=99)
											HOUR_MAX_TEMP[HOUR]=MAX_TEMP;
										
									}
									
								}
								
								if (Lines[l].IndexOf("jsChartsInstance1.setTooltip(")>=0)
								{
									int HOUR=99;
									double MAX_RAIN=99;
									
									int H=99;
									
									MyScanner.Load(Lines[l]);
									
									if (MyScanner.FindToken("jsChartsInstance1.setTooltip(["))
										MyScanner.ScanInteger(ref HOUR);
									
									MyScanner.Load(Lines[l]);
									
									if (MyScanner.FindToken("<div class='tooltip'>Max<br><b>"))
										MyScanner.ScanFloatWithCommas(ref MAX_RAIN);
									
									if (MyScanner.FindToken("<span class='hide text'>"))
									{
										MyScanner.ScanInteger(ref H);
										if (HOUR==0)
											START_HOUR=H;
									}
									
									if (HOUR!=99 && MAX_RAIN!=9999)
									{
										HOUR_MAX_RAIN[HOUR]=MAX_RAIN;
									}
									
								}
								
								
								if (Lines[l].IndexOf("jsChartsInstance2.setTooltip(")>=0)
								{
									
									int HOUR=99;
									double MAX_COVER=99;
									
									int H=99;
									
									MyScanner.Load(Lines[l]);
									
									if (MyScanner.FindToken("jsChartsInstance2.setTooltip(["))
										MyScanner.ScanInteger(ref HOUR);
									
									MyScanner.Load(Lines[l]);
									
									
									if (MyScanner.FindToken("<div class='tooltip'>Max<br><b>"))
										MyScanner.ScanFloatWithCommas(ref MAX_COVER);
									
									if (MyScanner.FindToken("<span class='hide text'>"))
									{
										MyScanner.ScanInteger(ref H);
										if (HOUR==0)
											START_HOUR=H;
									}
									
									if (HOUR!=99 && MAX_COVER!=9999)
									{
										HOUR_MAX_COVER[HOUR]=MAX_COVER;
									}
									
								}
								
								
								
								
								if (Lines[l].IndexOf("jsChartsInstance3.setTooltip(")>=0)
								{
									int HOUR=99;
									double MAX_SPEED=99;
									
									int H=99;
									
									MyScanner.Load(Lines[l]);
									
									if (MyScanner.FindToken("jsChartsInstance3.setTooltip(["))
										MyScanner.ScanInteger(ref HOUR);
									
									MyScanner.Load(Lines[l]);
									
									if (MyScanner.FindToken("<div class='tooltip'>Max<br><b>"))
										MyScanner.ScanFloatWithCommas(ref MAX_SPEED);
									
									if (MyScanner.FindToken("<span class='hide text'>"))
									{
										MyScanner.ScanInteger(ref H);
										if (HOUR==0 )
											START_HOUR=H;
									}
									
									if (HOUR!=99 && MAX_SPEED!=9999)
									{
										// Stored in m/s: 18 km/h gives 18*1000/3600 = 5.
										HOUR_MAX_SPEED[HOUR]=MAX_SPEED*1000/3600;
									}
									
								}
								
								
							}
							
							// Store Data to Tokenlist
							
							for(int r=0;r<24;r++)
							{
								// Publishes one token per hour and quantity; index 7 gives
								// 24H_RAIN_07. Hours never filled are published with their 99 or
								// 9999 marker.
								string w="24H_RAIN_"+r.ToString("00");
								UpdateToken(w,HOUR_MAX_RAIN[r],"<NAT>");
								w="24H_WIND_SPEED_"+r.ToString("00");
								UpdateToken(w,HOUR_MAX_SPEED[r],"<NAT>");
								w="24H_CLOUD_COVER_"+r.ToString("00");
								UpdateToken(w,HOUR_MAX_COVER[r],"<NAT>");
								w="24H_TEMP_MIN_"+r.ToString("00");
								UpdateToken(w,HOUR_MIN_TEMP[r],"<NAT>");
								w="24H_TEMP_MAX_"+r.ToString("00");
								UpdateToken(w,HOUR_MAX_TEMP[r],"<NAT>");
								
							}
							
							UpdateToken("24H_STARTHOUR",START_HOUR,"<NAT>");
							
							// Process Min, Max, Avg
							
							/// Dimensions
							
							double TEMP_MIN_MIN=9999999;
							// Minimum and maximum start far outside any real reading so the first
							// value replaces them. With a count of 0 they are published unchanged.
							double TEMP_MIN_MAX=-9999999;
							double TEMP_MIN_AVG=0;
							int TEMP_MIN_CNT=0;
							
							double TEMP_MAX_MIN=9999999;
							double TEMP_MAX_MAX=-9999999;
							double TEMP_MAX_AVG=0;
							int TEMP_MAX_CNT=0;
							
							double CLOUD_COVER_MIN=9999999;
							double CLOUD_COVER_MAX=-9999999;
							double CLOUD_COVER_AVG=0;
							int CLOUD_COVER_CNT=0;
							
							double RAIN_MIN=9999999;
							double RAIN_MAX=-9999999;
							double RAIN_AVG=0;
							int RAIN_CNT=0;
							
							double WIND_SPEED_MIN=9999999;
							double WIND_SPEED_MAX=-9999999;
							double WIND_SPEED_AVG=0;
							int WIND_SPEED_CNT=0;
							
							// Add Up
							
							for(int r=0;r<24;r++)
							{
								
								// Each quantity is counted on its own, so the CNT tokens differ
								// when one chart supplied fewer hours than another.
								if (HOUR_MIN_TEMP[r]!=99)
								{
									TEMP_MIN_CNT++;
									if (HOUR_MIN_TEMP[r]<TEMP_MIN_MIN) TEMP_MIN_MIN=HOUR_MIN_TEMP[r];
									if (HOUR_MIN_TEMP[r]>TEMP_MIN_MAX) TEMP_MIN_MAX=HOUR_MIN_TEMP[r];
									TEMP_MIN_AVG+=HOUR_MIN_TEMP[r];
								}
								
								if (HOUR_MAX_TEMP[r]!=99)
								{
									TEMP_MAX_CNT++;
									if (HOUR_MAX_TEMP[r]<TEMP_MAX_MIN) TEMP_MAX_MIN=HOUR_MAX_TEMP[r];
									if (HOUR_MAX_TEMP[r]>TEMP_MAX_MAX) TEMP_MAX_MAX=HOUR_MAX_TEMP[r];
									TEMP_MAX_AVG+=HOUR_MAX_TEMP[r];
								}
								
								
								if (HOUR_MAX_COVER[r]!=9999)
								{
									CLOUD_COVER_CNT++;
									if (HOUR_MAX_COVER[r]<CLOUD_COVER_MIN) CLOUD_COVER_MIN=HOUR_MAX_COVER[r];
									if (HOUR_MAX_COVER[r]>CLOUD_COVER_MAX) CLOUD_COVER_MAX=HOUR_MAX_COVER[r];
									CLOUD_COVER_AVG+=HOUR_MAX_COVER[r];
								}
								
								
								if (HOUR_MAX_RAIN[r]!=9999)
								{
									RAIN_CNT++;
									if (HOUR_MAX_RAIN[r]<RAIN_MIN) RAIN_MIN=HOUR_MAX_RAIN[r];
									if (HOUR_MAX_RAIN[r]>RAIN_MAX) RAIN_MAX=HOUR_MAX_RAIN[r];
									RAIN_AVG+=HOUR_MAX_RAIN[r];
								}
								
								if (HOUR_MAX_SPEED[r]!=9999)
								{
									WIND_SPEED_CNT++;
									if (HOUR_MAX_SPEED[r]<WIND_SPEED_MIN) WIND_SPEED_MIN=HOUR_MAX_SPEED[r];
									if (HOUR_MAX_SPEED[r]>WIND_SPEED_MAX) WIND_SPEED_MAX=HOUR_MAX_SPEED[r];
									WIND_SPEED_AVG+=HOUR_MAX_SPEED[r];
								}
								
							}
							
							// Calc AVG
							
							if (TEMP_MIN_CNT>0)
								TEMP_MIN_AVG=TEMP_MIN_AVG/TEMP_MIN_CNT;
							else
								TEMP_MIN_AVG=0;
							
							// Each average divides by that quantity's own count, and it is 0 when
							// the count is 0.
							if (TEMP_MAX_CNT>0)
								TEMP_MAX_AVG=TEMP_MAX_AVG/TEMP_MAX_CNT;
							else
								TEMP_MAX_AVG=0;
							
							if (CLOUD_COVER_CNT>0)
								CLOUD_COVER_AVG=CLOUD_COVER_AVG/CLOUD_COVER_CNT;
							else
								CLOUD_COVER_AVG=0;
							
							if (RAIN_CNT>0)
								RAIN_AVG=RAIN_AVG/RAIN_CNT;
							else
								RAIN_AVG=0;
							
							if (WIND_SPEED_CNT>0)
								WIND_SPEED_AVG=WIND_SPEED_AVG/WIND_SPEED_CNT;
							else
								WIND_SPEED_AVG=0;
							
							// Update
							
							UpdateToken("24H_TEMP_MIN_MIN",TEMP_MIN_MIN,"<NAT>");	// [°C]
							UpdateToken("24H_TEMP_MIN_MAX",TEMP_MIN_MAX,"<NAT>");	// [°C]
							UpdateToken("24H_TEMP_MIN_AVG",TEMP_MIN_AVG,"<NAT>");	// [°C]
							UpdateToken("24H_TEMP_MIN_CNT",TEMP_MIN_CNT,"<NAT>");
							
							UpdateToken("24H_TEMP_MAX_MIN",TEMP_MAX_MIN,"<NAT>");	// [°C]
							UpdateToken("24H_TEMP_MAX_MAX",TEMP_MAX_MAX,"<NAT>");	// [°C]
							UpdateToken("24H_TEMP_MAX_AVG",TEMP_MAX_AVG,"<NAT>");	// [°C]
							UpdateToken("24H_TEMP_MAX_CNT",TEMP_MAX_CNT,"<NAT>");
							
							UpdateToken("24H_CLOUD_COVER_MIN",CLOUD_COVER_MIN,"<NAT>");	// [%]
							UpdateToken("24H_CLOUD_COVER_MAX",CLOUD_COVER_MAX,"<NAT>");	// [%]
							UpdateToken("24H_CLOUD_COVER_AVG",CLOUD_COVER_AVG,"<NAT>");	// [%]
							UpdateToken("24H_CLOUD_COVER_CNT",CLOUD_COVER_CNT,"<NAT>");
							
							UpdateToken("24H_RAIN_MIN",RAIN_MIN,"<NAT>");	// [mm]
							UpdateToken("24H_RAIN_MAX",RAIN_MAX,"<NAT>");	// [mm]
							UpdateToken("24H_RAIN_AVG",RAIN_AVG,"<NAT>");	// [mm]
							UpdateToken("24H_RAIN_CNT",RAIN_CNT,"<NAT>");
							
							UpdateToken("24H_WIND_SPEED_MIN",WIND_SPEED_MIN,"<NAT>");	// [m/s]
							UpdateToken("24H_WIND_SPEED_MAX",WIND_SPEED_MAX,"<NAT>");	// [m/s]
							UpdateToken("24H_WIND_SPEED_AVG",WIND_SPEED_AVG,"<NAT>");	// [m/s]
							UpdateToken("24H_WIND_SPEED_CNT",WIND_SPEED_CNT,"<NAT>");
							
							ComError=false;
						}
						catch
						{
							
							ComError=true;
						}
						
						s=0;
						break;
						
					case 20000:
						
						if (DoClearAllTokens)
						{
							MyTokens.Clear();
							TokenIndex=0;
							DoClearAllTokens=false;
						}
						
						bComError=false;
						
						// Process Kapsch PVA Data File
						
						try
						{
							
							// The file is read with code page 1252. A file that cannot be opened
							// ends the state in the catch, with ComError set.
							StreamReader MyReader3=new StreamReader(MyPath,System.Text.Encoding.GetEncoding(1252));
							
							while (!MyReader3.EndOfStream)
							{
								MyLine=MyReader3.ReadLine();
								
								CycleCount++;
								
								// jetzt die Zeile scannen
								
								CultureInfo ci = CultureInfo.GetCultureInfo("de-DE");
								
								// A valid line holds twenty fields, each followed by a semicolon,
								// then a # and the end of line. Only the separators, the # and the
								// end of line decide validity; the results of the field scans are
								// not checked.
								bool bLineFormatOK=true;
								
								string
									FAHRZEUG,
								FNL_ZAHL,
								FAHRER,
								BEZEICHNUNG,
								KUERZEL,
								FAHRZEUG_ART,
								TYP_1,
								TYP_2,
								TYP_3,
								TYP_4,
								ZEITEN_13,
								EMAIL_1,
								EMAIL_2,
								NEXTEL_1,
								NEXTEL_2
								
								;
								
								int
								DG,
								FB,
								XX_1_,
								XX_2_,
								MITARBEITER
								
								;
								
								// The language requires ref arguments to be definitely assigned,
								// so every field starts empty or 0 for each line.
								FAHRZEUG="";
								FNL_ZAHL="";
								FAHRER="";
								BEZEICHNUNG="";
								KUERZEL="";
								FAHRZEUG_ART="";
								TYP_1="";
								TYP_2="";
								TYP_3="";
								TYP_4="";
								ZEITEN_13="";
								EMAIL_1="";
								EMAIL_2="";
								NEXTEL_1="";
								NEXTEL_2="";
								
								DG=0;
								FB=0;
								XX_1_=0;
								XX_2_=0;
								MITARBEITER=0;
								
								MyScanner.Load(MyLine);
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref FAHRZEUG);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref FNL_ZAHL);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref FAHRER);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref BEZEICHNUNG);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref KUERZEL);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanInteger(ref DG);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref FAHRZEUG_ART);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref TYP_1);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref TYP_2);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref TYP_3);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanInteger(ref FB);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref TYP_4);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref ZEITEN_13);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref EMAIL_1);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref EMAIL_2);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref NEXTEL_1);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanTextWithoutQuotesTillSemicolon(ref NEXTEL_2);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanInteger(ref XX_1_);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanInteger(ref XX_2_);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								MyScanner.ScanInteger(ref MITARBEITER);
								if (!MyScanner.ScanToken(";")) bLineFormatOK=false;
								
								
								if (!MyScanner.ScanToken("#")) bLineFormatOK=false;
								if (!MyScanner.ScanEOL()) bLineFormatOK=false;
								
								// ProblemID Code
								if (bLineFormatOK)
								{
									// Only lines with a positive number create a token. Number 7
									// gives PERSON7, whose text is BEZEICHNUNG, a space and
									// FAHRER. A later line with the same number replaces that
									// text.
									if (MITARBEITER>0)
										UpdateToken("PERSON"+MITARBEITER,0,BEZEICHNUNG+" "+FAHRER);
									
								}
								else
								{
									// A malformed line sets ComError, but the following lines are
									// still processed.
									bComError=true;								
								}
							}
							
							MyReader3.Close();
							MyReader3=null;
						}
						catch(Exception ex)
						{
							Log("EXCEPTION"+ex.Message);            
							bComError=true;
						}
						
						// The result is stored only after the whole file has been handled, so
						// readers see one value per pass.
						ComError=bComError;
						

						
						s=0;
						break;
						
				}
				
#pragma warning restore 162

			}
		}
		
		///
		/// Start the Thread
		///
		public void Start()
		{
			// Running is set before the thread starts, so the loop condition already holds on its
			// first check. As a background thread it does not keep the process alive, and its name
			// carries the type and the path.
			Running=true;
			t=new Thread(new ThreadStart(ThreadProc));
			t.IsBackground=true;
			t.Priority=ThreadPriority.BelowNormal;
			t.Name="FILESERVER:"+MyType+","+MyPath;
			t.Start();
		}
		
		///
		/// Stop the Thread
		///
		public void Stop()
		{
			// Stop only clears the flag and does not wait. The worker finishes its current sleep
			// and state before the loop ends.
			if (!Running)
				return;
			
			Running=false;
		}
		
		
		///
		/// Clear the Tokenlist
		///
		public void ClearAllTokens()
		{
			// The list is cleared at once under clrmut, and DoClearAllTokens makes the worker
			// clear it again before its next parse. Placeholders that FindToken inserts in between
			// are therefore removed too.
			lock(clrmut)
			{
				TokenIndex=0;
				MyTokens.Clear();
				DoClearAllTokens=true;
			}
		}
		
		///
		///	Set Sleeptime for Loop
		///
		public void SetSpeed(int ASpeed)
		{
			// Clamped to 10..5000 ms: 3 becomes 10 and 8000 becomes 5000. The new value applies
			// from the next sleep.
			if (ASpeed<10)
				ASpeed=10;
			if (ASpeed>5000)
				ASpeed=5000;
			
			MySpeed=ASpeed;
			
		}
		
		///
		/// Set Length of Send for Delayed Send
		///
		public void SetSendLength(int ALength)
		{
			// Clamped to 0..2000: -5 becomes 0 and 2500 becomes 2000.
			if (ALength<0) ALength=0;
			if (ALength>2000) ALength=2000;
			
			MySendLength=ALength;
		}
		
		///
		/// Set Priority of Thread
		///
		public void SetPriority(int APriority)
		{
			// Codes 0 to 4 map to the priorities below, and any other value maps to BelowNormal,
			// the priority Start uses. t exists only after Start; before that the call throws a
			// NullReferenceException.
			switch(APriority)
			{
				case 0:
					t.Priority=ThreadPriority.Normal;
					break;
				case 1:
					t.Priority=ThreadPriority.BelowNormal;
					break;
				case 2:
					t.Priority=ThreadPriority.Lowest;
					break;
				case 3:
					t.Priority=ThreadPriority.AboveNormal;
					break;
				case 4:
					t.Priority=ThreadPriority.Highest;
					break;
				default:
					t.Priority=ThreadPriority.BelowNormal;
					break;
			}
		}
		
		///
		/// Get number of Errors
		///
		public int getErrors()
		{
			return Errors;
		}
		
		///
		/// Get State Variable State Machine
		///
		public int getState()
		{
			// Returns 0 while idle and the state number while a parse is running.
			return s;
		}
		
		///
		/// Set Error Counter to zero
		///
		public void setErrors()
		{
			Errors=0;
		}
		
		///
		/// For writing debug logs
		///
		public void Log(string ALine)
		{
			
		}
		
	}
}
