/*
 * Reads a string left to right with one cursor and offers many small recognisers. Each recogniser
 * tries to match one form at the cursor: tokens, quoted strings with escapes, names, integers, hex
 * and decimal numbers, dotted addresses, dates and times, XML tag pieces, and bracketed or
 * separated expressions. Load or SetText installs the text and resets the cursor. Most recognisers
 * then read through NextChar, which yields zero at the end. Backtracking uses two one-slot
 * bookmarks: Save/Restore for a one-character step back or a full reset inside a recogniser, and
 * Save2/Restore2 for recognisers that call other recognisers, since those overwrite the first
 * bookmark.
 */
using System;

namespace WELDEREN
{
	
	/// <summary>
	/// Cursor-based scanner over one string. On success a Scan method advances past what it matched
	/// and returns true. On failure most of them put the cursor back where they started.
	/// </summary>
	public class Scanner
	{
		//*********************************
		private string Text;
		/// <summary>
		/// Current read position. Move and NextChar keep it between 0 and TxtLen, which is what
		/// lets GetText's Substring call succeed.
		/// </summary>
		private int Index;
		/// <summary>
		/// Bookmark for Save/Restore. Almost every Scan method calls Save internally, so a caller
		/// cannot keep a Save across a call to another Scan method.
		/// </summary>
		private int Index1;
		/// <summary>
		/// Second bookmark for Save2/Restore2. Composite recognisers such as ScanIP and ScanTime
		/// use it because the ScanInteger calls inside them overwrite Index1. ScanText, ScanXMLTag
		/// and ScanXMLValue use it for a one-character lookahead.
		/// </summary>
		private int Index2;
		/// <summary>
		/// Cached length of Text. It is the upper bound for Index and must be refreshed whenever
		/// Text is replaced, as Load, SetText and FindToken do.
		/// </summary>
		private int TxtLen;
		//*********************************
		
