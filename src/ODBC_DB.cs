/*
 * Wraps one ODBC connection, opened in the constructor, and one shared data reader. SQLExecute
 * replaces the reader and moves it onto the first row, SQLReadString reads columns of the current
 * row, SQLNextLine advances and SQLClose releases it. SQLUpdate runs statements that return no
 * rows.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.Odbc;

namespace WELDEREN
{
	public class  ODBC_DB
	{
		 public OdbcConnection                  DB;
		 public OdbcDataReader                  R;
		 public string               ConnectionString;
		 public string               ConnectionName;

		 void Log(string AText)
		 {
		 }
		 public ODBC_DB(string AName, string AConnection)
		 {
		   ConnectionName=AName;
		   ConnectionString=AConnection;
			 DB=new OdbcConnection(ConnectionString);
			 DB.ConnectionTimeout = 0;
               R=null;
               try
				 {
				// An open failure is shown in a message box, and the object is still created with
				// the connection not open.
				DB.Open();
				 }
				catch(Exception E) { MessageBox.Show("SQL:"+E.Message+":"+AConnection);  }

		}

		~ODBC_DB()
		  {
		 try
		  {
			if(DB!=null) DB.Close();
		  }
		 catch{ }
		  }

		  public bool  SQLExecute(string ASQL)
		  {
		   try
			 {
			   OdbcCommand Command=new OdbcCommand(ASQL);
			   Command.Connection=DB;
			   Command.CommandText=ASQL;
			   Command.CommandType=CommandType.Text;
			   Command.CommandTimeout=60;
			   if(R!=null)	R.Close();
			   R=null;
			   R=Command.ExecuteReader(CommandBehavior.Default);
			   R.Read();
			 }
			catch (Exception E) { Log("SQL:Execute:"+E.Message+":"+ASQL); return false; }
		   // Returns false when the query threw; failures are also passed to Log, which does
		   // nothing.
		   return true;
		  }

		 public void  SQLUpdate(string ASQL)
		  {
		   try
			 {
			   OdbcCommand Command=new OdbcCommand(ASQL);
			   Command.Connection=DB;
			   Command.CommandTimeout=60;
			   Command.ExecuteNonQuery();
			 }
			catch (Exception E) { Log("SQL:Update:"+E.Message+":"+ASQL); throw; }

		  }
		 public bool  SQLNextLine()
		  {
		   // Needs a reader from a successful SQLExecute, which has already read the first row.
		   if(R.Read()) return(true);
		   return(false);
		  }
		 public bool  SQLReadString(int AIndex,ref string AString)
		  {
		 try
		  {
			 // Returns false and leaves AString unchanged when the column cannot be read as a
			 // string.
			 AString=R.GetString(AIndex);return(true);
		  }
        catch (Exception E) { Log("SQL:ReadString:"+E.Message+":"+AIndex.ToString()+":"+AString); return(false);}

		  }
		 public void  SQLClose()
		  {
		   if(R!=null) R.Close();
		   R=null;
		  }
	}
}
