/*
 * Evaluates expressions and small scripts by recursive descent. Each level parses its operands by
 * calling the next tighter level: EvalExpr handles ||, EvalExpr2 &&, EvalExpr3 == and !=,
 * EvalExpr4 the ordered comparisons, EvalExpr5 + and -, EvalExpr6 * / and %, EvalExpr7 parentheses
 * and the conditional, and EvalExpr8 unary ! and the operands. Every result travels as a pair: a
 * double, and a string that is "<NAT>" for a number and otherwise holds the text value. All levels
 * share the instance's s and the DoAbbr flag; once DoAbbr is set, every level returns false. The
 * entry points EvalExpression, TestEvalExpression and EvalScript each call s.Load first, then walk
 * through the pieces above, and SetValue stores the results of assignments.
 */
using System;
using System.IO.Ports;

namespace WELDEREN
{
	public partial class Expression
	{

		/// <summary>
		/// Reads one literal operand. The result is a number with text "&lt;NAT&gt;", or a text
		/// with value 0. If nothing matches, it returns false with value 0 and text "&lt;NAT&gt;".
		/// </summary>
		public bool EvalConstant( ref double AValue , ref string AText )
		{
			double		dbl = 0 ;
			int			i = 0 ;


			AValue = 0 ;
			AText = "" ;


			s.ScanDelimiter() ;

			// ScanHex is tried before ScanFloat, so input that both would accept becomes the
			// integer from ScanHex, limited to the int range of i.
			if ( s.ScanHex( ref i ) )
			{
				AValue = i ;
				AText = "<NAT>" ;
				return true ;
			}

			if ( s.ScanFloat( ref dbl ) )
			{
				AValue = dbl ;
				AText = "<NAT>" ;
				return true ;
			}


			// A text literal sets AText to its content, so AText no longer equals "<NAT>". Every
			// level above uses that difference to tell text from numbers.
			if ( s.ScanText( ref AText ) )
			{
				AValue = 0 ;
				return true ;
			}


			AValue = 0 ;
			AText = "<NAT>" ;
			return false ;
		}


		/// <summary>
		/// Parses the tightest level: an optional leading "!", followed by a constant, a symbol or
		/// a function call, tried in that order. The first one that matches gives the result.
		/// </summary>
		public bool EvalExpr8( ref double AValue , ref string AText )
		{
			bool	DoNot ;

			DoNot = false ;
			AValue = 0 ;
			AText = "" ;

			s.ScanDelimiter() ;
			// The "!" is consumed before the operand is tried. If no operand matches afterwards,
			// false is returned with the "!" already consumed.
			if ( s.ScanToken( "!" ) )
			{
				DoNot = true ;
			}

			s.ScanDelimiter() ;

			// "!" flips only numeric results: 0 becomes 1, and any nonzero value becomes 0, so
			// !2.5 gives 0. On a text operand the "!" has no effect.
			if ( EvalConstant( ref AValue , ref AText ) )
			{
				if ( AText == "<NAT>" )
				{
					if ( DoNot )
					{
						if ( AValue == 0 )
						{
							AValue = 1 ;
						}
						else
						{
							AValue = 0 ;
						}
					}
				}

				return true ;
			}


			// EvalSymbol rewinds s itself when its pattern does not match, which leaves the input
			// unchanged for EvalFunction to try.
			if ( EvalSymbol( ref AValue , ref AText ) )
			{
				if ( AText == "<NAT>" )
				{
					if ( DoNot )
					{
						if ( AValue == 0 )
						{
							AValue = 1 ;
						}
						else
						{
							AValue = 0 ;
						}
					}
				}

				return true ;
			}


			if ( EvalFunction( ref AValue , ref AText ) )
			{
				if ( AText == "<NAT>" )
				{
					if ( DoNot )
					{
						if ( AValue == 0 )
						{
							AValue = 1 ;
						}
						else
						{
							AValue = 0 ;
						}
					}
				}

				return true ;
			}


			// Fehler !

			return false ;
		}


		/// <summary>
		/// Handles a parenthesised group and the conditional form "(cond) ? a : b". Anything that
		/// does not start with "(" goes on to EvalExpr8.
		/// </summary>
		public bool EvalExpr7( ref double AValue , ref string AText )
		{
			string		ATextB ;
			string		ATextC ;
			string		ATextD ;

			double		AValueB = 0 ;
			double		AValueC = 0 ;
			double		AValueD = 0 ;


			ATextB = "" ;
			ATextC = "" ;
			ATextD = "" ;

			AValue = 0 ;
			AText = "" ;


			s.ScanDelimiter() ;
			if ( s.ScanToken( "(") )
			{
				// Runde Klammer !

				s.ScanDelimiter() ;
				// The group is parsed with EvalExpr, so inside the parentheses the whole
				// precedence chain starts again from ||.
				if ( ! EvalExpr( ref AValueB , ref ATextB ) )
				{
					return false ;
				}

				s.ScanDelimiter() ;
				if ( ! s.ScanToken( ")" ) )
				{
					return false ;
				}

				s.ScanDelimiter() ;

				// "?" is only recognised right after a closing parenthesis, so the condition must
				// be in parentheses. Both branches use EvalExpr, so "(c)?1:(d)?2:3" nests on the
				// right: the else branch parses "(d)?2:3".
				if ( s.ScanToken( "?" ) )
				{
					// Bedingung

					s.ScanDelimiter() ;
					if ( ! EvalExpr( ref AValueC , ref ATextC ) )
					{
						return false ;
					}

					s.ScanDelimiter() ;
					if ( ! s.ScanToken( ":" ) )
					{
						return false ;
					}

					s.ScanDelimiter() ;
					if ( ! EvalExpr( ref AValueD , ref ATextD ) )
					{
						return false ;
					}


					// Both branches have already been evaluated; the condition only picks which
					// result to keep. When both branches are numeric, a nonzero condition value
					// picks the first branch and zero picks the second.
					if ( ( ATextC == "<NAT>" ) && ( ATextD == "<NAT>" ) )
					{
						if ( AValueB != 0 )
						{
							AValue = AValueC ;
						}
						else
						{
							AValue = AValueD ;
						}

						AText = "<NAT>" ;

						return true ;
					}

					AValue = 0 ;
					if ( AValueB != 0 )
					{
						AText = ATextC ;
					}
					else
					{
						AText = ATextD ;
					}

					return true ;
				}


				// A plain group without "?" passes its inner result through unchanged.
				AValue = AValueB ;
				AText = ATextB ;
				return true ;

			}
			else
			{
				// Nicht runde Klammer !
				return EvalExpr8( ref AValue , ref AText ) ;
			}
		}


