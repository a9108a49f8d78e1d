/*
 * Holds the evaluator state for one expression object: a shared Scanner, ten local value and
 * string slots, link and minimize flags, and references to the global object and the scene. It
 * also has three helpers. CalculateMD5Hash turns a string into an uppercase hex MD5 digest.
 * UpdateRSSFeed writes a one-item RSS 2.0 document to a temp file and then copies it over the
 * target file. EvalEnd reads the next integer or text token from the shared scanner at its current
 * position.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace WELDEREN
{
    public partial class Expression
    {
        public const double SWVERSION = 1.0;

        // MAX LOCAL VARIABLES
        private const int MAX_LOCAL = 10;

        /// <summary>
        /// Shared scanner that EvalEnd reads from at whatever position it currently stands.
        /// </summary>
        private Scanner s;

        private double MyValue;
        private string MyText;

        /// <summary>
        /// Read through IsLink and GetLinkGoal; the constructor starts the flag as false.
        /// </summary>
        private bool LinkTo;
        private string LinkGoal = "";
        private bool DoMinimize;
        private bool DoAbbr;
        private Global MyGlobal;
        private NewSceneStruct MyScene;

        /// <summary>
        /// Both arrays are allocated with MAX_LOCAL entries, so valid indexes are 0 to 9.
        /// </summary>
        public double[] LocalValues;
        public string[] LocalStrings;

        /// <summary>
        /// The constructor allocates ts, vs and tp with 100 entries each.
        /// </summary>
        private string[] ts;

        private double[] vs;
        private double[] tp;

        private int MySession;

        readonly object mut = new object();

        public Expression(Global AGlobal, NewSceneStruct AScene)
        {
            MySession = 0;

            MyGlobal = AGlobal;

            MyScene = AScene;
            LocalValues = new double[MAX_LOCAL];
            LocalStrings = new string[MAX_LOCAL];
            ts = new string[100];
            vs = new double[100];
            tp = new double[100];
            LinkTo = false;
            DoAbbr = false;
            DoMinimize = false;

            s = new Scanner();
        }

        [DllImport("kernel32.dll")]
        public static extern void GetLocalTime(ref SYSTEMTIME lpSystemTime);

        [DllImport("kernel32.dll")]
        public static extern uint SetLocalTime(ref SYSTEMTIME lpSystemTime);

        public string CalculateMD5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            // Encoding.ASCII replaces each non-ASCII character with '?', so inputs that differ
            // only in such characters produce the same hash.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "X2" gives two uppercase hex digits per byte, so the 16-byte MD5 digest becomes
                // a 32-character string.
                sb.Append(hash[i].ToString("X2"));
            }

            return sb.ToString();
        }

        public bool UpdateRSSFeed(string APath, string AFile, string AName, string ATitle, string ADescription, string ALine)
        {
            try
            {
                APath = MyGlobal.LINUXFilePath(APath);

                // The feed is first written in full to a ".tmp" file and only then copied to the
                // target, so the target is replaced only after the whole document has been
                // written.
                if (File.Exists(APath + ".tmp"))
                    File.Delete(APath + ".tmp");

                StreamWriter f = new StreamWriter(APath + ".tmp", false);
                f.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                f.WriteLine("<rss version=\"2.0\">");
                f.WriteLine("  <channel>");
                f.WriteLine("    <title>" + AName + "</title>");
                f.WriteLine("    <link>www.vendor.example</link>");
                f.WriteLine("    <description>" + ADescription + "</description>");
                f.WriteLine("    <language>de-DE</language>");
                // The en-US culture makes the day and month abbreviations English whatever the
                // machine's culture is.
                f.WriteLine("    <pubDate>" + DateTime.Now.ToString("ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", CultureInfo.GetCultureInfo("en-US")) + "</pubDate>");
                f.WriteLine("    <lastBuildDate>" + DateTime.Now.ToString("ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", CultureInfo.GetCultureInfo("en-US")) + "</lastBuildDate>");
                f.WriteLine("    <docs></docs>");
                f.WriteLine("    <generator>Vendor RSS Feed Engine</generator>");
                f.WriteLine("    <managingEditor>J. Doe</managingEditor>");
                f.WriteLine("    <webMaster>sales@vendor.example</webMaster>");
                f.WriteLine("");
                f.WriteLine("    <item>");
                f.WriteLine("      <title>" + ATitle + "</title>");
                // The HTML break is escaped as &lt;BR&gt; so it stays text inside the XML element;
                // AName, ATitle, ADescription and ALine themselves are inserted as given.
                f.WriteLine("      <description>" + ADescription + "&lt;BR&gt;" + ALine + "</description>");
                f.WriteLine("      <pubDate>" + DateTime.Now.ToString("ddd, dd MMM yyyy HH':'mm':'ss 'GMT'", CultureInfo.GetCultureInfo("en-US")) + "</pubDate>");
                // Each call creates a new GUID, so every write gives the item a fresh identifier
                // in 36-character hyphenated form.
                f.WriteLine("      <guid>" + System.Guid.NewGuid().ToString("D") + "</guid>");
                f.WriteLine("    </item>");
                f.WriteLine("");
                f.WriteLine("  </channel>");
                f.WriteLine("</rss>");
                f.Close();

                APath = MyGlobal.LINUXFilePath(APath);

                // File.Copy without the overwrite flag throws if the destination exists, so any
                // old file is deleted first.
                if (File.Exists(APath + "\\" + AFile))
                    File.Delete(APath + "\\" + AFile);

                System.IO.File.Copy(APath + ".tmp", APath + "\\" + AFile);
            }
            catch (Exception ex)
            {
                // Any exception is logged with this prefix and then swallowed, so the caller gets
                // true whether or not the file was written.
                MyGlobal.Log("UPDATE RSS FEED:" + ex.Message);
            }
            return true;
        }

        public bool IsLink()
        {
            return LinkTo;
        }

        public string GetLinkGoal()
        {
            return LinkGoal;
        }

        public bool IsMinimize()
        {
            return DoMinimize;
        }

        /// <summary>
        /// Skips delimiters, then tries an integer and then text, and always returns true. Integer
        /// 42 gives AValue 42 and AText "&lt;NAT&gt;". A text token gives AValue 0 and the text
        /// itself. Neither gives 0 and "&lt;NAT&gt;".
        /// </summary>
        public bool EvalEnd(ref double AValue, ref string AText)
        {
            int tValue = 0;

            AText = "";
            s.ScanDelimiter();
            // Integer is tried first, so a token that ScanInteger accepts never reaches ScanText.
            if (s.ScanInteger(ref tValue)) // vermutl. numerisch
            {
                AValue = tValue;
                AText = "<NAT>";  // not a text
                return true;
            }
            else if (s.ScanText(ref AText)) // dann Text
            {
                AValue = 0;
                return true;
            }
            else
            {
                AValue = 0;
                AText = "<NAT>";  // not a text
                return true;
            }
        }
    }
}
