using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Net;
using System.Reflection;
using System.Text;

namespace RapMan
{
    /// <summary>
    /// The calls to the file-hosting service and to IMDB's title search. Their addresses are the
    /// settings ServiceUrl and ImdbUrl in App.config. The service answers plain text; a refusal
    /// starts with "ERROR: " and the service's message.
    /// </summary>
    public static class RapidTools
    {
        private static string login, password;

        /// <summary>
        /// Posts one request to the service, with the account's login and password.
        /// </summary>
        private static string Ask(string sub, params string[] pairs)
        {
            NameValueCollection values = new NameValueCollection();
            values["login"] = login;
            values["password"] = password;
            for (int i = 0; i < pairs.Length; i += 2) values[pairs[i]] = pairs[i + 1];

            using (WebClient wc = new WebClient())
                return Encoding.UTF8.GetString(wc.UploadValues(ConfigurationManager.AppSettings["ServiceUrl"] + sub, values));
        }

        /// <summary>
        /// Logs in and returns the account details. A refusal throws with the service's message.
        /// </summary>
        public static Program.Account Login(string user, string pass)
        {
            login = user;
            password = pass;
            string answer = Ask("account");
            if (answer.StartsWith("ERROR: ")) throw new Exception(answer.Substring(7).Trim());

            // One "Field=value" line per account field.
            Program.Account account = new Program.Account();
            foreach (string line in answer.Split('\n'))
            {
                int eq = line.IndexOf('=');
                FieldInfo field = eq > 0 ? typeof(Program.Account).GetField(line.Substring(0, eq)) : null;
                if (field != null) field.SetValue(account, line.Substring(eq + 1).Trim());
            }
            return account;
        }

        /// <summary>
        /// Fetches the account's file list into Program.RawList.
        /// </summary>
        public static void Refresh()
        {
            Program.RawList = Ask("listfiles");
        }

        /// <summary>
        /// Deletes one file at the service, then fetches the list again. Returns false when the
        /// service refuses, as it does for a wrong kill code.
        /// </summary>
        public static bool DeleteFile(string fileid, string killcode)
        {
            bool deleted = !Ask("deletefile", "fileid", fileid, "killcode", killcode).StartsWith("ERROR: ");
            Refresh();
            return deleted;
        }

        /// <summary>
        /// Searches IMDB's titles for name. Returns the first hit's title-page URL and sets title
        /// to its title and year; both are empty when nothing matches. The search answers one
        /// hit per line: id, title and year, separated by tabs.
        /// </summary>
        public static string GetIMDB(string name, out string title)
        {
            string imdb = ConfigurationManager.AppSettings["ImdbUrl"];
            using (WebClient wc = new WebClient())
            {
                wc.Encoding = Encoding.UTF8;
                string[] hit = wc.DownloadString(imdb + "find?q=" + Uri.EscapeDataString(name)).Split('\n')[0].Split('\t');
                if (hit.Length < 3)
                {
                    title = String.Empty;
                    return String.Empty;
                }
                title = hit[1] + " (" + hit[2].Trim() + ")";
                return imdb + "title/" + hit[0] + "/";
            }
        }
    }
}