		/// <summary>
		/// Folds *, / and % from left to right over EvalExpr7 operands. For example, 8/2/2 becomes
		/// (8/2)/2 = 2.
		/// </summary>
		public bool EvalExpr6( ref double AValue , ref string AText )
		{
			string		ATextB ;
			string		ATextC ;

			double		AValueB = 0 ;
			double		AValueC = 0 ;

			ATextB = "" ;
			ATextC = "" ;

			s.ScanDelimiter() ;
			if ( ! EvalExpr7( ref AValueB , ref ATextB ) )
			{
				return false ;
			}

			// DoAbbr is checked again after every operand. Once it is set during evaluation, each
			// level above returns false as well.
			if ( DoAbbr )
			{
				return false ;
			}


			for(;;)
			{

				// Multiplikation

				s.ScanDelimiter() ;
				if ( s.ScanToken( "*" ) )
				{
					s.ScanDelimiter() ;
					if ( ! EvalExpr7( ref AValueC , ref ATextC ) )
					{
						return false ;
					}

					// If either operand is text, the product becomes numeric 0 with text "<NAT>".
					if ( ( ATextB == "<NAT>" ) && ( ATextC == "<NAT>" ) )
					{
						AValueB = AValueB * AValueC ;
					}
					else
					{
						AValueB = 0 ;
						ATextB = "<NAT>" ;
					}

					if ( DoAbbr )
					{
						return false;
					}
					else
					{
						continue ;
					}
				}


				// Division

				if ( s.ScanToken( "/" ) )
				{
					s.ScanDelimiter() ;
					if ( ! EvalExpr7( ref AValueC , ref ATextC ) )
					{
						return false ;
					}

					if ( ( ATextB == "<NAT>" ) && ( ATextC == "<NAT>" ) )
					{
						// Division by zero does not fail: it gives 0. For example, 5/0 gives 0.
						if ( AValueC != 0 )
						{
							AValueB = AValueB / AValueC ;
						}
						else
						{
							AValueB = 0 ;
						}
					}
					else
					{
						AValueB = 0 ;
						ATextB = "<NAT>" ;
					}

					if ( DoAbbr )
					{
						return false ;

					}
					else
					{
						continue ;
					}
				}


				// Modulo

				if ( s.ScanToken( "%" ) )
				{
					s.ScanDelimiter() ;
					if ( ! EvalExpr7( ref AValueC , ref ATextC ) )
					{
						return false ;
					}

					if ( ( ATextB == "<NAT>" ) && ( ATextC == "<NAT>" ) )
					{
						// Both operands are cut to long before the modulo, so 7.9 % 3.2 is
						// computed as 7 % 3 = 1. A divisor that cuts to 0, such as 0.5, gives 0.
						if ( (long)AValueC != 0 )
						{
							AValueB = (long)AValueB % (long)AValueC ;
						}
						else
						{
							AValueB = 0 ;
						}
					}
					else
					{
						AValueB = 0 ;
						ATextB = "<NAT>" ;
					}

					if ( DoAbbr )
					{
						return false ;

					}
					else
					{
						continue ;
					}
				}

				// The loop ends at the first token that is none of * / %, and that token is left
				// for the caller.
				break ;
			}


			AValue = AValueB ;
			AText = ATextB ;

			if ( DoAbbr )
			{
				return false ;
			}

			return true ;
		}


		/// <summary>
		/// Folds + and - from left to right over EvalExpr6 operands. For example, 2-3-4 gives -5.
		/// </summary>
		public bool EvalExpr5( ref double AValue , ref string AText )
		{
			string		ATextB ;
			string		ATextC ;

			double		AValueB = 0 ;
			double		AValueC = 0 ;

			ATextB = "" ;
			ATextC = "" ;


			s.ScanDelimiter() ;

			if ( ! EvalExpr6( ref AValueB , ref ATextB ) )
			{
				return false ;
			}

			if ( DoAbbr )
			{
				return false ;
			}



			for(;;)
			{
				s.ScanDelimiter() ;

				if ( s.ScanToken( "+" ) )
				{
					// Addition

					s.ScanDelimiter() ;

					if ( ! EvalExpr6( ref AValueC , ref ATextC ) )
					{
						return false ;
					}

					// Two numbers are added. Otherwise the texts are joined and the value set to
					// 0, so "ab"+"cd" gives text "abcd".
					if ( ( ATextB == "<NAT>" ) && ( ATextC == "<NAT>" ) )
					{
						AValueB = AValueB + AValueC ;
					}
					else
					{
						AValueB = 0 ;
						ATextB += ATextC ;
					}

					if ( DoAbbr )
					{
						return false;
					}
					else
					{
						continue ;
					}
				}


				else if ( s.ScanToken( "-" ) )
				{
					// Subtraktion

					s.ScanDelimiter() ;
					if ( ! EvalExpr6( ref AValueC , ref ATextC ) )
					{
						return false ;
					}

					// Unlike +, subtraction with any text operand gives numeric 0 and "<NAT>"
					// instead of joining the texts.
					if ( ( ATextB == "<NAT>" ) && ( ATextC == "<NAT>" ) )
					{
						AValueB = AValueB - AValueC ;
					}
					else
					{
						AValueB = 0 ;
						ATextB = "<NAT>" ;
					}


					if ( DoAbbr )
					{
						return false;
					}
					else
					{
						continue ;
					}
				}


				else
				{
					break ;
				}
			}


			AValue = AValueB ;
			AText = ATextB ;

			if ( DoAbbr )
			{
				return false ;
			}

			return true ;
		}


