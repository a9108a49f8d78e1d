/*
 * Support types for an email list: a plain record holding one message's number, UID, header fields
 * and parsed date, plus comparers. One orders tokens by Name, one orders messages by date with the
 * newest first, and one orders messages by UID ascending.
 */
using System;
using System.Net.Sockets;

using System.Windows.Forms;
 
 
using System.Collections;
using System.Collections.Generic;
 

namespace WELDEREN
{
   public class EMAILTOKENComparer : IComparer<EMAILTokens>
   {

			public int Compare(EMAILTokens x , EMAILTokens  y)
			{

			 var one = ((EMAILTokens)x).Name;
			 var two = ((EMAILTokens)y).Name;

			 // Uses string.CompareTo, which compares with the current culture, not ordinally.
			 return one.CompareTo(two);
			}
   }



   	public class EMAILMessage
	{

			public int Nr;
			public int UID;
			public string From;
			public string Subject;
			public string Date;
			public DateTime dt;
			public string MessageID;
			public string Flags;

			 /// <summary>
			 /// A fresh message has -1 for both numbers, empty strings and DateTime.MinValue. It
			 /// therefore sorts last by date and before any message with a non-negative UID.
			 /// </summary>
			 public EMAILMessage()
			 {
				Nr = -1;
				UID = -1;
				From ="";
				Subject ="";
				Date ="";
				dt = default(DateTime);
				MessageID ="";
				Flags ="";
			 }
	 	}


   public class EMAILDateComparer : IComparer<EMAILMessage>
   {

			public int Compare(EMAILMessage x , EMAILMessage  y)
			{

			 var one = ((EMAILMessage)x).dt;
			 var two = ((EMAILMessage)y).dt;

			 // The arguments are swapped, so a later dt sorts before an earlier one.
			 return two.CompareTo(one);
			}
   }


  public class EMAILUIDComparer : IComparer<EMAILMessage>
   {

			public int Compare(EMAILMessage x , EMAILMessage  y)
			{

			 var one = ((EMAILMessage)x).UID;
			 var two = ((EMAILMessage)y).UID;

			 return one.CompareTo(two);
			}
   }
}
