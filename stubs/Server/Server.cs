// Stand-in for the portal and the storage server that Melverix.Api calls, which can't be had: one
// small HTTP server on 127.0.0.1 that answers only those endpoints. Sign-in is a plain stand-in
// that checks accounts.json beside this file. Usage: mono Server.exe PORT [DATA_FOLDER]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>
    /// Requests are served one at a time on Main's thread. An exception while answering is printed
    /// and, when a reply can still be sent, answered with a 500 JSON error. Tokens and OTPs live
    /// only in memory, so a restart drops them. Each login maps a fresh token to the account's
    /// customer_id and issues a new six-digit OTP, which is also appended to otp.log. The endpoints
    /// in the first switch answer without a token. The others need a Bearer token, and all but
    /// upload also need an existing record. A record is a_record.zip, holding the uploaded bytes,
    /// plus a_record.json, holding the form fields with customer_id and synced added. syncData
    /// returns the records whose customer_id, or whose comma-separated users list, matches the
    /// customer_id asked for.
    /// </summary>
    public static class Program
    {
        private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> otps = new Dictionary<string, string>();
        private static readonly Random random = new Random();
        private static JArray accounts;
        private static string dataFolder;

        public static void Main(string[] args)
        {
            dataFolder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "storage-server-" + args[0]);
            Directory.CreateDirectory(dataFolder);
            accounts = JArray.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.json")));
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:" + args[0] + "/, data in " + dataFolder);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    try
                    {
                        Send(context, 500, Error(ex.Message));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string endpoint = request.Url.Segments.Last();
            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery);
            byte[] upload = null;
            NameValueCollection form = request.HttpMethod == "POST" ? ReadForm(request, out upload) : request.QueryString;
            string customer = tokens.TryGetValue(request.Headers["Authorization"]?.Replace("Bearer ", "") ?? "", out string id) ? id : null;
            switch (endpoint)
            {
                case "login":
                    JObject account = Account("email", form["email"]);
                    if (account == null || (string)account["password"] != form["password"])
                    {
                        Send(context, 200, Error("Invalid email or password."));
                        return;
                    }
                    string token = Guid.NewGuid().ToString("N");
                    tokens[token] = (string)account["customer_id"];
                    IssueOtp(form["email"]);
                    var user = new JObject(account.Properties().Where(p => p.Name != "password")) { ["token"] = token };
                    Send(context, 200, Success(new JArray(user), "Signed in."));
                    return;
                case "otp-verify":
                    bool verified = otps.TryGetValue(form["email"] ?? "", out string otp) && otp == form["otp"];
                    Send(context, 200, verified ? Success(new JArray(), "OTP verified.") : Error("Invalid OTP."));
                    return;
                case "resend-otp":
                    IssueOtp(form["email"]);
                    Send(context, 200, Success(new JArray(), "OTP sent."));
                    return;
                case "add-new-contact":
                    Send(context, 200, Success(new JArray(AddContact(form)), "Contact added."));
                    return;
                case "fileShareEmailNotify":
                    File.AppendAllText(Path.Combine(dataFolder, "notifications.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " sender " + form["sender_id"] + " receiver " + form["receiver_id"] + Environment.NewLine);
                    Send(context, 200, Success(new JArray(), "Notification sent."));
                    return;
                case "syncData":
                    var records = Directory.GetFiles(dataFolder, "*.json").Where(f => Path.GetFileName(f) != "contacts.json").Select(f => JObject.Parse(File.ReadAllText(f)))
                        .Where(r => (string)r["customer_id"] == form["customer_id"] || ((string)r["users"] ?? "").Split(',').Contains(form["customer_id"]));
                    Send(context, 200, Success(new JArray(records), ""));
                    return;
                case "postSyncStatus":
                    var synced = new JArray();
                    foreach (string aRecord in (form["a_records"] ?? "").Split(',').Where(a => a != "" && File.Exists(RecordPath(a, ".json"))))
                    {
                        JObject record = JObject.Parse(File.ReadAllText(RecordPath(aRecord, ".json")));
                        if ((string)record["customer_id"] == form["customer_id"])
                        {
                            record["synced"] = 1;
                            File.WriteAllText(RecordPath(aRecord, ".json"), record.ToString());
                            synced.Add(aRecord);
                        }
                    }
                    Send(context, 200, Success(synced, "Sync status saved."));
                    return;
            }
            if (customer == null)
            {
                Send(context, 401, Error("Unauthorized."));
                return;
            }
            string zipPath = RecordPath(form["a_record"], ".zip");
            if (endpoint != "upload" && !File.Exists(zipPath))
            {
                Send(context, 404, Error("No such record."));
                return;
            }
            switch (endpoint)
            {
                case "upload":
                    var kept = new JObject { ["customer_id"] = customer, ["synced"] = 0 };
                    foreach (string key in form.AllKeys)
                    {
                        kept[key] = form[key];
                    }
                    File.WriteAllBytes(zipPath, upload);
                    File.WriteAllText(RecordPath(form["a_record"], ".json"), kept.ToString());
                    Send(context, 200, Success(new JArray(form["a_record"]), "File uploaded."));
                    return;
                case "download":
                    Send(context, 200, File.ReadAllBytes(zipPath), "application/zip");
                    return;
                case "download_data":
                    JObject data = JObject.Parse(File.ReadAllText(RecordPath(form["a_record"], ".json")));
                    Send(context, 200, new JObject { ["status"] = "success", ["data"] = data }.ToString());
                    return;
                case "downloadSubBlock":
                    using (ZipArchive zip = ZipFile.OpenRead(zipPath))
                    using (var block = new MemoryStream())
                    {
                        ZipArchiveEntry entry = zip.GetEntry(form["subblock_name"] ?? "");
                        if (entry == null)
                        {
                            Send(context, 404, Error("No such sub-block."));
                            return;
                        }
                        entry.Open().CopyTo(block);
                        Send(context, 200, block.ToArray(), "application/octet-stream");
                    }
                    return;
                case "deleteFile":
                    File.Delete(zipPath);
                    File.Delete(RecordPath(form["a_record"], ".json"));
                    Send(context, 200, Success(new JArray(form["a_record"]), "File deleted."));
                    return;
            }
            Send(context, 404, Error("Unknown endpoint."));
        }

        private static JObject Account(string field, string value)
        {
            return accounts.OfType<JObject>().FirstOrDefault(a => (string)a[field] == value);
        }

        /// <summary>
        /// A contact that is an account keeps its customer_id; any other gets the next id from
        /// 1000 on. Contacts are kept in contacts.json in the data folder.
        /// </summary>
        private static JObject AddContact(NameValueCollection form)
        {
            string path = Path.Combine(dataFolder, "contacts.json");
            JArray contacts = File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray();
            JObject contact = contacts.OfType<JObject>().FirstOrDefault(c => (string)c["email"] == form["email"]);
            if (contact == null)
            {
                JObject account = Account("email", form["email"]);
                contact = new JObject
                {
                    ["contact_id"] = account != null ? (int)account["customer_id"] : 1000 + contacts.Count,
                    ["firstname"] = form["firstname"],
                    ["lastname"] = form["lastname"],
                    ["email"] = form["email"],
                    ["request_by"] = form["request_by"]
                };
                contacts.Add(contact);
                File.WriteAllText(path, contacts.ToString());
            }
            return contact;
        }

        private static void IssueOtp(string email)
        {
            otps[email ?? ""] = random.Next(100000, 1000000).ToString();
            File.AppendAllText(Path.Combine(dataFolder, "otp.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + email + " " + otps[email ?? ""] + Environment.NewLine);
        }

        /// <summary>A kept record's file; a name that is not a plain file name is refused.</summary>
        private static string RecordPath(string aRecord, string extension)
        {
            if (string.IsNullOrEmpty(aRecord) || Path.GetFileName(aRecord) != aRecord)
            {
                throw new ArgumentException("Bad a_record.");
            }
            return Path.Combine(dataFolder, aRecord + extension);
        }

        /// <summary>Reads a url-encoded or multipart form; a multipart file part goes to upload.</summary>
        private static NameValueCollection ReadForm(HttpListenerRequest request, out byte[] upload)
        {
            upload = null;
            if (!(request.ContentType ?? "").StartsWith("multipart/form-data"))
            {
                return HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
            }
            var content = new StreamContent(request.InputStream);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse(request.ContentType);
            var form = new NameValueCollection();
            foreach (HttpContent part in content.ReadAsMultipartAsync().Result.Contents)
            {
                ContentDispositionHeaderValue disposition = part.Headers.ContentDisposition;
                if (disposition.FileName != null)
                {
                    upload = part.ReadAsByteArrayAsync().Result;
                }
                else
                {
                    form[disposition.Name.Trim('"')] = part.ReadAsStringAsync().Result;
                }
            }
            return form;
        }

        private static string Success(JArray data, string message)
        {
            return new JObject { ["status"] = "success", ["data"] = data, ["message"] = message }.ToString();
        }

        private static string Error(string message)
        {
            return new JObject { ["status"] = "error", ["data"] = new JArray(), ["message"] = message }.ToString();
        }

        private static void Send(HttpListenerContext context, int status, string json)
        {
            Send(context, status, Encoding.UTF8.GetBytes(json), "application/json");
        }

        private static void Send(HttpListenerContext context, int status, byte[] body, string contentType)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