		/// <summary>
		/// Evaluates &gt;=, &lt;=, &gt; and &lt; from left to right over EvalExpr5 operands. Each
		/// comparison gives 1 or 0 with text "&lt;NAT&gt;", so a&lt;b&lt;c compares (a&lt;b), which
		/// is 0 or 1, with c.
		/// </summary>
		public bool EvalExpr4( ref double AValue , ref string AText )
		{
			string		ATextB ;
			string		ATextC ;

			double		AValueB = 0 ;
			double		AValueC = 0 ;

			ATextB = "" ;
			ATextC = "" ;


			s.ScanDelimiter() ;

			if ( ! EvalExpr5( ref AValueB , ref ATextB ) )
			{
				return false ;
			}

			if ( DoAbbr )
			{
				return false ;
			}



			for(;;)
			{

				// >=

				s.ScanDelimiter() ;
				// ">=" and "<=" are tested before ">" and "<". If the order were reversed, ">="
				// would be read as ">" followed by a stray "=".
				if ( s.ScanToken( ">=" ) )
				{
					s.ScanDelimiter() ;

					if ( ! EvalExpr5( ref AValueC , ref ATextC ) )
					{
						return false ;
					}

					if ( ( ATextB == "<NAT>" ) && ( ATextC == "<NAT>" ) )
					{
						if ( AValueB >= AValueC )
						{
							AValueB = 1 ;
						}
						else
						{
							AValueB = 0 ;
						}
					}
					else
					{
						// Text operands are ordered with String.CompareTo, which uses the current
						// culture. The comparison still returns numeric 1 or 0.
						if ( ATextB.CompareTo( ATextC ) < 0 )
						{
							AValueB = 0 ;
						}
						else
						{
							AValueB = 1 ;
						}
						ATextB = "<NAT>" ;
					}

					if ( DoAbbr )
					{
						return false;

					}
					else
					{
						continue ;
					}
				}


				// <=

				if ( s.ScanToken( "<=" ) )
				{
					s.ScanDelimiter() ;

					if ( ! EvalExpr5( ref AValueC , ref ATextC ) )
					{
						return false ;
					}

					if ( ( ATextB == "<NAT>" ) && ( ATextC == "<NAT>" ) )
					{
						if ( AValueB <= AValueC )
						{
							AValueB = 1 ;
						}
						else
						{
							AValueB = 0 ;
						}
					}
					else
					{
						if ( ATextB.CompareTo( ATextC ) > 0 )
						{
							AValueB = 0 ;
						}
						else
						{
							AValueB = 1 ;
						}
						ATextB = "<NAT>" ;
					}

					if ( DoAbbr )
					{
						return false;

					}
					else
					{
						continue ;
					}
				}


				// >

				if ( s.ScanToken( ">" ) )
				{
					s.ScanDelimiter() ;

					if ( ! EvalExpr5( ref AValueC , ref ATextC ) )
					{
						return false ;
					}

					if ( ( ATextB == "<NAT>" ) && ( ATextC == "<NAT>" ) )
					{
						if ( AValueB > AValueC )
						{
							AValueB = 1 ;
						}
						else
						{
							AValueB = 0 ;
						}
					}
					else
					{
						if ( ATextB.CompareTo( ATextC ) > 0 )
						{
							AValueB = 1 ;
						}
						else
						{
							AValueB = 0 ;
						}
						ATextB = "<NAT>" ;
					}

					if ( DoAbbr )
					{
						return false;

					}
					else
					{
						continue ;
					}
				}


				// <

				if ( s.ScanToken( "<" ) )
				{
					s.ScanDelimiter() ;

					if ( ! EvalExpr5( ref AValueC , ref ATextC ) )
					{
						return false ;
					}

					if ( ( ATextB == "<NAT>" ) && ( ATextC == "<NAT>" ) )
					{
						if ( AValueB < AValueC )
						{
							AValueB = 1 ;
						}
						else
						{
							AValueB = 0 ;
						}
					}
					else
					{
						if ( ATextB.CompareTo( ATextC ) < 0 )
						{
							AValueB = 1 ;
						}
						else
						{
							AValueB = 0 ;
						}
						ATextB = "<NAT>" ;
					}

					if ( DoAbbr )
					{
						return false;

					}
					else
					{
						continue ;
					}
				}

				break ;
			}


			AValue = AValueB ;
			AText = ATextB ;

			if ( DoAbbr )
			{
				return false ;
			}

			return true ;
		}


		/// <summary>
		/// Evaluates == and != from left to right over EvalExpr4 operands, and gives 1 or 0 with
		/// text "&lt;NAT&gt;".
		/// </summary>
		public bool EvalExpr3( ref double AValue , ref string AText )
		{
			string		ATextB ;
			string		ATextC ;

			double		AValueB = 0 ;
			double		AValueC = 0 ;

			ATextB = "" ;
			ATextC = "" ;


			s.ScanDelimiter() ;

			if ( ! EvalExpr4( ref AValueB , ref ATextB ) )
			{
				return false ;
			}

			if ( DoAbbr )
			{
				return false ;
			}



			for(;;)
			{

				// ==

				s.ScanDelimiter() ;

				if ( s.ScanToken( "==" ) )
				{
					s.ScanDelimiter() ;

					if ( ! EvalExpr4( ref AValueC , ref ATextC ) )
					{
						return false ;
					}

					if ( ( ATextB == "<NAT>" ) && ( ATextC == "<NAT>" ) )
					{
						if ( AValueB == AValueC )
						{
							AValueB = 1 ;
						}
						else
						{
							AValueB = 0 ;
						}
					}
					else
					{
						// Two texts are compared with string equality, which is exact and
						// case-sensitive. Two numbers are compared as doubles, so only exact
						// values count as equal.
						if ( ATextB == ATextC )
						{
							AValueB = 1 ;
						}
						else
						{
							AValueB = 0 ;
						}
						ATextB = "<NAT>" ;
					}

					if ( DoAbbr )
					{
						return false;

					}
					else
					{
						continue ;
					}
				}


				// !=

				if ( s.ScanToken( "!=" ) )
				{
					s.ScanDelimiter() ;

					if ( ! EvalExpr4( ref AValueC , ref ATextC ) )
					{
						return false ;
					}

					if ( ( ATextB == "<NAT>" ) && ( ATextC == "<NAT>" ) )
					{
						if ( AValueB != AValueC )
						{
							AValueB = 1 ;
						}
						else
						{
							AValueB = 0 ;
						}
					}
					else
					{
						if ( ATextB != ATextC )
						{
							AValueB = 1 ;
						}
						else
						{
							AValueB = 0 ;
						}
						ATextB = "<NAT>" ;
					}

					if ( DoAbbr )
					{
						return false;

					}
					else
					{
						continue ;
					}
				}


				break ;
			}


			AValue = AValueB ;
			AText = ATextB ;

			if ( DoAbbr )
			{
				return false ;
			}

			return true ;
		}


