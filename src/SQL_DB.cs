/*
 * Wraps one SQL Server connection, opened in the constructor, and one current data reader R.
 * SQLExecute runs a query and leaves R on its first row, and SQLNextLine and SQLReadString walk
 * the rows. SQLClose or the next command closes R, so only one reader is open at a time.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;


namespace WELDEREN
    {
    public class SQL_DB
        {

        public SqlConnection DB;
        public SqlDataReader R;
        public string ConnectionString;

        void Log(string AText)
            {

            }

        /// <summary>
        /// An open failure is shown in a message box, and the object is still created with an
        /// unopened connection.
        /// </summary>
        public SQL_DB(string AConnection)
            {
            ConnectionString = AConnection;
            DB = new SqlConnection(ConnectionString);
            R = null;
            try
                {
                DB.Open();
                }
            catch(Exception E)
                {
                // Collect Logging Message...
                MessageBox.Show("SQL:"+E.Message+":"+AConnection);
                }
            }

        /// <summary>
        /// The finalizer closes the connection and swallows any error.
        /// </summary>
        ~SQL_DB()
            {
            try
                {
                if (DB != null) DB.Close();
                }
            catch
                {
                }
            }

    
        public bool SQLExecute(string ASQL)
            {


            try
                {
                SqlCommand MyCommand = new SqlCommand(ASQL);
                MyCommand.Connection = DB;
                MyCommand.CommandText = ASQL;
                MyCommand.CommandType = System.Data.CommandType.Text;
                // Timeout 0 == no timeout
                MyCommand.CommandTimeout = 0;
                // The previous reader is closed first, because a connection without multiple
                // active result sets allows only one open reader.
                if (R != null) R.Close();
                R = null;
                R = MyCommand.ExecuteReader();
                // The result of the first Read is ignored, so an empty result still returns true.
                R.Read();
                }
            catch(Exception E)
                {
                Log("SQL:Execute:"+E.Message+":"+ASQL);
                return false;
                }
            return true;
            }

        /// <summary>
        /// Unlike SQLExecute, a failure here is rethrown to the caller.
        /// </summary>
        public void SQLUpdate(string ASQL)
            {
            try
                {		
                if (R != null) R.Close();
                R = null;
                SqlCommand MyCommand = new SqlCommand(ASQL);
                MyCommand.Connection = DB;
                // Timeout 0 == no timeout
                MyCommand.CommandTimeout = 0;
                MyCommand.ExecuteNonQuery();

                }
            catch(Exception E)
                {
                Log("SQL:Update:"+E.Message+":"+ASQL);
                throw;
                }
            }

        public bool SQLNextLine()
            {
            if (R.Read()) return true;
            return false;
            }

        /// <summary>
        /// Returns false and leaves AString unchanged when GetString throws, for example on a NULL
        /// or non-string column.
        /// </summary>
        public bool SQLReadString(int AIndex, ref string AString)
            {
            try
                {
                AString = R.GetString(AIndex);
                return true;
                }
            catch(Exception E)
                {
                Log("SQL:ReadString:"+E.Message+":"+AIndex.ToString()+":"+AString);
                return false;
                }
            }

        public void SQLClose()
            {
            if (R != null) R.Close();
            R = null;
            }

        } // class


    } // namespace
