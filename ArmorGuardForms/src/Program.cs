using System;
using System.Linq;
using System.Windows.Forms;
using ArmorGuard.Forms.app;
using Melverix;
using Newtonsoft.Json.Linq;

namespace ArmorGuard
{
    public static class Program
    {
        /// <summary>
        /// Signs in with the email and password given on the command line, starts the queue
        /// worker and runs the main window. Usage: ArmorGuard.exe EMAIL PASSWORD
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            string error = SignIn(args.ElementAtOrDefault(0) ?? "", args.ElementAtOrDefault(1) ?? "");
            if (error != null)
            {
                MessageBox.Show(error, "Sign in", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The worker starts before any window, so its loop runs on the thread pool.
            LvAPI lvApi = new LvAPI();
            lvApi.doTask(Global.getCurrentUserField("customer_id"), Global.getCurrentUserField("token"));
            Application.EnableVisualStyles();
            Application.Run(new AllFiles());
            lvApi.disconnectLabview();
        }

        /// <summary>
        /// Keeps the user's record in Global and returns null, or returns the portal's message.
        /// </summary>
        public static string SignIn(string email, string password)
        {
            string answer = Api.Login(email, password).Result;
            try
            {
                JObject response = JObject.Parse(answer);
                if ((string)response["status"] != "success")
                {
                    return (string)response["message"];
                }
                Global.CurrentUser = (JObject)response["data"][0];
                return null;
            }
            catch (Exception)
            {
                return answer;
            }
        }
    }
}