		/// <summary>
		/// Evaluates &amp;&amp; from left to right over EvalExpr3 operands. Both sides are always
		/// evaluated; there is no short-circuit.
		/// </summary>
		public bool EvalExpr2( ref double AValue , ref string AText )
		{
			string		ATextB ;
			string		ATextC ;

			double		AValueB = 0 ;
			double		AValueC = 0 ;

			ATextB = "" ;
			ATextC = "" ;


			s.ScanDelimiter() ;

			if ( ! EvalExpr3( ref AValueB , ref ATextB ) )
			{
				return false ;
			}

			if ( DoAbbr )
			{
				return false ;
			}



			// The loop condition stops folding once DoAbbr is set. The check after the loop then
			// turns that into false.
			do
			{

				// AND

				s.ScanDelimiter() ;

				if ( s.ScanToken( "&&" ) )
				{
					s.ScanDelimiter() ;

					if ( ! EvalExpr3( ref AValueC , ref ATextC ) )
					{
						return false ;
					}

					// Numeric operands give 1 only when both are nonzero. For example, 2 && 0.5
					// gives 1.
					if ( ( ATextB == "<NAT>" ) && ( ATextC == "<NAT>" ) )
					{
						if ( ( AValueB != 0 ) && ( AValueC != 0 ) )
						{
							AValueB = 1 ;
						}
						else
						{
							AValueB = 0 ;
						}


					}
					else
					{
						// A text operand marks the result with text "<ERR>" and value 0. Levels
						// above then treat "<ERR>" as text, not as a number.
						AValueB = 0 ;
						ATextB = "<ERR>" ;
					}
				}
				else
				{
					break ;
				}
			}
			while ( ! DoAbbr ) ;

			AValue = AValueB ;
			AText = ATextB ;

			if ( DoAbbr )
			{
				return false ;
			}

			return true ;
		}


		/// <summary>
		/// Top of the expression chain: evaluates || from left to right over EvalExpr2 operands.
		/// Both sides are always evaluated, and a text operand gives "&lt;ERR&gt;" just as
		/// &amp;&amp; does.
		/// </summary>
		public bool EvalExpr( ref double AValue , ref string AText )
		{
			string		ATextB ;
			string		ATextC ;

			double		AValueB = 0 ;
			double		AValueC = 0 ;

			ATextB = "" ;
			ATextC = "" ;


			s.ScanDelimiter() ;

			if ( ! EvalExpr2( ref AValueB , ref ATextB ) )
			{
				return false ;
			}

			if ( DoAbbr )
			{
				return false ;
			}



			do
			{

				// OR

				s.ScanDelimiter() ;

				if ( s.ScanToken( "||" ) )
				{
					s.ScanDelimiter() ;

					if ( ! EvalExpr2( ref AValueC , ref ATextC ) )
					{
						return false ;
					}

					// The result is 0 only when both values are 0; any nonzero value makes it 1.
					if ( ( ATextB == "<NAT>" ) && ( ATextC == "<NAT>" ) )
					{
						if ( ( AValueB == 0 ) && ( AValueC == 0 ) )
						{
							AValueB = 0 ;
						}
						else
						{
							AValueB = 1 ;
						}

					}
					else
					{
						AValueB = 0 ;
						ATextB = "<ERR>" ;
					}
				}
				else
				{
					break ;
				}
			}
			while ( ! DoAbbr ) ;

			AValue = AValueB ;
			AText = ATextB ;

			if ( DoAbbr )
			{
				return false ;
			}

			return true ;
		}


		/// <summary>
		/// Evaluates a comma-separated list of parts. Each part may start with an assignment prefix
		/// "S(unit!type!symbol)=". The value and text of the last evaluated part are returned.
		/// </summary>
		public bool EvalExprParts( ref double AValue , ref string AText )
		{
			string		ATextB ;

			string		AUnit ;
			string		AType ;
			string		ASymbol ;

			string		ATextC ;


			double		AValueB = 0 ;
			double		AValueC = 0 ;

			ATextB = "" ;
			ATextC = "" ;

			bool		ZuweisungBekommen ;

			AUnit = "" ;
			AType = "" ;
			ASymbol = "" ;

			ZuweisungBekommen = false ;

			// The flags are cleared here as well, so a caller that skips the setup in
			// EvalExpression still starts with DoAbbr false.
			LinkTo = false ;

			DoAbbr = false ;
			DoMinimize = false ;


			s.ScanDelimiter() ;

			// Zuweisung

			if ( s.ScanToken( "S(" ) )
			{
				// After "S(" has been read, any later mismatch in the prefix returns false without
				// rewinding s.
				if ( ! s.ScanName( ref AUnit ) )
				{
					return false ;
				}

				if ( ! s.ScanToken( "!" ) )
				{
					return false ;
				}

				if ( ! s.ScanName( ref AType ) )
				{
					return false ;
				}

				if ( ! s.ScanToken( "!" ) )
				{
					return false ;
				}

				if ( ! s.ScanName( ref ASymbol ) )
				{
					return false ;
				}

				if ( ! s.ScanToken( ")=" ) )
				{
					return false ;
				}

				ZuweisungBekommen = true ;
			}


			// A failure in the first part is final. A failure in a later part instead ends the
			// loop and falls through to the ScanEOL check.
			if ( ! EvalExpr( ref AValueB , ref ATextB ) )
			{
				return false ;
			}

			if ( DoAbbr )
			{
				return false ;
			}


			// The assignment is made only after the whole expression has been evaluated, so a part
			// that fails stores nothing.
			if ( ZuweisungBekommen )
			{
				if ( ! SetValue( AUnit , AType , ASymbol , AValueB , ATextB ) )
				{
					return false ;
				}
			}



			AValue = AValueB ;
			AText = ATextB ;


			while (true)
			{
				// weitere Teile ...
	
				s.ScanDelimiter() ;

				// With no further comma the method returns true at once; the end of the input is
				// not checked on this path.
				if ( ! s.ScanToken( "," ) )
				{
					return true ;
				}

				s.ScanDelimiter() ;


				// The flag is reset for each part, so a prefix on one part does not carry over to
				// the next.
				ZuweisungBekommen = false ;

				if ( s.ScanToken( "S(" ) )
				{
					if ( ! s.ScanName( ref AUnit ) )
					{
						return false ;
					}
	
					if ( ! s.ScanToken( "!" ) )
					{
						return false ;
					}
	
					if ( ! s.ScanName( ref AType ) )
					{
						return false ;
					}
	
					if ( ! s.ScanToken( "!" ) )
					{
						return false ;
					}
	
					if ( ! s.ScanName( ref ASymbol ) )
					{
						return false ;
					}
	
					if ( ! s.ScanToken( ")=" ) )
					{
						return false ;
					}

					ZuweisungBekommen = true ;
				}


				if ( ! EvalExpr( ref AValueC , ref ATextC ) )
				{
					break ;
				}

				if ( DoAbbr )
				{
					return false ;
				}

				if ( ZuweisungBekommen )
				{
					if ( ! SetValue( AUnit , AType , ASymbol , AValueC , ATextC ) )
					{
						return false ;
					}
				}

				// Every successful part overwrites the output, so "S(L!A!V0)=1, 2" returns 2 after
				// storing 1.
				AValue = AValueC ;
				AText = ATextC ;

			}  // whend
	


			// Ende ?
	
			if ( s.ScanEOL() )
			{
				// This is reached only after a later part failed EvalExpr. The result is then true
				// only if ScanEOL succeeds at that point.
				return true ;
			}
	
			return false ;
		}


