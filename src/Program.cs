using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RapMan
{
    /// <summary>
    /// The start of the program, and the state that the windows share: the login, the account's
    /// files as the service sent them and as parsed, and the export settings.
    /// </summary>
    public static class Program
    {
        public static bool IsLoggedIn = false;
        public static Account CurrentSession;
        public static string RawList = String.Empty;
        public static List<HostedFile> RapidFiles = new List<HostedFile>();

        public static bool isHTML = false;
        public static string strExportTemplate = "%FILENAME% (%SIZE%)" + Environment.NewLine + "%URL%";

        [STAThread]
        static void Main()
        {
            Application.Run(new RapMan());
        }

        /// <summary>
        /// One file of the account, with the fields of the service's file list.
        /// </summary>
        public class HostedFile
        {
            public string fileid, filename, previewcode, filestatusid, downloads, sizekb, folders, lastdownload, killcode;
        }

        /// <summary>
        /// The account details that the service gives at login.
        /// </summary>
        public class Account
        {
            public string AccountID, Login, ExpirationDate, TrafficLeft, RapidPoints, ServerTime, UsedStorage, TrafficShareLeft, Files;
        }
    }
}
