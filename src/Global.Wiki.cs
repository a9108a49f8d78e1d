/*
 * Talks to a wiki's api.php over HTTP and starts mail scripts through cmd. Each public WIKI method
 * creates a new CookieContainer and calls HTTPLogin. It then calls HTTPLogin2 with a token cut
 * from the first reply, and passes the same container by ref into the private HTTP helpers. Every
 * helper adds the reply's cookies back into that container, so each request carries the session
 * cookies set by the ones before it. Tokens are sliced out of reply text at fixed offsets after an
 * HTML-escaped marker, and every helper returns the raw reply body. SendMail passes a subject and
 * text, filtered by CmdSafe, to batch files picked from a '|'-separated list.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Net;
using System.Runtime.InteropServices;           //needed for Wav Player - playsound
using System.Diagnostics;                       //needed to enable sendmail, execute processes, e.g cmd, Kill to end process
using System.Reflection;                        //needed for reflection (determine the path)

namespace WELDEREN
{
    public partial class Global
    {
        /// <summary>
        /// Bit flags laid out like the Win32 PlaySound options; [Flags] lets them be or-ed
        /// together, e.g. SND_FILENAME | SND_ASYNC gives 0x00020001.
        /// </summary>
        [Flags]
        public enum PlaySoundFlags
        {
            SND_SYNC = 0x0000,
            SND_ASYNC = 0x0001,
            SND_NODEFAULT = 0x0002,
            SND_LOOP = 0x0008,
            SND_NOSTOP = 0x0010,
            SND_NOWAIT = 0x00002000,
            SND_FILENAME = 0x00020000,
            /// <summary>
            /// SND_RESOURCE also carries the 0x4 bit, so testing a combined value for it needs both
            /// bits: (f &amp; SND_RESOURCE) == SND_RESOURCE.
            /// </summary>
            SND_RESOURCE = 0x00040004
        }

        /// <summary>
        /// Second login step: posts the login action with user name, password and the token cut
        /// from the first login reply, and returns the reply body as text. Cookies set by the
        /// server go into the shared container, which the later query and edit calls rely on to
        /// stay logged in.
        /// </summary>
        private string
        HTTPLogin2(ref System.Net.CookieContainer cookies,
            System.Uri Address, string AToken, string UserName, string PassWord)
        {

            HttpWebRequest req = WebRequest.Create(Address) as HttpWebRequest;
            req.CookieContainer = cookies;
            req.Method = "POST";
            // The content type matches the body built below: name=value pairs joined by '&', with
            // each value URL-encoded.
            req.ContentType = "application/x-www-form-urlencoded";

            StringBuilder builder = new StringBuilder();
            builder.Append("action=" + System.Web.HttpUtility.UrlEncode("login"));
            builder.Append("&lgname=" + System.Web.HttpUtility.UrlEncode(UserName));
            builder.Append("&lgpassword=" + System.Web.HttpUtility.UrlEncode(PassWord));
            builder.Append("&lgtoken=" + System.Web.HttpUtility.UrlEncode(AToken));

            // Every value is URL-encoded, so the body is plain ASCII and its UTF-8 byte count
            // equals its character count. ContentLength must hold that byte count and be set
            // before GetRequestStream, as HttpWebRequest requires.
            byte[] data = Encoding.UTF8.GetBytes(builder.ToString());
            req.ContentLength = data.Length;
            System.IO.Stream reqStream = req.GetRequestStream();
            reqStream.Write(data, 0, data.Length);

            // GetResponse sends the request and throws WebException on a failed connection or an
            // error status; nothing here catches it, so the exception reaches the caller.
            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            // Storing the reply's cookies under the same Address keeps the session for the next
            // helper that uses this container.
            cookies.Add(Address, response.Cookies);

            new StreamReader(response.GetResponseStream());
            // The body is read to the end before Close, because closing the response releases its
            // stream.
            StreamReader readStream = new StreamReader(response.GetResponseStream());
            string str = readStream.ReadToEnd();
            response.Close();
            return (str);
        }



        /// <summary>
        /// Posts a query for info and revisions of APage that asks for an edit token, and returns
        /// the raw reply. WIKIModifyPage calls it with Main_Page and slices the edit token out of
        /// the result.
        /// </summary>
        private string
        HTTPQuery(ref System.Net.CookieContainer cookies,
                System.Uri Address, string APage, string AToken)
        {

            HttpWebRequest req = WebRequest.Create(Address) as HttpWebRequest;
            req.CookieContainer = cookies;
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";

            StringBuilder builder = new StringBuilder();
            builder.Append("action=" + System.Web.HttpUtility.UrlEncode("query"));
            // UrlEncode turns the '|' between the two property names into %7c, which the server
            // decodes back into a list separator.
            builder.Append("&prop=" + System.Web.HttpUtility.UrlEncode("info|revisions"));
            builder.Append("&intoken=" + System.Web.HttpUtility.UrlEncode("edit"));
            builder.Append("&titles=" + System.Web.HttpUtility.UrlEncode(APage));
            builder.Append("&token=" + System.Web.HttpUtility.UrlEncode(AToken));

            byte[] data = Encoding.UTF8.GetBytes(builder.ToString());
            req.ContentLength = data.Length;
            System.IO.Stream reqStream = req.GetRequestStream();
            reqStream.Write(data, 0, data.Length);

            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            cookies.Add(Address, response.Cookies);

            new StreamReader(response.GetResponseStream());
            StreamReader readStream = new StreamReader(response.GetResponseStream());
            string str = readStream.ReadToEnd();
            response.Close();
            return (str);
        }


        /// <summary>
        /// Posts a parse action for APage and returns the reply text; only the page name is put
        /// into the body.
        /// </summary>
        private string
    HTTPParse(ref System.Net.CookieContainer cookies,
            System.Uri Address, string APage, string AToken)
        {

            HttpWebRequest req = WebRequest.Create(Address) as HttpWebRequest;
            req.CookieContainer = cookies;
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";

            StringBuilder builder = new StringBuilder();
            builder.Append("action=" + System.Web.HttpUtility.UrlEncode("parse"));
            builder.Append("&page=" + System.Web.HttpUtility.UrlEncode(APage));

            byte[] data = Encoding.UTF8.GetBytes(builder.ToString());
            req.ContentLength = data.Length;
            System.IO.Stream reqStream = req.GetRequestStream();
            reqStream.Write(data, 0, data.Length);

            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            cookies.Add(Address, response.Cookies);

            new StreamReader(response.GetResponseStream());
            StreamReader readStream = new StreamReader(response.GetResponseStream());
            string str = readStream.ReadToEnd();
            response.Close();
            return (str);
        }



        /// <summary>
        /// Posts a query for the content of APage's revisions, so the reply carries the page's wiki
        /// text wrapped in the API's response rather than a rendered page.
        /// </summary>
        private string
            HTTPQueryWIKIPage(ref System.Net.CookieContainer cookies,
                System.Uri Address, string APage, string AToken)
        {

            HttpWebRequest req = WebRequest.Create(Address) as HttpWebRequest;
            req.CookieContainer = cookies;
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";

            StringBuilder builder = new StringBuilder();
            builder.Append("action=" + System.Web.HttpUtility.UrlEncode("query"));
            builder.Append("&prop=" + System.Web.HttpUtility.UrlEncode("revisions"));
            builder.Append("&rvprop=" + System.Web.HttpUtility.UrlEncode("content"));
            builder.Append("&titles=" + System.Web.HttpUtility.UrlEncode(APage));


            byte[] data = Encoding.UTF8.GetBytes(builder.ToString());
            req.ContentLength = data.Length;
            System.IO.Stream reqStream = req.GetRequestStream();
            reqStream.Write(data, 0, data.Length);

            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            cookies.Add(Address, response.Cookies);

            new StreamReader(response.GetResponseStream());
            StreamReader readStream = new StreamReader(response.GetResponseStream());
            string str = readStream.ReadToEnd();
            response.Close();
            return (str);
        }





        /// <summary>
        /// Fetches Address with GET and returns the body, or the fixed text RESIERR:PAGE_NOT_FOUND
        /// when any part of the request fails.
        /// </summary>
        private string
            HTTPRead(ref System.Net.CookieContainer cookies,
                System.Uri Address)
        {

            HttpWebRequest req = WebRequest.Create(Address) as HttpWebRequest;
            req.CookieContainer = cookies;
            // Error statuses such as 404 make GetResponse throw, so they land in the catch along
            // with network errors. Callers can only detect a failure by comparing the result with
            // the marker string.
            try
            {
                req.Method = "GET";
                HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                cookies.Add(Address, response.Cookies);

                new StreamReader(response.GetResponseStream());
                StreamReader readStream = new StreamReader(response.GetResponseStream());
                string str = readStream.ReadToEnd();
                response.Close();
                return (str);
            }
            catch
            {
                string str = "RESIERR:PAGE_NOT_FOUND";
                return (str);
            }

        }

        /// <summary>
        /// Posts a search for ASearchString that matches page text when DoTextSearch is true and
        /// page titles otherwise. It asks for section titles and up to 500 hits, and returns the
        /// raw reply.
        /// </summary>
        private string
            HTTPSearch(ref System.Net.CookieContainer cookies,
                System.Uri Address, string ASearchString, bool DoTextSearch)
        {

            HttpWebRequest req = WebRequest.Create(Address) as HttpWebRequest;
            req.CookieContainer = cookies;
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";

            StringBuilder builder = new StringBuilder();
            builder.Append("action=" + System.Web.HttpUtility.UrlEncode("query"));
            builder.Append("&list=" + System.Web.HttpUtility.UrlEncode("search"));
            builder.Append("&srsearch=" + System.Web.HttpUtility.UrlEncode(ASearchString));
            builder.Append("&srprop=" + System.Web.HttpUtility.UrlEncode("sectiontitle"));
            // For example, DoTextSearch false makes the body end in &srwhat=title&srlimit=500.
            if (DoTextSearch)
            {
                builder.Append("&srwhat=" + System.Web.HttpUtility.UrlEncode("text"));
            }
            else
            {
                builder.Append("&srwhat=" + System.Web.HttpUtility.UrlEncode("title"));
            }
            builder.Append("&srlimit=" + System.Web.HttpUtility.UrlEncode("500"));

            byte[] data = Encoding.UTF8.GetBytes(builder.ToString());
            req.ContentLength = data.Length;
            System.IO.Stream reqStream = req.GetRequestStream();
            reqStream.Write(data, 0, data.Length);

            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            cookies.Add(Address, response.Cookies);

            new StreamReader(response.GetResponseStream());
            StreamReader readStream = new StreamReader(response.GetResponseStream());
            string str = readStream.ReadToEnd();
            return (str);
        }




        /// <summary>
        /// Sends a plain request to Address with the shared cookies and returns the body text. No
        /// Method is set, so HttpWebRequest uses GET and sends no body.
        /// </summary>
        private string
            HTTPRaw(ref System.Net.CookieContainer cookies,
                System.Uri Address, string APage, string AToken)
        {

            HttpWebRequest req = WebRequest.Create(Address) as HttpWebRequest;
            req.CookieContainer = cookies;

            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            cookies.Add(Address, response.Cookies);

            new StreamReader(response.GetResponseStream());
            StreamReader readStream = new StreamReader(response.GetResponseStream());
            string str = readStream.ReadToEnd();
            return (str);
        }






        /// <summary>
        /// Posts an edit with section=new, so AText is added to APage as a new section instead of
        /// replacing the page; minor=1 marks it as a minor edit. AToken must be the edit token cut
        /// from the HTTPQuery reply.
        /// </summary>
        private string
            HTTPAddNewSection2ExistingPage(ref System.Net.CookieContainer cookies,
                System.Uri Address, string APage, string AText, string AToken, string UserName, string PassWord)
        {

            HttpWebRequest req = WebRequest.Create(Address) as HttpWebRequest;
            req.CookieContainer = cookies;
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";

            StringBuilder builder = new StringBuilder();
            builder.Append("action=" + System.Web.HttpUtility.UrlEncode("edit"));
            builder.Append("&title=" + System.Web.HttpUtility.UrlEncode(APage));
            builder.Append("&text=" + System.Web.HttpUtility.UrlEncode(AText));
            builder.Append("&section=" + System.Web.HttpUtility.UrlEncode("new"));
            builder.Append("&minor=" + System.Web.HttpUtility.UrlEncode("1"));
            builder.Append("&token=" + System.Web.HttpUtility.UrlEncode(AToken));
            builder.Append("&lgname=" + System.Web.HttpUtility.UrlEncode(UserName));
            builder.Append("&lgpassword=" + System.Web.HttpUtility.UrlEncode(PassWord));


            byte[] data = Encoding.UTF8.GetBytes(builder.ToString());
            req.ContentLength = data.Length;
            System.IO.Stream reqStream = req.GetRequestStream();
            reqStream.Write(data, 0, data.Length);

            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            cookies.Add(Address, response.Cookies);

            new StreamReader(response.GetResponseStream());
            StreamReader readStream = new StreamReader(response.GetResponseStream());
            string str = readStream.ReadToEnd();
            response.Close();
            return (str);
        }


        /// <summary>
        /// Same edit request as the section helper but with no section field, so AText becomes the
        /// whole text of APage.
        /// </summary>
        private string
            HTTPChangeExistingPage(ref System.Net.CookieContainer cookies,
                System.Uri Address, string APage, string AText, string AToken, string UserName, string PassWord)
        {

            HttpWebRequest req = WebRequest.Create(Address) as HttpWebRequest;
            req.CookieContainer = cookies;
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";

            StringBuilder builder = new StringBuilder();
            builder.Append("action=" + System.Web.HttpUtility.UrlEncode("edit"));
            builder.Append("&title=" + System.Web.HttpUtility.UrlEncode(APage));
            builder.Append("&text=" + System.Web.HttpUtility.UrlEncode(AText));
            builder.Append("&minor=" + System.Web.HttpUtility.UrlEncode("1"));
            builder.Append("&token=" + System.Web.HttpUtility.UrlEncode(AToken));
            builder.Append("&lgname=" + System.Web.HttpUtility.UrlEncode(UserName));
            builder.Append("&lgpassword=" + System.Web.HttpUtility.UrlEncode(PassWord));


            byte[] data = Encoding.UTF8.GetBytes(builder.ToString());
            req.ContentLength = data.Length;
            System.IO.Stream reqStream = req.GetRequestStream();
            reqStream.Write(data, 0, data.Length);

            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            cookies.Add(Address, response.Cookies);

            new StreamReader(response.GetResponseStream());
            StreamReader readStream = new StreamReader(response.GetResponseStream());
            string str = readStream.ReadToEnd();
            response.Close();
            return (str);
        }




        /// <summary>
        /// Logs in, fetches an edit token, then writes ASection to APage either as a new section or
        /// as the full page text, depending on AType. Any other AType value stops after the token
        /// query. The method returns nothing, so the caller only learns of problems through
        /// exceptions thrown by the HTTP helpers.
        /// </summary>
        public void
            WIKIModifyPage(string AURL, string APage, string ASection, string AUserName, string APassWord, WIKITypes AType)
        {

            string str = "";
            string str1 = "";
            string str2 = "";
            string str3 = "";

            string str4 = "";
            string str5 = "";
            int idx;


            //STEP 1 prepare web command
            Log("WIKI:" + AURL + ":" + APage + ":" + ASection);


            // A new container on each call means no session carries over between calls; every
            // modification logs in again.
            System.Net.CookieContainer cookies = new System.Net.CookieContainer();
            // The path is appended as is, so an AURL that ends in '/' gives a double slash before
            // api.php.
            System.Uri Address = new Uri(AURL + "/api.php");

            //STEP 2 login
            str3 = HTTPLogin(ref cookies, Address, AUserName, APassWord);
            // The token is taken from HTML-escaped output by fixed offsets. "token=&quot;" is 12
            // characters long, so the token starts 12 characters after the match. If the marker is
            // missing, IndexOf gives -1 and the slice starts at index 11, yielding unrelated text,
            // or an exception if the reply is too short.
            idx = str3.IndexOf("token=&quot;");
            str = str3.Substring(idx + 12, 32);


            // The second login sends the token from the first reply. Its own reply is sliced the
            // same way, and that token is what the query receives.
            str4 = HTTPLogin2(ref cookies, Address, str, AUserName, APassWord);
            idx = str4.IndexOf("token=&quot;");
            str1 = str4.Substring(idx + 12, 32);

            //STEP 3 query write token using main page
            str5 = HTTPQuery(ref cookies, Address, "Main_Page", str1);
            idx = str5.IndexOf("token=&quot;");
            // The edit token slice is 34 characters, two more than the 32-character login tokens
            // above, still starting 12 characters after the marker.
            str2 = str5.Substring(idx + 12, 34);


            switch (AType)
            {
                //STEP 4 add a new section to an existing wiki page or replace its text
                case WIKITypes.WIKI_ADD_SECTION:
                    // ASection is sent as the text of the edit, not as a section title.
                    str5 = HTTPAddNewSection2ExistingPage(ref cookies, Address, APage, ASection, str2, AUserName, APassWord);
                    break;
                case WIKITypes.WIKI_CHANGE_PAGE:
                    str5 = HTTPChangeExistingPage(ref cookies, Address, APage, ASection, str2, AUserName, APassWord);
                    break;
            }

        }


        /// <summary>
        /// Logs in through API.php5, then GETs the page at AURL/index.php/APage with the login
        /// cookies. It returns that body or RESIERR:PAGE_NOT_FOUND. Failures during the login steps
        /// throw instead of producing the marker.
        /// </summary>
        public string
            WIKIReadPage(string AURL, string APage, string AUserName, string APassWord)
        {

            string str = "";
            string str1 = "";
            string str2 = "";
            string str3 = "";
            string str4 = "";

            //STEP 1 prepare web command
            Log("WIKI:" + AURL);

            int idx;

            System.Net.CookieContainer cookies = new System.Net.CookieContainer();
            // The API address is used only for the two logins; AddressRaw is the page view whose
            // body is returned. APage goes into the path as given, and Uri escapes characters such
            // as spaces.
            System.Uri Address = new Uri(AURL + "/API.php5");
            System.Uri AddressRaw = new Uri(AURL + "/index.php/" + APage);

            //STEP 2 login
            str1 = HTTPLogin(ref cookies, Address, AUserName, APassWord);
            idx = str1.IndexOf("token=&quot;");
            str = str1.Substring(idx + 12, 32);
            str2 = HTTPLogin2(ref cookies, Address, str, AUserName, APassWord);
            idx = str2.IndexOf("token=&quot;");
            str3 = str2.Substring(idx + 12, 32);

            //STEP 3 read the page
            str4 = HTTPRead(ref cookies, AddressRaw);
            return (str4);

        }

        /// <summary>
        /// Logs in, then sends the parse action for APage to the API and returns that reply
        /// unchanged.
        /// </summary>
        public string
            WIKIParsePage(string AURL, string APage, string AUserName, string APassWord)
        {

            string str = "";
            string str1 = "";
            string str2 = "";
            string str3 = "";
            string str4 = "";

            //STEP 1 prepare web command
            Log("WIKI:" + AURL);

            int idx;


            System.Net.CookieContainer cookies = new System.Net.CookieContainer();
            System.Uri Address = new Uri(AURL + "/API.php");
            System.Uri AddressRaw = new Uri(AURL + "/index.php/" + APage);

            //STEP 2 login
            str2 = HTTPLogin(ref cookies, Address, AUserName, APassWord);
            idx = str2.IndexOf("token=&quot;");
            str = str2.Substring(idx + 12, 32);
            str3 = HTTPLogin2(ref cookies, Address, str, AUserName, APassWord);
            idx = str3.IndexOf("token=&quot;");
            str1 = str3.Substring(idx + 12, 32);

            //STEP 3 parse the page
            str4 = HTTPParse(ref cookies, Address, APage, str1);
            return (str4);

        }

        /// <summary>
        /// Logs in and returns the HTTPQueryWIKIPage reply for APage: revision content from the
        /// API, unlike WIKIReadPage, which returns the page view.
        /// </summary>
        public string
            WIKIQueryWIKIPage(string AURL, string APage, string AUserName, string APassWord)
        {

            string str = "";
            string str1 = "";
            string str2 = "";
            string str3 = "";
            string str4 = "";

            //STEP 1 prepare web command
            Log("WIKI:" + AURL);

            int idx;


            System.Net.CookieContainer cookies = new System.Net.CookieContainer();
            System.Uri Address = new Uri(AURL + "/API.php");
            System.Uri AddressRaw = new Uri(AURL + "/index.php/" + APage);

            //STEP 2 login
            str2 = HTTPLogin(ref cookies, Address, AUserName, APassWord);
            idx = str2.IndexOf("token=&quot;");
            str = str2.Substring(idx + 12, 32);
            str3 = HTTPLogin2(ref cookies, Address, str, AUserName, APassWord);
            idx = str3.IndexOf("token=&quot;");
            str1 = str3.Substring(idx + 12, 32);

            //STEP 3 query the page content
            str4 = HTTPQueryWIKIPage(ref cookies, Address, APage, str1);
            return (str4);

        }


        //*****************************************MAIL SENDEN************************************************

        private static string CmdSafe(string AValue)
        {
            // Filters a value before it goes into a cmd command line. Null becomes empty, and CR
            // and LF become spaces so the command stays on one line. The characters " & | < > ^ %
            // are dropped because cmd reads them as quote ends, separators, redirections, escapes
            // and variable markers. For example, "a<CR><LF>b & c" becomes "a  b  c".
            if (AValue == null)
                return "";
            string s = Regex.Replace(AValue, "[\\r\\n]", " ");
            return Regex.Replace(s, "[\"&|<>^%]", "");
        }

        /// <summary>
        /// Sends an alarm mail by running a batch file through cmd from the assembly's own folder.
        /// Each '|'-separated entry in AEmailList selects the script ALMERIA&lt;entry&gt;.bat, and
        /// every script is run in turn with the subject and text as its two arguments. An empty
        /// list falls back to ALMERIASendMail.bat. A null AEmailList throws at Trim.
        /// </summary>
        public void SendMail(string ABetreff, string AText, string AEmailList)
        {

            // Location is the full path of the running assembly. Its folder becomes cmd's working
            // directory, so the bare script names resolve there.
            string currentDir = Assembly.GetExecutingAssembly().Location;
            string parentDir = System.IO.Path.GetDirectoryName(currentDir);

            string dateiname = "cmd";
            ProcessStartInfo psi = new ProcessStartInfo();

            psi.FileName = dateiname;
            psi.WorkingDirectory = parentDir;

            // For example, "A|B" runs ALMERIAA.bat and then ALMERIAB.bat. An empty entry such as
            // the one in "A||B" runs ALMERIA.bat.
            string[] werte = AEmailList.Trim().Split('|');

            // Split always returns at least one element, so this branch depends only on AEmailList
            // != "". A list of only spaces is not empty, trims to "", and runs ALMERIA.bat once.
            // Only the whole list is trimmed, so spaces around an entry stay in the script name.
            if (werte.Length > 0 && AEmailList != "")
            {
                for (int i = 0; i < werte.Length; i++)
                {

                 //AN JE EINEN VERSCHICKEN

               psi.Arguments = "/C ALMERIA" + CmdSafe(werte[i]) + ".bat \"" + CmdSafe(ABetreff) +
                 "\" \"" + CmdSafe(AText) + "\"";

              // /C makes cmd run the command and then exit. For entry X, subject Hi and text Done,
              // the arguments read /C ALMERIAX.bat "Hi" "Done", and that exact string is logged.
              Log("Running EMAIL client:" +dateiname+ "," + psi.Arguments.ToString());


              psi.FileName = dateiname;
              psi.WorkingDirectory = parentDir;
              psi.ErrorDialog = false;
              psi.CreateNoWindow = true;
              // CreateNoWindow only takes effect when UseShellExecute is false, which also lets
              // cmd be started directly by its file name.
              psi.UseShellExecute = false;




              // Start returns the new process. The same psi object is reused, and its fields are
              // set again on each pass.
              Process process = Process.Start(psi);
              try
              {
                   // After 30 seconds WaitForExit returns false without throwing. Reading ExitCode
                   // of a process that is still running then throws InvalidOperationException, and
                   // the catch kills the process and logs the message.
                   process.WaitForExit(30000);  //30 sek time out
                  Log("EMAIL Exit code:" + process.ExitCode);

              }
              catch (Exception e)
              {
                  process.Kill();
                  Log("EMAIL Exception:" + e.Message);

              }

              //Den Präzessor der Email sendeumg ein wenig Zeit geben!

              System.Threading.Thread.Sleep(500);





                }

                // Returning here keeps the ALMERIASendMail.bat fallback below from also running
                // once the list has been handled.
                return;
            }


                // Fallback for an empty list: the fixed script ALMERIASendMail.bat receives the
                // same two quoted arguments.
                psi.Arguments = "/C ALMERIASendMail.bat \"" + CmdSafe(ABetreff) +
                    "\" \"" + CmdSafe(AText) + "\"";

                Log("Running EMAIL client:" + dateiname + "," + psi.Arguments.ToString());


                psi.FileName = dateiname;
                psi.WorkingDirectory = parentDir;
                psi.ErrorDialog = false;
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;




                Process process0 = Process.Start(psi);
                try
                {
                    // Same timeout handling as in the loop: a script still running after 30
                    // seconds is killed in the catch. No pause follows, since nothing else is
                    // sent.
                    process0.WaitForExit(30000);//30 sek time out
                    Log("EMAIL Exit code:" + process0.ExitCode);

                }
                catch (Exception e)
                {
                    process0.Kill();
                    Log("EMAIL Exception:" + e.Message);

                }

              


        }

    }
}