		/// <summary>
		/// Stores a value or text in the place named by unit, type and symbol. Type A stores AValue
		/// and type T stores AText. Unit "L" writes LocalValues or LocalStrings, "G" writes global
		/// or temporary global slots, "DEF" writes user definitions, and "SESSION" writes the
		/// current session's slot. Any other combination returns false.
		/// </summary>
		public bool SetValue( string AUnit , string AType , string ASymbol , double AValue , string AText )
		{
			int		ANummer ;

			// lokale Variablen ...
			if ( ( AUnit == "L" ) && ( AType == "A" ) && ( ASymbol.StartsWith( "V" ) ) )
			{
				try
				{
					// The index follows the leading "V", so "V3" gives 3. For a symbol like "Vx",
					// or just "V", Int32.Parse throws; the catch swallows it and the method
					// returns false.
					ANummer = Int32.Parse( ASymbol.Substring( 1 ) ) ;

					// Negative indices and indices at or above the limit fall through to return
					// false. For example, "V-1" parses to -1 and is rejected.
					if ( ( ANummer >= 0 ) && ( ANummer < MAX_LOCAL ) )
					{
						LocalValues[ANummer] = AValue ;
						return true ;
					}
				}
				catch {}

				return false ;
			}

			if ( ( AUnit == "L" ) && ( AType == "T" ) && ( ASymbol.StartsWith( "V" ) ) )
			{
				try
				{
					ANummer = Int32.Parse( ASymbol.Substring( 1 ) ) ;

					if ( ( ANummer >= 0 ) && ( ANummer < MAX_LOCAL ) )
					{
						LocalStrings[ANummer] = AText ;
						return true ;
					}
				}
				catch {}

				return false ;
			}


			// Globale Variablen ...
			if ( ( AUnit == "G" ) && ( AType == "A" ) && ( ASymbol.StartsWith( "V" ) ) )
			{
				try
				{
					ANummer = Int32.Parse( ASymbol.Substring( 1 ) ) ;

					if ( ( ANummer >= 0 ) && ( ANummer < MyGlobal.MAX_GLOBALS ) )
					{
						// GlobalDirty is raised only when the stored value actually changes.
						// Writing the same number again leaves the flag as it is.
						if ( MyGlobal.GlobalValues[ANummer] != AValue )
						{
							MyGlobal.GlobalDirty = true ;
						}

						MyGlobal.GlobalValues[ANummer] = AValue ;

						return true ;
					}
				}
				catch {}

				return false ;
			}

			if ( ( AUnit == "G" ) && ( AType == "T" ) && ( ASymbol.StartsWith( "V" ) ) )
			{
				try
				{
					ANummer = Int32.Parse( ASymbol.Substring( 1 ) ) ;

					if ( ( ANummer >= 0 ) && ( ANummer < MyGlobal.MAX_GLOBALS ) )
					{
						if ( MyGlobal.GlobalStrings[ANummer] != AText )
						{
							MyGlobal.GlobalDirty = true ;
						}

						MyGlobal.GlobalStrings[ANummer] = AText ;

						return true ;
					}
				}
				catch {}

				return false ;
			}


			// Temporäre globale Variablen ...
			if ( ( AUnit == "G" ) && ( AType == "A" ) && ( ASymbol.StartsWith( "TV" ) ) )
			{
				try
				{
					// "TV5" does not start with "V", so it does not match the branches above and
					// reaches this one, where the index starts after two characters.
					ANummer = Int32.Parse( ASymbol.Substring( 2 ) ) ;

					if ( ( ANummer >= 0 ) && ( ANummer < MyGlobal.MAX_GLOBALS ) )
					{
						MyGlobal.GlobalTmpValues[ANummer] = AValue ;
						return true ;
					}
				}
				catch {}

				return false ;
			}

			if ( ( AUnit == "G" ) && ( AType == "T" ) && ( ASymbol.StartsWith( "TV" ) ) )
			{
				try
				{
					ANummer = Int32.Parse( ASymbol.Substring( 2 ) ) ;

					if ( ( ANummer >= 0 ) && ( ANummer < MyGlobal.MAX_GLOBALS ) )
					{
						MyGlobal.GlobalTmpStrings[ANummer] = AText ;
						return true ;
					}
				}
				catch {}

				return false ;
			}


			// Anwenderdefinitionen ...
			if ( ( AUnit == "DEF" ) && ( AType == "A" ) )
			{
				// DEF entries are stored under any symbol name, without a number or prefix check.
				MyGlobal.SetDblDefinition( ASymbol , AValue ) ;
				return true ;
			}

			if ( ( AUnit == "DEF" ) && ( AType == "T" ) )
			{
				MyGlobal.SetStringDefinition( ASymbol , AText ) ;
				return true ;
			}


			// Sessionvariablen
			if ( ( AUnit == "SESSION" ) && ( AType == "A" ) && ( ASymbol.StartsWith( "V" ) ) )
			{
				try
				{
					// There is no explicit bounds check here; an index outside SessionVars throws,
					// the catch swallows it, and false is returned. MySession must already have
					// been set, as EvalExpression does.
					ANummer = Int32.Parse( ASymbol.Substring( 1 ) ) ;
					MyGlobal.SessionVars[MySession,ANummer] = AValue ;
					return true ;

				}
				catch {}

				return false ;
			}

			if ( ( AUnit == "SESSION" ) && ( AType == "T" ) && ( ASymbol.StartsWith( "V" ) ) )
			{
				try
				{
					ANummer = Int32.Parse( ASymbol.Substring( 1 ) ) ;
					MyGlobal.SessionTexts[MySession,ANummer] = AText ;
					return true ;

				}
				catch {}

				return false ;
			}



			return false ;
		}


		/// <summary>
		/// Formats an address with at least two digits: 5 becomes "05", 123 stays "123", and -3
		/// becomes "-03".
		/// </summary>
		public string MakeAdr( int AAddress )
		{
			string		AText ;

			AText = AAddress.ToString("00") ;

			return AText ;
		}