		public Scanner()
		{
		}
		//*********************************
		~Scanner()
		{
		}
		//*********************************
		public void Load(string AText)
		{
			// A null argument becomes an empty text, so later Substring and Length calls have a
			// valid string. Any exception leaves the same empty state.
			try{
			  if (AText == null){
			    Text = "";
			    Index = 0;
			    TxtLen = 0;}
			else
			{
			Text = AText;
			Index = 0;
			TxtLen = Text.Length;}}
			catch
			{
			Text = "";
			Index = 0;
			TxtLen = 0;}
			
		}
		//*********************************
		public void Save()
		{
			// Only one position is held. A second Save before Restore loses the first.
			Index1 = Index;
		}
		//*********************************
		public void Restore()
		{
			Index = Index1;
		}
		//*********************************
		public void Save2()
		{
			Index2 = Index;
		}
		//*********************************
		public void Restore2()
		{
			Index = Index2;
		}
		//*********************************
		public void Move(int size)
		{
			// Clamps at the end of the text, so moving past it leaves the cursor exactly at TxtLen
			// and ScanEOF then reports true.
			Index = Index + size;
			if (Index > TxtLen)
			  Index = TxtLen;
		
		}
		//*********************************
		public char NextChar()
		{
			char Result;
			// At or past the end this returns the zero character instead of throwing. Every loop
			// here stops on zero, so a literal NUL inside the text is treated the same as end of
			// input.
			if (Index < TxtLen)
			{
				Result = Text[Index++];
				if (Index >= TxtLen)
					Index = TxtLen;
			}
			else
				Result = (char) 0;
			return Result;
		}
		//*********************************
		public bool ScanToken(string AToken)
		{
			// Compares against the unread remainder only and moves just on a match, so a failed
			// call leaves the cursor untouched.
			if (GetText().StartsWith(AToken))
			{
				Move(AToken.Length);
				return true;
			}
			return false;
		}
		//*********************************
		public bool ScanUpperCaseToken(string AToken)
		{
			// Only the remaining text is upper-cased, not AToken, so a match needs AToken in upper
			// case. For example, text "begin" matches "BEGIN" but not "begin". The cursor moves by
			// AToken's length.
			if (GetText().ToUpper().StartsWith(AToken))
			{
				Move(AToken.Length);
				return true;
			}
			return false;
		}
		//*********************************
		public bool ScanJN(ref bool JN)
		{
			// The return value says whether J or N was present. JN carries which one: J gives true
			// and N gives false. Any other character leaves JN false and returns false.
			JN = false;
			if (GetText().StartsWith("J"))
			{
				Move(1);
				JN = true;
				return true;
			}
			else if (GetText().StartsWith("N"))
			{
				Move(1);
				JN = false;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Reads a tag such as "&lt;item&gt;" into "item". The form "&lt;/item&gt;" gives the same
		/// name with AXMLItsEndTagType set. Every '/' after the optional leading one is skipped, so
		/// "&lt;br/&gt;" yields "br". Everything else up to '&gt;' goes into the name, including
		/// spaces and attributes.
		/// </summary>
		public bool ScanXMLTag(ref string AXMLTag, ref bool AXMLItsEndTagType)
		{
			AXMLTag = "";
			AXMLItsEndTagType = false;
			char c;
			Save();
			c = NextChar();
			if (c == '<')
			{
				// One-character lookahead. If the character after '<' is not '/', Restore2 puts it
				// back so it becomes the first character of the name.
				Save2();
				c = NextChar();
				if (c != '/')
				{
					Restore2();
				}
				else
				{
					AXMLItsEndTagType = true;
				}
				bool cond = true;
				while (cond)
				{
					c = NextChar();
					if (c != '>' && c != '/' && c != 0)
					{
						AXMLTag = AXMLTag + c;
						cond = true;
					}
					else if (c == '/')
					{
						cond = true;
					}
					else
						cond = false;
				}
				// The loop stops on '>' or at end of input. Only '>' counts as a complete tag.
				// Otherwise the cursor returns to before '<'.
				if (c == '>')
				{
					return true;
				}
				Restore();
				return false;
			}
			else
			{
				Restore();
				return false;
			}
		}
		/// <summary>
		/// Collects element text up to the next '&lt;'. Save2 is taken before every read, so
		/// Restore2 leaves that '&lt;' unread for a following ScanXMLTag. If no '&lt;' follows, the
		/// whole scan is undone and false is returned.
		/// </summary>
		public bool ScanXMLValue(ref string AXMLValue)
		{
			AXMLValue = "";
			char c = (char) 0;
			Save();
			bool cond = true;
			while (cond)
			{
				Save2();
				c = NextChar();
				if (c != '<' && c != 0)
				{
					AXMLValue = AXMLValue + c;
					cond = true;
				}
				else
					cond = false;
			}
			if (c == '<')
			{
				Restore2();
				return true;
			}
			Restore();
			return false;
		}
		//*********************************
		public bool ScanText(ref string AText)
		{
			// Reads a double-quoted string. Backslash escapes are translated, an unknown escape
			// character is dropped, and a doubled quote stands for one quote. For example,
			// "a""b\n" yields a, quote, b and a newline. True is returned only when a closing
			// quote ends the loop; reaching end of input restores the start.
			char c, c2;
			bool cond;
			AText = "";
			c = ' ';
			Save();
			c = NextChar();
			if (c == '\x0022')
			{
				cond = true;
				while (cond)
				{
					c = NextChar();
					cond = false;
					if (c == '\\')
					{
						{
							c = NextChar();
							if (c == 'n')
								AText = AText + '\n';
							else if (c == 'r')
								AText = AText + '\r';
							else if (c == 't')
								AText = AText + '\t';
							else if (c == 'v')
								AText = AText + '\v';
							else if (c == 'a')
								AText = AText + '\a';
							else if (c == 'b')
								AText = AText + '\b';
							else if (c == 'f')
								AText = AText + '\f';
							else if (c == '0')
								AText = AText + '\0';
							else if (c == '\'')
								AText = AText + '\'';
							else if (c == '\"')
								AText = AText + '\"';
							else if (c == '?')
								AText = AText + '?';
							else if (c == '\\')
								AText = AText + '\\';
						}
						cond = true;
					}
					else if (c == '\x0022')
					{
						// Lookahead for the doubled-quote form. If the next character is not a
						// quote, it is put back and the quote just read closes the string.
						Save2();
						c2 = NextChar();
						if (c2 == '\x0022')
						{
							AText = AText + c;
							cond = true;
						}
						else
						{
							Restore2();
							cond = false;
						}
					}
					else if (c != '\x0022' && c != 0)
					{
						AText = AText + c;
						cond = true;
					}
					else
						cond = false;
				}
				if (c == '\x0022')
				{
					return true;
				}
				Restore();
				return false;
			}
			else
			{
				Restore();
				return false;
			}
		}
		//*********************************
		
		public bool ScanTextWithoutQuotes(ref string AText)
		{
			// Accepts unquoted text with the same escape handling as ScanText. It stops at a
			// double quote, '<' or end of input, and always returns true, even for an empty
			// result. The stopping character has already been read by NextChar when the loop ends,
			// so the cursor is just past it.
			char c;
			bool cond;
			AText = "";
			Save();

			cond = true;
			while (cond)
			{
				c = NextChar();
				cond = false;
				if (c == '\\')
				{
					{
						c = NextChar();
						if (c == 'n')
							AText = AText + '\n';
						else if (c == 'r')
							AText = AText + '\r';
						else if (c == 't')
							AText = AText + '\t';
						else if (c == 'v')
							AText = AText + '\v';
						else if (c == 'a')
							AText = AText + '\a';
						else if (c == 'b')
							AText = AText + '\b';
						else if (c == 'f')
							AText = AText + '\f';
						else if (c == '0')
							AText = AText + '\0';
						else if (c == '\'')
							AText = AText + '\'';
						else if (c == '\"')
							AText = AText + '\"';
						else if (c == '?')
							AText = AText + '?';
						else if (c == '\\')
							AText = AText + '\\';
					}
					cond = true;
				}

				else if (c != '\x0022' && c != 0 && c != '<')
				{
					AText = AText + c;
					cond = true;
				}
				else
					cond = false;

			}
			return true;
		}
		
		/// <summary>
		/// Variant that also stops at ';'. A fresh Save before each character lets a ';' or the end
		/// of input be put back. A quote or '&lt;' that stops the loop stays read.
		/// </summary>
		public bool ScanTextWithoutQuotesTillSemicolon(ref string AText)
		{
			char c;
			bool cond;
			AText = "";
			cond = true;
			while (cond)
			{
				Save();
				c = NextChar();
				cond = false;
				if (c == '\\')
				{
					{
						c = NextChar();
						if (c == 'n')
							AText = AText + '\n';
						else if (c == 'r')
							AText = AText + '\r';
						else if (c == 't')
							AText = AText + '\t';
						else if (c == 'v')
							AText = AText + '\v';
						else if (c == 'a')
							AText = AText + '\a';
						else if (c == 'b')
							AText = AText + '\b';
						else if (c == 'f')
							AText = AText + '\f';
						else if (c == '0')
							AText = AText + '\0';
						else if (c == '\'')
							AText = AText + '\'';
						else if (c == '\"')
							AText = AText + '\"';
						else if (c == '?')
							AText = AText + '?';
						else if (c == '\\')
							AText = AText + '\\';
					}
					cond = true;
				}

				else if (c != '\x0022' && c != 0 && c != '<' && c != ';')
				{
					AText = AText + c;
					cond = true;
				}
				else if (c == ';' || c == (char)0)
				{
					Restore();
					cond = false;
				}
				else
					cond = false;

			}
			return true;
		}
		
		/// <summary>
		/// Single-quoted counterpart of ScanText with the same escapes. It has no doubled-quote
		/// rule, so the first unescaped quote ends the string.
		/// </summary>
		public bool ScanSingleText(ref string AText)
		{
			char c;
			bool cond;
			AText = "";
			c = ' ';
			Save();
			c = NextChar();
			if (c == '\'')
			{
				cond = true;
				while (cond)
				{
					c = NextChar();
					cond = false;
					if (c == '\\')
					{
						{
							c = NextChar();
							if (c == 'n')
								AText = AText + '\n';
							else if (c == 'r')
								AText = AText + '\r';
							else if (c == 't')
								AText = AText + '\t';
							else if (c == 'v')
								AText = AText + '\v';
							else if (c == 'a')
								AText = AText + '\a';
							else if (c == 'b')
								AText = AText + '\b';
							else if (c == 'f')
								AText = AText + '\f';
							else if (c == '0')
								AText = AText + '\0';
							else if (c == '\'')
								AText = AText + '\'';
							else if (c == '\"')
								AText = AText + '\"';
							else if (c == '?')
								AText = AText + '?';
							else if (c == '\\')
								AText = AText + '\\';
						}
						cond = true;
					}
					else if (c != '\'' && c != 0)
					{
						AText = AText + c;
						cond = true;
					}
					else
						cond = false;
				}
				if (c == '\'')
				{
					return true;
				}
				Restore();
				return false;
			}
			else
			{
				Restore();
				return false;
			}
		}
		//*********************************
		public bool ScanSingeChar(ref int AChar)
		{
			// Matches exactly quote, any one character, quote. For example, 'a' gives AChar 97. No
			// escape handling is applied to the middle character.
			char c;
			AChar = 0;
			Save();
			c = NextChar();
			if (c != '\'')
			{
				Restore();
				return false;
			}
			AChar = NextChar();
			c = NextChar();
			if (c != '\'')
			{
				Restore();
				return false;
			}
			return true;
		}
		//*********************************
		public bool ScanKlammerZu(ref string AText)
		{
			// Expects the opening parenthesis to be already consumed, hence the depth starts at 1.
			// It reads to the end of the input, not just to the matching ')'. Closing parentheses
			// are copied only while the depth is above 1, so the one that closes the group is left
			// out. True is returned only if the depth is exactly 0 at the end. For example,
			// "a(b))" gives "a(b)" and true.
			char c;
			int Klammer;
			AText = "";
			Klammer = 1;
			Save();
			while (true)
			{
				c = NextChar();
				if (c == '(')
				{
					Klammer = Klammer + 1;
					AText = AText + c;
				}
				else if (c == ')')
				{
					if (Klammer > 1)
						AText = AText + c;
					Klammer = Klammer - 1;
				}
				else if (c == 0)
				{
					if (Klammer == 0)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					AText = AText + c;
				}
			}
		}
		//*********************************
		public bool SkipExpression(ref string AText)
		{
			// Reads one argument-like expression and stops before a top-level ',' or ';' or an
			// unmatched ')', leaving it unread. Inside double quotes no character is special. For
			// example, f(a,"x;y"),z yields f(a,"x;y") with the cursor on the comma.
			char c;
			bool Result = false;
			int Klammer;
			bool InString;
			Klammer = 0;
			InString = false;
			AText = "";
			while (true)
			{
				Save();
				c = NextChar();
				if (c == 0)
				{
					// At end of input the expression only counts as complete if every parenthesis
					// was closed and no string is still open.
					Result = Klammer == 0 && !InString;
					Restore();
					break;
				}
				if (InString)
				{
					if (c == '"')
					{
						InString = false;
						AText = AText + c;
					}
					else
					{
						AText = AText + c;
					}
				}
				else if (c == '(')
				{
					Klammer = Klammer + 1;
					AText = AText + c;
				}
				else if (c == '"' && !InString)
				{
					InString = true;
					AText = AText + c;
				}
				else if (c == ')')
				{
					if (Klammer > 0)
					{
						AText = AText + c;
						Klammer = Klammer - 1;
					}
					else
					{
						Result = true;
						Restore();
						break;
					}
				}
				else if (c == ',' || c == ';')
				{
					if (Klammer == 0)
					{
						Result = true;
						Restore();
						break;
					}
					else
					{
						AText = AText + c;
					}
				}
				else
				{
					AText = AText + c;
				}
			}
			
			return Result;
		}
		//*********************************
		public bool ScanString(ref string AText)
		{
			// Reads up to the next '|' or end of input and always returns true. The Save before
			// each read lets the '|' be put back for the caller.
			char c = (char) 0;
			bool cond;
			AText = "";
			cond = true;
			while (cond)
			{
				Save();
				c = NextChar();
				cond = false;
				if (c != '|' && c != 0)
				{
					AText = AText + c;
					cond = true;
				}
				else
					cond = false;
			}
			if (c == '|')
				Restore();
			return true;
		}
		//*********************************
		public bool ScanCommaText(ref string AText)
		{
			// Reads up to a ';' at parenthesis depth 0, which is left unread, or up to end of
			// input. Semicolons inside parentheses are kept in the text. Both outcomes return
			// true.
			char c;
			int Klammer;
			AText = "";
			Klammer = 0;
			do
			{
				Save();
				c = NextChar();
				if (c == '(')
					Klammer = Klammer + 1;
				if (c == ')')
					Klammer = Klammer - 1;
				if (c == ';' && Klammer == 0)
				{
					Restore();
					return true;
				}
				if (c != 0)
				  AText = AText + c;
			}while (c != 0);
			return true;
		}
		//*********************************
		public bool ScanDateTime(ref string AText)
		{
			// Matches the fixed 19-character form DD.MM.YYYY hh:mm:ss digit by digit, for example
			// "24.12.2023 08:05:09", and copies it unchanged. Digit ranges are not checked. On a
			// mismatch the cursor returns to the start, but AText keeps the part read so far.
			char c;
			AText = "";
			Save();
			c = NextChar();
			if (c < '0' || c > '9')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c < '0' || c > '9')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c != '.')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c < '0' || c > '9')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c < '0' || c > '9')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c != '.')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c < '0' || c > '9')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c < '0' || c > '9')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c < '0' || c > '9')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c < '0' || c > '9')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c != ' ')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c < '0' || c > '9')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c < '0' || c > '9')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c != ':')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c < '0' || c > '9')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c < '0' || c > '9')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c != ':')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c < '0' || c > '9')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			c = NextChar();
			if (c < '0' || c > '9')
			{
				Restore();
				return false;
			}
			AText = AText + c;
			return true;
		}
		//*********************************
		public bool ScanInteger(ref int AInt)
		{
			// Optional '-' followed by one or more decimal digits. For "-42x" the loop reads 4 and
			// 2, and then Restore puts back the 'x'. The result is -42. A '-' without a following
			// digit restores the start and fails.
			char c;
			bool negativ;
			negativ = false;
			AInt = 0;
			Save();
			c = NextChar();
			if (c == '-')
			{
				negativ = true;
				c = NextChar();
			}
			if (c >= '0' && c <= '9')
			{
				AInt = c - '0';
				do
				{
					Save();
					c = NextChar();
					if (c >= '0' && c <= '9')
					{
						// Accumulates in int with no range check, so very long digit runs are not
						// limited here.
						AInt = AInt * 10 + c - '0';
					}
				}while (c >= '0' && c <= '9');
				Restore();
				if (negativ)
				{
					AInt = -AInt;
				}
				return true;
			}
			Restore();
			return false;
		}
		
		/// <summary>
		/// Same as ScanInteger but also accepts a leading '+'.
		/// </summary>
		public bool ScanSignedInteger(ref int AInt)
		{
			char c;
			bool negativ;
			negativ = false;
			AInt = 0;
			Save();
			c = NextChar();
			if (c == '-')
			{
				negativ = true;
				c = NextChar();
			}
			else if (c == '+')
			{
				c = NextChar();
			}
			if (c >= '0' && c <= '9')
			{
				AInt = c - '0';
				do
				{
					Save();
					c = NextChar();
					if (c >= '0' && c <= '9')
					{
						AInt = AInt * 10 + c - '0';
					}
				}while (c >= '0' && c <= '9');
				Restore();
				if (negativ)
				{
					AInt = -AInt;
				}
				return true;
			}
			Restore();
			return false;
		}
		//*********************************
		public bool ScanNumber(ref int ANumber)
		{
			// Tries the 0x form first, so "0x10" gives 16 rather than stopping at the 0 as
			// ScanInteger would. Then it tries a plain decimal integer.
			int Number = 0;
			if (ScanHex(ref Number))
			{
				ANumber = Number;
				return true;
			}
			if (ScanInteger(ref Number))
			{
				ANumber = Number;
				return true;
			}
			ANumber = 0;
			return false;
		}
		//*********************************
		public bool ScanIP(ref Int64 AIP)
		{
			// Parses a.b.c.d using Save2, since each ScanInteger call overwrites Index1. Any
			// missing part rewinds to before the first number.
			int a = 0, b = 0, c = 0, d = 0;
			AIP = 0;
			Save2();
			if (!ScanInteger(ref a))
			{
				Restore2();
				return false;
			}
			if (!ScanToken("."))
			{
				Restore2();
				return false;
			}
			if (!ScanInteger(ref b))
			{
				Restore2();
				return false;
			}
			if (!ScanToken("."))
			{
				Restore2();
				return false;
			}
			if (!ScanInteger(ref c))
			{
				Restore2();
				return false;
			}
			if (!ScanToken("."))
			{
				Restore2();
				return false;
			}
			if (!ScanInteger(ref d))
			{
				Restore2();
				return false;
			}
			AIP = (d<<24 | c<<16 | b<<8 | a) & 0xFFFFFFFF;
			return true;
		}
		//*********************************
		public bool ScanKNXGroup(ref int AGroup)
		{
			int a = 0, b = 0, c = 0;
			AGroup = 0;
			Save2();
			if (!ScanInteger(ref a))
			{
				Restore2();
				return false;
			}
			if (!ScanToken("."))
			{
				Restore2();
				return false;
			}
			if (!ScanInteger(ref b))
			{
				Restore2();
				return false;
			}
			if (!ScanToken("."))
			{
				Restore2();
				return false;
			}
			if (!ScanInteger(ref c))
			{
				Restore2();
				return false;
			}
			// Packs a.b.c as a<<12 | b<<8 | c, cut to 16 bits. For example, 1.2.3 gives 4096 + 512
			// + 3 = 4611. The parts are not range-checked, so a b of 16 or more overlaps the bits
			// of a.
			AGroup = (a << 12 | b<<8 | c) & 65535;
			return true;
		}
		//*********************************
		public bool ScanIP(ref string AIP)
		{
			int aInt = 0, bInt = 0, cInt = 0, dInt = 0;
			AIP = "";
			Save2();
			if (!ScanInteger(ref aInt))
			{
				Restore2();
				return false;
			}
			if (!ScanToken("."))
			{
				Restore2();
				return false;
			}
			if (!ScanInteger(ref bInt))
			{
				Restore2();
				return false;
			}
			if (!ScanToken("."))
			{
				Restore2();
				return false;
			}
			if (!ScanInteger(ref cInt))
			{
				Restore2();
				return false;
			}
			if (!ScanToken("."))
			{
				Restore2();
				return false;
			}
			if (!ScanInteger(ref dInt))
			{
				Restore2();
				return false;
			}
			AIP = (aInt.ToString()) + "." + (bInt.ToString()) + "." + (cInt.ToString()) + "." + (dInt.ToString());
			return true;
		}
		//*********************************
		public bool ScanTime(ref int ATime)
		{
			int i = 0, min = 0, sec = 0;
			ATime = 0;
			Save2();
			if (!ScanInteger(ref i))
			{
				Restore2();
				return false;
			}
			if (!ScanToken(":"))
			{
				Restore2();
				return false;
			}
			if (!ScanInteger(ref min))
			{
				Restore2();
				return false;
			}
			if (!ScanToken(":"))
			{
				Restore2();
				return false;
			}
			if (!ScanInteger(ref sec))
			{
				Restore2();
				return false;
			}
			// Packs h:m:s as h<<16 | m<<8 | s. For example, 12:34:56 gives 786432 + 8704 + 56 =
			// 795192.
			ATime = (i << 16 | min << 8 | sec);
			return true;
		}		
		//*********************************
		public bool ScanDate(ref int ADate)
		{
			int tag = 0, mon = 0, jahr = 0;
			ADate = 0;
			Save2();
			if (!ScanInteger(ref tag))
			{
				Restore2();
				return false;
			}
			if (!ScanToken("."))
			{
				Restore2();
				return false;
			}
			if (!ScanInteger(ref mon))
			{
				Restore2();
				return false;
			}
			if (!ScanToken("."))
			{
				Restore2();
				return false;
			}
			if (!ScanInteger(ref jahr))
			{
				Restore2();
				return false;
			}
			// A four-digit year from 2000 on is reduced to its offset, so "24.12.2023" gives
			// 23<<16 | 12<<8 | 24 = 1510424. Years below 2000 are packed as they are.
			if (jahr >= 2000)
				jahr = jahr - 2000;
			ADate = (jahr << 16 | mon << 8 | tag);
			return true;
		}
		//*********************************
		public bool ScanFloat(ref double AFloat)
		{
			// Reads an optional sign and digits with an optional decimal point. All digits are
			// accumulated as one integer, and Position counts the digits after the last point. For
			// example, "12.50" gives 1250 with Position 2, divided by 100 to make 12.5. A lone
			// sign or point still returns true with value 0.
			char c;
			bool negativ, Komma, cond;
			int Position = 0;
			Komma = false;
			negativ = false;
			AFloat = 0;
			Save();
			c = NextChar();
			if (c == '-')
			{
				negativ = true;
			}
			else if (c == '+')
			{
				negativ = false;
			}
			else if (c == '.')
			{
				Position = 0;
				Komma = true;
			}
			else if (c >= '0' && c <= '9')
			{
				AFloat = c - '0';
			}
			else
			{
				Restore();
				return false;
			}
			
			do 
			{
				Save();
				c = NextChar();
				cond = false;
				if (c >= '0' && c <= '9')
				{
					AFloat = AFloat * 10.0 + (c - '0');
					cond = true;
					if (Komma)
					{
						Position = Position + 1;
					}
				}
				else if (c == '.')
				{
					// A second point resets the fraction count, so "1.2.3" reads as 123 / 10 =
					// 12.3.
					Position = 0;
					Komma = true;
					cond = true;
				}
			}while (cond);
			Restore();
			int i = 0;
			double div = 1.0;
			while (i < Position)
			{
				div = div * 10.0;
				i++;
			}
			AFloat = AFloat / div;
			if (negativ)
			{
				AFloat = -AFloat;
			}
			return true;
		}
		//*********************************
		public bool ScanFloatWithCommas(ref double AFloat)
		{
			// Same as ScanFloat, but a comma is also taken as the decimal separator. For example,
			// "3,25" gives 3.25.
			char c;
			bool negativ, Komma, cond;
			int Position = 0;
			Komma = false;
			negativ = false;
			AFloat = 0;
			Save();
			c = NextChar();
			if (c == '-')
			{
				negativ = true;
			}
			else if (c == '+')
			{
				negativ = false;
			}
			else if (c == '.')
			{
				Position = 0;
				Komma = true;
			}
			else if (c == ',')
			{
				Position = 0;
				Komma = true;
			}
			else if (c >= '0' && c <= '9')
			{
				AFloat = c - '0';
			}
			else
			{
				Restore();
				return false;
			}
			
			do 
			{
				Save();
				c = NextChar();
				cond = false;
				if (c >= '0' && c <= '9')
				{
					AFloat = AFloat * 10.0 + (c - '0');
					cond = true;
					if (Komma)
					{
						Position = Position + 1;
					}
				}
				else if (c == '.')
				{
					Position = 0;
					Komma = true;
					cond = true;
				}
				else if (c == ',')
				{
					Position = 0;
					Komma = true;
					cond = true;
				}
			}while (cond);
			Restore();
			int i = 0;
			double div = 1.0;
			while (i < Position)
			{
				div = div * 10.0;
				i++;
			}
			AFloat = AFloat / div;
			if (negativ)
			{
				AFloat = -AFloat;
			}
			return true;
		}
		//*********************************
		public bool ScanOnlyFloat(ref float AFloat1)
		{
			// Same algorithm as ScanFloat, computed in double and narrowed to float only at the
			// end.
			char c;
			bool negativ, Komma, cond;
			int Position;
			double AFloat;
			AFloat = 0;
			AFloat1 = (float) 0;
			Position = 0;
			Komma = false;
			negativ = false;
			Save();
			c = NextChar();
			if (c == '-')
			{
				negativ = true;
			}
			else if (c == '+')
			{
				negativ = false;
			}
			else if (c == '.')
			{
				Position = 0;
				Komma = true;
			}
			else if (c >= '0' && c <= '9')
			{
				AFloat = c - '0';
			}
			else
			{
				Restore();
				return false;
			}
			
			do 
			{
				Save();
				c = NextChar();
				cond = false;
				if (c >= '0' && c <= '9')
				{
					AFloat = AFloat * 10.0 + (c - '0');
					cond = true;
					if (Komma)
					{
						Position = Position + 1;
					}
				}
				else if (c == '.')
				{
					Position = 0;
					Komma = true;
					cond = true;
				}
			}while (cond);
			Restore();
			int i = 0;
			double div = 1.0;
			while (i < Position)
			{
				div = div * 10.0;
				i++;
			}
			AFloat = AFloat / div;
			if (negativ)
			{
				AFloat = -AFloat;
			}
			AFloat1 = (float) AFloat;
			return true;
		}
		//*********************************
		public bool ScanRealFloat(ref double AFloat)
		{
			char c;
			bool negativ, Komma, cond;
			int Position;
			Position = 0;
			Komma = false;
			negativ = false;
			AFloat = 0;
			// Save2 marks the whole number because the loop keeps moving Index1 one character at a
			// time.
			Save2();
			Save();
			c = NextChar();
			if (c == '-')
			{
				negativ = true;
			}
			else if (c == '+')
			{
				negativ = false;
			}
			else if (c == '.')
			{
				Position = 0;
				Komma = true;
			}
			else if (c >= '0' && c <= '9')
			{
				AFloat = c - '0';
			}
			else
			{
				Restore();
				return false;
			}
			
			do 
			{
				Save();
				c = NextChar();
				cond = false;
				if (c >= '0' && c <= '9')
				{
					AFloat = AFloat * 10.0 + (c - '0');
					cond = true;
					if (Komma)
					{
						Position = Position + 1;
					}
				}
				else if (c == '.')
				{
					Position = 0;
					Komma = true;
					cond = true;
				}
			}while (cond);
			Restore();
			// A number without a decimal point is rejected and fully put back, so "12" fails and
			// can then be read by ScanInteger, while "12." succeeds with 12.0.
			if (!Komma)
			{
				Restore2();
				return false;
			}
			int i = 0;
			double div = 1.0;
			while (i < Position)
			{
				div = div * 10.0;
				i++;
			}
			AFloat = AFloat / div;
			if (negativ)
			{
				AFloat = -AFloat;
			}
			return true;
		}
		//*********************************
		public bool ScanEOF()
		{
			// True only when the cursor is exactly at the end. Trailing whitespace is not skipped.
			if (Index == TxtLen)
				return true;
			return false;
		}
		//*********************************
		public bool ScanDelimiter()
		{
			char c;
			Save();
			c = NextChar();
			// End of input counts as a delimiter, so this returns true at the end. Any run of
			// spaces, CR, LF or tab after the first one is consumed, and the first other character
			// is put back.
			if (c == ' ' || c == '\r' || c == '\n' || c == '\t' || c == 0)
			{
				bool cond;
				cond = true;
				do
				{
					Save();
					c = NextChar();
					cond = false;
					if (c == ' ' || c == '\r' || c == '\n' || c == '\t')
					{
						cond = true;
					}
				}while (cond);
				Restore();
				return true;
			}
			Restore();
			return false;
		}
		//*********************************
		public bool ScanHex(ref int AValue)
		{
			// If "0x" is absent, ScanToken has not moved and nothing needs restoring. If "0x" is
			// followed by a non-hex character, Restore2 rewinds over the "0x" too.
			char c;
			AValue = 0;
			Save2();
			if (!ScanToken("0x"))
				return false;
			c = NextChar();
			if (c < '0' || c > '9')
			{
				if (c < 'A' || c > 'F')
				{
					if (c < 'a' || c > 'f')
					{
						Restore2();
						return false;
					}
				}
			}
			if (c >= '0' && c <= '9')
			{
				AValue = c - '0';
			}
			else if (c >= 'A' && c <= 'F')
			{
				AValue = c - 'A' + 10;
			}
			else if (c >= 'a' && c <= 'f')
			{
				AValue = c - 'a' + 10;
			}
			bool cond;
			cond = true;
			do
			{
				Save();
				c = NextChar();
				cond = false;
				if (c >= '0' && c <= '9' || c >= 'A' && c <= 'F' || c >= 'a' && c <= 'f')
				{
					cond = true;
					if (c >= '0' && c <= '9')
					{
						// Each hex digit shifts the value by 16. For example, "0x1F" gives 1*16 +
						// 15 = 31. No overflow limit is applied.
						AValue = AValue * 16;
						AValue = AValue + c - '0';
					}
					else if (c >= 'A' && c <= 'F')
					{
						AValue = AValue * 16;
						AValue = AValue + c - 'A' + 10;
					}
					else if (c >= 'a' && c <= 'f')
					{
						AValue = AValue * 16;
						AValue = AValue + c - 'a' + 10;
					}
				}
			}while (cond);
			Restore();
			return true;
		}
		//*********************************
		
		public bool ScanHexWithout0x(ref int AValue)
		{
			// Same digit loop as ScanHex without the prefix, so "ff" gives 255. Input that starts
			// with a decimal digit is also accepted.
			char c;
			AValue = 0;
			Save2();
			c = NextChar();
			if (c < '0' || c > '9')
			{
				if (c < 'A' || c > 'F')
				{
					if (c < 'a' || c > 'f')
					{
						Restore2();
						return false;
					}
				}
			}
			if (c >= '0' && c <= '9')
			{
				AValue = c - '0';
			}
			else if (c >= 'A' && c <= 'F')
			{
				AValue = c - 'A' + 10;
			}
			else if (c >= 'a' && c <= 'f')
			{
				AValue = c - 'a' + 10;
			}
			bool cond;
			cond = true;
			do
			{
				Save();
				c = NextChar();
				cond = false;
				if (c >= '0' && c <= '9' || c >= 'A' && c <= 'F' || c >= 'a' && c <= 'f')
				{
					cond = true;
					if (c >= '0' && c <= '9')
					{
						AValue = AValue * 16;
						AValue = AValue + c - '0';
					}
					else if (c >= 'A' && c <= 'F')
					{
						AValue = AValue * 16;
						AValue = AValue + c - 'A' + 10;
					}
					else if (c >= 'a' && c <= 'f')
					{
						AValue = AValue * 16;
						AValue = AValue + c - 'a' + 10;
					}
				}
			}while (cond);
			Restore();
			return true;
		}
		//*********************************
		public string IgnoreRestOfLine()
		{
			// Consumes up to CR, LF, end of input, or a ';' outside parentheses. The terminating
			// character, including the zero read at end, is appended to the returned string and
			// stays consumed.
			char c;
			int KammernAuf;
			bool EOL;
			string newZeile;
			KammernAuf = 0;
			EOL = false;
			newZeile = "";
			do
			{
				c = NextChar();
				if (c == '\r')
					EOL = true;
				else if (c == '\n')
					EOL = true;
				else if (c == (char)0)
					EOL = true;
				else if (c == ';' && KammernAuf == 0)
					EOL = true;
				else if (c == '(')
					KammernAuf = KammernAuf + 1;
				else if (c == ')')
					KammernAuf = KammernAuf - 1;
				newZeile = newZeile + c;
			}while (!EOL);
			return newZeile;
		}
		//*********************************
		public string IgnoreRestOfLine2()
		{
			char c;
			int KammernAuf;
			bool EOL;
			string newZeile;
			KammernAuf = 0;
			EOL = false;
			newZeile = "";
			do
			{
				// Unlike IgnoreRestOfLine, this also stops at '|'. The Restore after the loop puts
				// the terminator back for the next scan, although it is still appended to the
				// returned string.
				Save();
				c = NextChar();
				if (c == '\r')
					EOL = true;
				else if (c == '\n')
					EOL = true;
				else if (c == '|')
					EOL = true;
				else if (c == (char)0)
					EOL = true;
				else if (c == ';' && KammernAuf == 0)
					EOL = true;
				else if (c == '(')
					KammernAuf = KammernAuf + 1;
				else if (c == ')')
					KammernAuf = KammernAuf - 1;
				newZeile = newZeile + c;
			}while (!EOL);
			Restore();
			return newZeile;
		}
		//*********************************
		public bool ScanEOL()
		{
			// Skips CR, LF and spaces, and is true only if they run to the end of input. Otherwise
			// the first other character is put back, but the skipped whitespace stays consumed.
			char c;
			bool cond;
			cond = true;
			while (cond)
			{
				Save();
				c = NextChar();
				if (c == 0)
				{
					return true;
				}
				else if (c == '\r' || c == '\n' || c == ' ')
				{
					cond = true;
				}
				else
					cond = false;
			}
			Restore();
			return false;
		}
		//*********************************
		public bool ScanEOL1()
		{
			// Like ScanEOL, but a line feed also ends it successfully, and that line feed is
			// consumed. Tabs are not skipped.
			char c;
			bool cond;
			cond = true;
			while (cond)
			{
				Save();
				c = NextChar();
				if (c == 0 || c == '\n')
				{
					return true;
				}
				else if (c == '\r' || c == ' ')
				{
					cond = true;
				}
				else
					cond = false;
			}
			Restore();
			return false;
		}
		//*********************************
		public bool ScanName(ref string AText)
		{
			char c;
			bool cond;
			AText = "";
			Save();
			c = NextChar();
			// A name starts with an ASCII letter, '_', '#' or one of the listed German letters.
			// Later characters may also be digits and '.', so "Abc.d1 x" yields "Abc.d1".
			if (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z' || c == '_' || c == '#' || c == 'ä' || c == 'ö' || c == 'ü' || c == 'ß' || c == 'Ä' || c == 'Ö' || c == 'Ü')
			{
				AText = "";
				AText = AText + c;
				cond = true;
				do
				{
					Save();
					c = NextChar();
					cond = false;
					if (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z' || c >= '0' && c <= '9' || c == '_' || c == '#'  || c == '.' || c == 'ä' || c == 'ö' || c == 'ü' || c == 'ß' || c == 'Ä' || c == 'Ö' || c == 'Ü')

					{
						AText = AText + c;
						cond = true;
					}
				}while (cond);
				Restore();
				return true;
			}
			Restore();
			return false;
		}
		//*********************************
		public bool ScanNameTillColon(ref string AText)
		{
			char c;
			bool cond;
			AText = "";
			Save();
			c = NextChar();
			if (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z' || c == '_' || c == '#' || c == 'ä' || c == 'ö' || c == 'ü' || c == 'ß' || c == 'Ä' || c == 'Ö' || c == 'Ü')
			{
				AText = "";
				AText = AText + c;
				cond = true;
				do
				{
					Save();
					c = NextChar();
					cond = false;
					// After a valid first character, everything up to ':' or end of input is
					// taken, including spaces. The colon stays unread.
					if (c != ':' && c != 0)
					{
						AText = AText + c;
						cond = true;
					}
				}while (cond);
				Restore();
				return true;
			}
			Restore();
			return false;
		}
		//*********************************
		public bool ScanNumberText(ref string AText)
		{
			char c;
			bool cond;
			AText = "";
			Save();
			c = NextChar();
			// Reads a run of decimal digits as text, keeping leading zeros.
			if (c >= '0' && c <= '9')
			{
				AText = "";
				AText = AText + c;
				cond = true;
				do
				{
					Save();
					c = NextChar();
					cond = false;
					if (c >= '0' && c <= '9')
					{
						AText = AText + c;
						cond = true;
					}
				}while (cond);
				Restore();
				return true;
			}
			Restore();
			return false;
		}
		//*********************************
		public bool ScanName1(ref string AText)
		{
			char c;
			bool cond;
			AText = "";
			Save();
			c = NextChar();
			// The first character may also be '$' or '!', but those two are not accepted
			// afterwards. The German letters accepted by ScanName are not allowed here.
			if (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z' || c == '_' || c == '#' || c == '$' || c == '!')
			{
				AText = "";
				AText = AText + c;
				cond = true;
				do
				{
					Save();
					c = NextChar();
					cond = false;
					if (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z' || c >= '0' && c <= '9' || c == '_' || c == '#' || c == '.')
					{
						AText = AText + c;
						cond = true;
					}
				}while (cond);
				Restore();
				return true;
			}
			Restore();
			return false;
		}
		//*********************************
		public bool ScanNameSpecial(ref string AText)
		{
			char c;
			bool cond;
			AText = "";
			Save();
			c = NextChar();
			if (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z' || c == '_' || c == '#' || c == '$' || c == '!')
			{
				AText = "";
				AText = AText + c;
				cond = true;
				do
				{
					Save();
					c = NextChar();
					cond = false;
					// Extends ScanName1's later characters with '-' and ','. For example, "A-1,b
					// x" yields "A-1,b".
					if (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z' || c >= '0' && c <= '9' || c == '-' || c == ',' || c == '_' || c == '#' || c == '.')
					{
						AText = AText + c;
						cond = true;
					}
				}while (cond);
				Restore();
				return true;
			}
			Restore();
			return false;
		}
		//*********************************
		public bool FindToken(string AToken)
		{
			int p;
			// Searches the whole of Text, including the part already consumed. On a match Text is
			// cut to what follows the token and Index is reset, so earlier bookmarks no longer
			// point into the same string.
			p = Text.IndexOf(AToken);
			if (p >=0)
			{
				Text = Text.Substring(p + AToken.Length,Text.Length - p - AToken.Length);
				Index = 0;
				TxtLen = Text.Length;
				return true;
			}
			return false;
		}
		//*********************************
		/// <summary>
		/// Gibt den unbearbeiteten Teil von Text zurück.
		/// </summary>
		public string GetText()
		{
			string result;
			// Needs Load or SetText to have run, because Text is null until then.
			result = Text.Substring(Index, TxtLen - Index);
			return result;
		}
		//*********************************
		/// <summary>
		/// Belegt Text mit einem neuen Wert.<br/>
		/// Die Verarbeitungsposition wird dabei auf 0 gesetzt.
		/// </summary>
		public void SetText(string AText)
		{
			// Unlike Load, nothing maps null to empty here, so AText must not be null.
			Text = AText;
			Index = 0;
			TxtLen = Text.Length;
		}
	}
}