		/// <summary>
		/// Serialises every evaluation on the shared ExprMut because the scanner, LinkTo, DoAbbr,
		/// DoMinimize and MySession are instance state. The mutex is released on every path,
		/// including when an exception is thrown inside evaluation.
		/// </summary>
		public bool EvalExpression( int ASession , string AExpr , ref double AValue , ref string AText )
		{
			bool		Result ;

			// Result stays false when an EVERY interval does not fire, so callers cannot tell "not
			// due this second" apart from a failed evaluation.
			Result = false ;


			MyGlobal.ExprMut.WaitOne() ;
			try
			{


			// Initialisierungen ...
			LinkTo = false ;
			DoAbbr = false ;
			DoMinimize = false ;


			// Session mitgeben
			MySession = ASession ;

			// Expression laden
			s.Load( AExpr ) ;


			// Ist eine EVERY-Anweisung ?
			LinkTo = false ;
			// The EVERY prefix has to be followed by an integer and then "),". The evaluation that
			// follows sees only the text after that comma.
			if ( s.ScanToken( "EVERY(" ) )
			{
				int		AIntervall ;
				bool	AIntervallFound ;

				AIntervall = 0 ;
				AIntervallFound = true ;

				if ( ! s.ScanInteger( ref AIntervall ) )
				{
					AIntervallFound = false ;
				}

				if ( ! s.ScanToken( "),") )
				{
					AIntervallFound = false ;
				}

				if ( AIntervallFound )
				{
					// An EVERY(n) expression runs only when the current wall-clock second is a
					// multiple of n, e.g. EVERY(5) fires at seconds 0, 5, 10 and so on. An
					// interval of 0 never fires. If "EVERY(" is not followed
					// by an integer and "),", nothing is evaluated and the result stays false.
					if ( AIntervall != 0 && DateTime.Now.Second % AIntervall == 0 )
					{
						Result = EvalExprParts( ref AValue , ref AText ) ;
					}
				}
			}
			else // EVERY(...)
			{
				Result = EvalExprParts( ref AValue , ref AText ) ;
			}


			}
			finally
			{
				MyGlobal.ExprMut.ReleaseMutex() ;
			}

			return Result ;
		}


		/// <summary>
		/// Checks an expression without storing a result, in one of two modes chosen by
		/// MainFrm.DoCompile.
		/// </summary>
		public bool TestEvalExpression( string AExpr , ref double AValue , ref string AText )
		{

			// Initialisierungen ...
			LinkTo = false ;
			DoAbbr = false ;
			DoMinimize = false ;


			// In compile mode nothing is evaluated. Only the quotes and parentheses are checked,
			// and no call on s is made.
			if ( MainFrm.DoCompile == 1 )
			{
				// Hochkompilieren

				string		Expr ;

				int			i ;
				int			c ;

				Expr = AExpr ;
				// Escaped quotes are removed first, so "a\"b" becomes "ab" and counts as two
				// quotes, which is an even number.
				Expr = Expr.Replace( "\\\"" , "" ) ;

				c = 0 ;
				for ( i=0 ; i < Expr.Length ; i++ )
				{
					if ( Expr[i] == '"' )
					{
						c ++ ;
					}
				}

				if ( ( c % 2 ) == 1 )
				{
					return false ;
				}

				// Only the net count of parentheses is compared. "(a))" ends at -1 and fails,
				// while ")(" ends at 0 and passes.
				c = 0 ;
				for ( i=0 ; i < Expr.Length ; i++ )
				{
					if ( Expr[i] == '(' )
					{
						c ++ ;
					}
					if ( Expr[i] == ')' )
					{
						c -- ;
					}
				}

				if ( c != 0 )
				{
					return false ;
				}

				return true ;
			}
			else
			{
				// Evaluieren

				// Expression laden
				s.Load( AExpr ) ;


				// Ist eine EVERY-Anweisung ?
				LinkTo = false ;
				if ( s.ScanToken( "EVERY(" ) )
				{
					int		AIntervall ;
					bool	AIntervallFound ;
					string	ATest ;

					AIntervall = 0 ;
					AIntervallFound = true ;

					if ( ! s.ScanInteger( ref AIntervall ) )
					{
						AIntervallFound = false ;
					}

					if ( ! s.ScanToken( "),") )
					{
						AIntervallFound = false ;
					}

					if ( AIntervallFound )
					{
						if ( AIntervall != 0 && DateTime.Now.Second % AIntervall == 0 )
						{
							if ( ! EvalExprParts( ref AValue , ref AText ) )
							{
								return false ;
							}

							// The expression counts as valid only if EvalExprParts succeeded and
							// s.GetText() returns an empty string.
							ATest = s.GetText() ;
							if ( ATest == "" )
							{
								return true ;
							}
							else
							{
								return false ;
							}
						}
					}

					// When the interval is not due this second, the test reports false even if the
					// expression itself is well formed.
					return false ;
				}
				else // EVERY(...)
				{
					string	ATest ;

					if ( ! EvalExprParts( ref AValue , ref AText ) )
					{
						return false ;
					}

					ATest = s.GetText() ;
					if ( ATest == "" )
					{
						return true ;
					}
					else
					{
						return false ;
					}
				}
			}
		}


		/// <summary>
		/// Turns a script into output text, one statement at a time. "//" lines and anything that
		/// cannot be parsed are copied through as returned by IgnoreRestOfLine. DO( and S( forms
		/// are rewritten with a two-digit address. IF(cond)=expr becomes (TRUE)= or (FALSE)=. A
		/// SYMBOL= line is copied verbatim. Any other NAME=expr has its value inserted. Statements
		/// that end properly are closed with ";".
		/// </summary>
		public string EvalScript( string AExpression )
		{
			double		AValue ;
			string		AText ;


			string		Result ;

			string		SymbolName ;

			string		AValueName ;
			string		ASecondName ;
			string		AThirdName ;
			string		AScriptSetter ;
			string		ASetterTest ;
			string		ADo ;

			int			AAdressInt ;


			// Expression laden
			s.Load( AExpression ) ;

			// Initialisieren
			Result = "" ;
			AValue = 0 ;
			AText = "" ;
			SymbolName = "" ;
			AValueName = "" ;
			ASecondName = "" ;
			AThirdName = "" ;
			AScriptSetter = "" ;
			AAdressInt = 0 ;

			// Initialisierungen ...
			LinkTo = false ;
			DoAbbr = false ;
			DoMinimize = false ;


			// Alles einlesen und transferieren
			for(;;)
			{

				// etc. nach Leerzeichen ... betasten
				s.ScanDelimiter() ;

				// The loop ends only at ScanEOF; every other path either appends text or
				// continues.
				if ( s.ScanEOF() )
				{
					break ;
				}

				if ( s.ScanToken("//") )
				{
					// Rest der Zeile Kommentar
					Result = Result + s.IgnoreRestOfLine() ;
					continue ;
				}

				// The name is appended first, so every later branch adds its text after it.
				if ( ! s.ScanName( ref SymbolName ) )
				{
					Result = Result + s.IgnoreRestOfLine() ;
					continue ;
				}
				else
				{
					Result = Result + SymbolName ;
				}

				s.ScanDelimiter() ;

				if ( ( SymbolName == "DO" ) || ( SymbolName == "S" ) )
				{
					if ( ! s.ScanToken( "(" ) )
					{
						Result = Result + s.IgnoreRestOfLine() ;
						continue ;
					}
				}


				// DO( Befehl ,...)
				if ( SymbolName == "DO" )
				{

					// Befehl aufgemacht ...
					if ( ! s.ScanName( ref AValueName ) )
					{
						Result = Result + s.IgnoreRestOfLine() ;
						continue ;
					}

					// Test und Setter oder nur Setter ?
					if ( s.ScanToken( ";" ) )
					{
						// DO( ...  ; ...
						// Setter und Test
						if ( ! s.ScanName( ref AScriptSetter ) ) 
						{	
							Result = Result + s.IgnoreRestOfLine() ;
							continue ;
						}
						ASecondName = "" ;
						AThirdName = "" ;
						if ( ! s.ScanToken( "!" ) )
						{
							Result = Result + s.IgnoreRestOfLine() ;
							continue ;
						}

						// The address is optional, and a missing one becomes 0, so MakeAdr writes
						// "00" in the output.
						if ( s.ScanInteger( ref AAdressInt ) )
						{
							if ( ! s.ScanToken( "!" ) )
							{
								Result = Result + s.IgnoreRestOfLine() ;
								continue ;
							}
						}
						else
						{ 
							AAdressInt = 0; 
						}

						if ( ! s.ScanName( ref ASecondName ) )
						{
							Result = Result + s.IgnoreRestOfLine() ;
							continue ;
						}

						if ( ! s.ScanToken( "!" ) )
						{
							Result = Result + s.IgnoreRestOfLine() ;
							continue ;
						}

						if ( ! s.ScanName( ref AThirdName ) )
						{
							Result = Result + s.IgnoreRestOfLine() ;
							continue ;
						}

						if ( ! s.ScanToken( ")" ) )
						{
							Result = Result + s.IgnoreRestOfLine() ;
							continue ;
						}

						if ( ( ASecondName == "" ) && ( AThirdName == "" ) )
						{
							Result = Result + "(" + AValueName + ";" + AScriptSetter + ")";
						}
						else
						{
							// Spacing is rebuilt from the scanned pieces, so "DO(X;Y!5!A!B)"
							// becomes "DO(X;Y!05!A!B)".
							Result = Result + "(" + AValueName + ";" + AScriptSetter + "!" + MakeAdr( AAdressInt ) + "!" + ASecondName + "!" + AThirdName + ")" ;
						}
					}
					else
					{
						// DO( ...
						// nur Test ...

						// Test ist zwingend notwendig
						if ( ! s.ScanToken( ")" ) )
						{
							Result = Result + s.IgnoreRestOfLine() ;
							continue ;
						}

						// The DO and S branches do not continue the loop. They fall through to the
						// "=" check below, so "S(X!5!Y!Z)=3+4" gives "S(X!05!Y!Z)=7;".
						Result = Result + "(" + AValueName + ")" ;
					}
				}
				// ENDE: DO( Befehl ,...)


				// SET-Befehl

				else if ( SymbolName == "S" )
				{

					if ( ! s.ScanName( ref AValueName ) )
					{
						Result = Result + s.IgnoreRestOfLine() ;
						continue ;
					}
					ASecondName = "" ;
					AThirdName = "" ;
					if ( ! s.ScanToken( "!" ) )
					{
						Result = Result + s.IgnoreRestOfLine() ;
						continue ;
					}


					if ( s.ScanInteger( ref AAdressInt ) )
					{
						if ( ! s.ScanToken( "!" ) )
						{
							Result = Result + s.IgnoreRestOfLine() ;
							continue ;
						}
					}
					else
					{ 
						AAdressInt = 0;
					}

					if ( ! s.ScanName( ref ASecondName ) )
					{
						Result = Result + s.IgnoreRestOfLine() ;
						continue ;
					}


					if ( ! s.ScanToken( "!" ) )
					{
						Result = Result + s.IgnoreRestOfLine() ;
						continue ;
					}

					if ( ! s.ScanName( ref AThirdName ) )
					{
						Result = Result + s.IgnoreRestOfLine() ;
						continue ;
					}

					if ( ! s.ScanToken( ")" ) )
					{
						Result = Result + s.IgnoreRestOfLine() ;
						continue ;
					}

					if ( ( ASecondName == "" ) && ( AThirdName == "" ) )
					{
						Result = Result + "(" + AValueName + ")" ;
					}
					else
					{
						Result = Result + "(" + AValueName + "!" + MakeAdr( AAdressInt ) + "!" + ASecondName + "!" + AThirdName + ")" ;
					}
				}
				// ENDE: SET-Befehl


				// If-Befehl

				else if ( SymbolName == "IF" )
				{
					// A numeric condition is true when nonzero, and a text condition is true when
					// it is not empty.
					bool DoSomething = false;

					if ( ! s.ScanToken( "(" ) )
					{
						Result = Result + s.IgnoreRestOfLine() ;
						continue ;
					}

					if ( ! EvalExpr( ref AValue , ref AText ) )
					{
						Result = Result + s.IgnoreRestOfLine() ;
						continue ;
					}

					if ( AText == "<NAT>" )
					{
						// Numerischer Wert

						DoSomething = ( AValue != 0 ) ;
					}
					else
					{
						// Stringwert

						DoSomething = ( AText != "" ) ;
					}


					if ( ! s.ScanToken( ")" ) )
					{
						Result = Result + s.IgnoreRestOfLine() ;
						continue ;
					}


					if ( ! s.ScanToken( "=" ) )
					{
						Result = Result + s.IgnoreRestOfLine() ;
						continue ;
					}


					// war der Test-Ausdruck erfolgreich ?
					Result = Result + ( DoSomething ? "(TRUE)=" : "(FALSE)=" ) ;


					// A false condition copies the rest of the line unevaluated after "(FALSE)=".
					// A true condition evaluates the value and appends it, with ";" only when
					// ScanEOL succeeds.
					if ( DoSomething )
					{
						// Treffer

						if ( EvalExpr( ref AValue , ref AText ) )
						{
							if ( AText == "<NAT>" )
							{
								// double.ToString() uses the current culture, so the decimal
								// separator in the output depends on the system settings.
								Result = Result + AValue.ToString() ;
							}
							else
							{
								Result = Result + "\"" + AText + "\"" ;
							}
						}
						else
						{
							Result = Result + s.IgnoreRestOfLine() ;
						}

						// Ende ?

						if ( ! s.ScanEOL() )
						{
							Result = Result + s.IgnoreRestOfLine() ;
							continue ;
						}

						Result = Result + ";" ;
						continue ;
					}
					else
					{
						// kein Treffer
						Result = Result + s.IgnoreRestOfLine() ;
						continue ;
					}
				}
				// ENDE: If-Befehl


				// Zuweisung ? ...
				if ( ! s.ScanToken( "=" ) )
				{
					// Rest ignorieren
					Result = Result + s.IgnoreRestOfLine() ;
					continue ;
				}
				else
				{
					Result = Result + "=" ;
				}

				// The remaining text is saved so that a failed evaluation can restore it with
				// SetText, and the original expression is then copied unchanged.
				ASetterTest = s.GetText() ;

				// Ist ein SYMBOL?
				if ( SymbolName == "SYMBOL" )
				{
					// alle einfach Übernehmen

					ADo = s.IgnoreRestOfLine() ;
					// SYMBOL assignments are never evaluated; their right-hand side is copied as
					// returned by IgnoreRestOfLine.
					Result = Result + ADo + ";" ;

				}
				else
				{
					// evaluieren, ganz normal
					if ( EvalExpr( ref AValue , ref AText ) )
					{
						if ( AText == "<NAT>" )
						{
							Result = Result + AValue.ToString() ;
						}
						else
						{
							// Text results are wrapped in double quotes exactly as they are, with
							// no escaping of quotes inside them.
							Result = Result + "\"" + AText + "\"" ;
						}
					}
					else
					{
						// Diese Anweisung ist nix !
						s.SetText( ASetterTest ) ;
						Result = Result + s.IgnoreRestOfLine() ;
					}

					// Ende ?
					if ( ! s.ScanEOL() )
					{
						Result = Result + s.IgnoreRestOfLine() ;
					}
					else
					{
						// ";" is appended only when ScanEOL succeeds; otherwise the rest of the
						// line is appended and no ";" follows.
						Result = Result + ";" ;
					}
				}




			} // Ende der Scriptanweisungen


			// Rückgabe ASambleText
			return Result ;
		}


		/// <summary>
		/// Splits text of the form unit!address!type!name=rest, where the address is optional,
		/// using its own Scanner so the shared s is not moved. If any part fails, all outputs are
		/// cleared.
		/// </summary>
		public void Zerlege( string AVariable , ref string AUnit , ref int AAddress , ref string AType , ref string AVarName , ref string ARest )
		{
			Scanner		z ;
			bool		erfolg ;


			z = new Scanner();
			// Scanning goes on after a failure. The erfolg flag only decides at the end whether
			// all outputs are cleared.
			erfolg = true ;

			z.Load( AVariable ) ;
			AUnit = "" ;
			AAddress = 0 ;
			AType = "" ;
			AVarName = "" ;
			ARest = "" ;

			if ( ! z.ScanName( ref AUnit ) )
			{
				erfolg = false ;
			}

			if ( ! z.ScanToken( "!" ) )
			{
				erfolg = false ;
			}

			if ( z.ScanInteger( ref AAddress ) )
			{
				if ( ! z.ScanToken( "!" ) )
				{
					erfolg = false ;
				}
			}

			if ( ! z.ScanName( ref AType ) )
			{
				erfolg = false ;
			}

			if ( ! z.ScanToken( "!" ) )
			{
				erfolg = false ;
			}

			if ( ! z.ScanName( ref AVarName ) )
			{
				erfolg = false ;
			}

			// The "=" and rest are optional; without them ARest stays empty and the split still
			// counts as successful.
			if ( z.ScanToken( "=" ) )
			{
				ARest = z.GetText() ;
			}

			if ( ! erfolg )
			{
				AUnit = "" ;
				AAddress = 0 ;
				AType = "" ;
				AVarName = "" ;
				ARest = "" ;
			}
		}


		/// <summary>
		/// Matches a symbol reference of the form name!address!A|T!field, where the address is
		/// optional, and hands the pieces to EvalSymbolName. On any mismatch it calls Restore2 and
		/// returns false.
		/// </summary>
		public bool EvalSymbol( ref double AValue , ref string AText )
		{
			string	AName ;
			string	AUnit ;
			string	AType ;

			int		AAddress = 0 ;


			AName = "" ;
			AUnit = "" ;
			AType = "" ;

			s.ScanDelimiter() ;
			// Save2 records the position before anything is consumed. Every failure path below
			// calls Restore2, so EvalExpr8 can then try EvalFunction on the same input.
			s.Save2() ;

			// Name ...
			if ( ! s.ScanName( ref AName ) )
			{
				s.Restore2() ;
				return false ;
			}

			// ... `!´ ...
			if ( ! s.ScanToken( "!" ) )
			{
				s.Restore2() ;
				return false ;
			}

			// Address ...
			if ( s.ScanInteger( ref AAddress ) )
			{
				// .. `!´ ...
				if ( ! s.ScanToken( "!" ) )
				{
					s.Restore2() ;
					return false ;
				}
			}
			else
			{
				// Without an address the value 0 is passed on, so name!A!x and name!0!A!x are
				// handled the same way.
				AAddress = 0 ;
			}


			// Type wenn `A´ oder `T´ ...
			if ( ! s.ScanName( ref AUnit ) )
			{
				s.Restore2() ;
				return false ;
			}

			// Only the exact names "A" and "T" are accepted in this field; any other name makes
			// the method rewind and return false.
			if ( ( AUnit != "A" ) && ( AUnit != "T" ) )
			{
				s.Restore2() ;
				return false ;
			}

			// ...; testen auf `!´ ...
			if ( ! s.ScanToken( "!" ) )
			{
				s.Restore2() ;
				return false ;
			}

			// ... Wert eines Symbols/Ausgabewert
			if ( ! s.ScanName( ref AType ) )
			{
				s.Restore2() ;
				return false ;
			}


			// Werte zuweisen ...
			return EvalSymbolName( AName , AAddress , AUnit , AType , ref AValue , ref AText ) ;
		}
	}
}
