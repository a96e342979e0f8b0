/*
 * Wraps the client's HTTP calls to two remote APIs: account, OTP, notification and contact
 * requests go as form posts to the website base address, while sync, upload, download and delete
 * go to the primary-server base address. Each public method builds its fields, sends one request
 * and returns the response body as a string, or an error message in its place, so callers must
 * read the returned text to tell success from failure. Uploads and downloads also write percentage
 * progress into the file queue through the shared database object, keyed by the queue id the
 * caller passes. The shared HttpClient keeps whatever Bearer token was last set on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CybeRo.Models;
using Newtonsoft.Json;

namespace Melverix
{
    /// <summary>
    /// Holds a reply's status, a data array and a message as settable properties.
    /// </summary>
    public class ResponseModel
    {
        public string status { get; set; }
        public Array data { get; set; }
        public string message { get; set; }

    }
    public class Api
    {
        /// <summary>
        /// Each base address is read once, when the class is first used, so changing the variable
        /// or config later has no effect until the process restarts; endpoint names are appended
        /// directly, so the value must end with a slash.
        /// </summary>
        private static readonly string baseEndPointWebsite = Setting("baseEndPointWebsite", "https://www.portal-site.example/armorguard-api/public/api/");
        private static readonly string baseEndPointPrimaryServer = Setting("baseEndPointPrimaryServer", "http://ps.storage-host.example/apiv1/public/api/");

        /// <summary>
        /// A base address from the environment, else from the exe's appSettings, else the default.
        /// </summary>
        private static string Setting(string name, string defaultValue)
        {
            // The environment variable wins over appSettings, and an empty variable still counts
            // as set because ?? only skips null.
            return Environment.GetEnvironmentVariable(name) ?? System.Configuration.ConfigurationManager.AppSettings[name] ?? defaultValue;
        }

        /// <summary>
        /// One client is shared by every method except the two download methods and getData, which
        /// create their own so their Bearer header stays off this one.
        /// </summary>
        private static HttpClient client = new HttpClient();
        /// <summary>
        /// Used here only to write upload and download progress into the file queue.
        /// </summary>
        private static CybeRo.Database db = new CybeRo.Database();
        private static Logger logger = new Logger();

        /// <summary>
        /// Posts the credentials as form fields and returns the raw body whatever the HTTP status,
        /// so a rejection reply comes back the same way as a success; a network or other exception
        /// returns its message instead.
        /// </summary>
        public async static Task<string> Login(string Email, string Password)
        {
            try
            {
                var inputData = new Dictionary<string, string>
                {
                    { "email", Email },
                    { "password", Password },
                    { "request", "Win App" }

                };

                var input = new FormUrlEncodedContent(inputData);
                HttpResponseMessage response = await client.PostAsync(baseEndPointWebsite + "login", input);
                var content = response.Content;
                var data = await content.ReadAsStringAsync();

                if (data != null)
                    return data;

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Asks the website to notify the receiver of a share from the sender; like Login, the body
        /// is returned regardless of status.
        /// </summary>
        public async static Task<string> FileShareNotification(string sender_id, string receiver_id)
        {
            try
            {
                var inputData = new Dictionary<string, string>
                {
                    { "sender_id", sender_id },
                    { "receiver_id", receiver_id },
                    { "request", "Win App" }

                };

                var input = new FormUrlEncodedContent(inputData);
                HttpResponseMessage response = await client.PostAsync(baseEndPointWebsite + "fileShareEmailNotify", input);
                var content = response.Content;
                var data = await content.ReadAsStringAsync();

                if (data != null)
                    return data;

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Submits the one-time code for the account named by email and returns the reply body
        /// unparsed for the caller to interpret.
        /// </summary>
        public async static Task<string> TwoStepVerification(string email, string OTP)
        {
            try
            {
                var inputData = new Dictionary<string, string>
                {
                    { "email", email },
                    { "otp", OTP },
                    { "request", "Win App" }

                };

                var input = new FormUrlEncodedContent(inputData);
                HttpResponseMessage response = await client.PostAsync(baseEndPointWebsite + "otp-verify", input);
                var content = response.Content;
                var data = await content.ReadAsStringAsync() ;

                if (data != null)
                    return data;

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Unlike the other posts, the body is discarded: a success status returns an empty string,
        /// any other status returns text naming it, and an exception returns its message.
        /// </summary>
        public async static Task<string> ResendOtp(string email)
        {
            try
            {
                var inputData = new Dictionary<string, string>
                {
                    { "email", email },
                    { "request", "Win App" }

                };

                var input = new FormUrlEncodedContent(inputData);
                HttpResponseMessage response = await client.PostAsync(baseEndPointWebsite + "resend-otp", input);
                if (!response.IsSuccessStatusCode)
                    return $"Failed to resend OTP. Status code: {response.StatusCode}";

            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return string.Empty;
        }

        /// <summary>
        /// Sends the contact's names, email and token together with the requesting user; the reply
        /// is also echoed to the console before being returned.
        /// </summary>
        public async static Task<string> AddNewContact(Contact contact, string requestBy)
        {
            try
            {
                var inputData = new Dictionary<string, string>
                {
                    { "firstname", contact.Firstname },
                    { "lastname", contact.Lastname },
                    { "email", contact.Email},
                    { "token", contact.Token },
                    { "request_by", requestBy },
                    { "request", "Win App" }

                };

                var input = new FormUrlEncodedContent(inputData);
                HttpResponseMessage response = await client.PostAsync(baseEndPointWebsite + "add-new-contact", input);
                var content = response.Content;
                var data = await content.ReadAsStringAsync();
                Console.WriteLine(data);

                if (data != null)
                    return data;

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        /// <summary>
        /// Sync calls go to the primary server and, unlike the website calls, carry no request
        /// field naming the client type.
        /// </summary>
        public async static Task<string> getSyncData(string customer_id)
        {
            try
            {
                var inputData = new Dictionary<string, string>
                {
                    { "customer_id", customer_id },
                };

                var input = new FormUrlEncodedContent(inputData);
                HttpResponseMessage response = await client.PostAsync(baseEndPointPrimaryServer + "syncData", input);
                var content = response.Content;
                var data = await content.ReadAsStringAsync();

                if (data != null)
                    return data;

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Sends the a_records string for the customer as a single form field, in whatever format
        /// the caller built it.
        /// </summary>
        public async static Task<string> postSyncStatus(string a_Records, string customer_id)
        {
            try
            {
                var inputData = new Dictionary<string, string>
                {
                    { "customer_id", customer_id },
                    { "a_records", a_Records },
                
                };

                var input = new FormUrlEncodedContent(inputData);
                HttpResponseMessage response = await client.PostAsync(baseEndPointPrimaryServer + "postSyncStatus", input);
                var content = response.Content;
                var data = await content.ReadAsStringAsync();

                if (data != null)
                    return data;

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Unlike the shared-client methods, only a success status returns the body; other statuses
        /// and exceptions come back as descriptive text, which is also a string, so callers tell
        /// them apart only by content.
        /// </summary>
        private async static Task<string> getData(string url, string sessionToken)
        {
            using (var httpClient = new HttpClient())
            {
                try
                {
                    // Setting the token on this short-lived client leaves the shared client's
                    // headers untouched.
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", sessionToken);
            
                    // Send a GET request to the provided URL
                    HttpResponseMessage response = await httpClient.GetAsync(url);

                    // Check if the request was successful
                    if (response.IsSuccessStatusCode)
                    {
                        // Read the response content
                        string responseBody = await response.Content.ReadAsStringAsync();
               
                        return responseBody;
                    }
                    else
                    {
                        Console.WriteLine($"Failed to fetch data. Status code: {response.StatusCode}");
                        return $"Failed to fetch data. Status code: {response.StatusCode}";
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("An error occurred: " + ex.Message);
                    return "An error occurred: " + ex.Message;
                }
            }
        }

        /// <summary>
        /// Fetches the record's data reply first, then streams the zip into the temp folder, and on
        /// a successful download returns that earlier reply text, even when it was itself an error
        /// string.
        /// </summary>
        public async static Task<string> decodeFile(string a_record, string block_size, int queuefile_id, string sessionToken)
        {
            // a_record and block_size are concatenated into the query without escaping, so they
            // must already be URL-safe.
            string url_file = baseEndPointPrimaryServer + "download?a_record=" + a_record + "&block_size=" + block_size;
            string url_data = baseEndPointPrimaryServer + "download_data?a_record=" + a_record + "&block_size=" + block_size;

            string savePath = Path.GetTempPath() + a_record + ".zip";
            Console.WriteLine("Decode Api called ... Temp path > "+ savePath);
            string fileData = await getData(url_data, sessionToken);
            logger.WriteLog("Download API Response: " + fileData);
            using (var httpClient = new HttpClient())
            {
                try
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", sessionToken);

                    // The checked path replaces the plain one built above; a name that resolves
                    // outside the temp folder throws here and is caught below, returning an error
                    // message.
                    savePath = ResolveTempFilePath(a_record + ".zip");
             
                    // Send a GET request to the specified URL
                    using (HttpResponseMessage response = await httpClient.GetAsync(url_file, HttpCompletionOption.ResponseHeadersRead))
                    {
                        // Only the file download's status decides success; a failure here discards
                        // fileData.
                        if (response.IsSuccessStatusCode)
                        {
                            // Get the Stream from the HttpResponseMessage's Content
                            using (Stream contentStream = await response.Content.ReadAsStreamAsync())
                            {
                                // Get total file size for progress calculation
                                long totalBytes = response.Content.Headers.ContentLength ?? -1;

                                // Open a FileStream to write the downloaded content
                                using (FileStream fileStream = new FileStream(savePath, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 8192, useAsync: true))
                                {
                                    byte[] buffer = new byte[8192];
                                    int bytesRead;
                                    long totalRead = 0;

                                    // One queue update is written per read, so a 1 MiB file causes
                                    // at least 128 updates of 8192 bytes, more when reads return
                                    // partial chunks; e.g. 4096 of 8192 bytes read gives 50.
                                    while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                                    {
                                        await fileStream.WriteAsync(buffer, 0, bytesRead);
                                        totalRead += bytesRead;

                                        // Calculate progress percentage
                                        int progressPercentage = totalBytes > 0 ? (int)((totalRead * 100) / totalBytes) : 0;

                                        // Record the progress in the file queue
                                        db.UpdateFileInQueue(queuefile_id, "Downloading", progressPercentage);
                                    }
                                }
                            }

                            // The downloaded zip is left at savePath for the caller to use.
                            return fileData;
                        }
                        else
                        {
                            return $"Failed to download file. Status code: {response.StatusCode}";
                        }
                    }
                }
                catch (Exception ex)
                {
                    return "An error occurred: " + ex.Message;
                }
            }
           
        }


        /// <summary>
        /// Uploads a zip with its record fields as multipart form data while a background task
        /// polls the stream position to report upload progress.
        /// </summary>
        public async static Task<string> encodeFile(psFile file, string sessionToken)
        {
            try
            {
                Console.WriteLine("Encode Api called");

                // Setting the authorization header for the HTTP client
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", sessionToken);

                // Creating a MultipartFormDataContent instance for sending form data
                MultipartFormDataContent formData = new MultipartFormDataContent();

                // Adding various parameters as StringContent to the form data
                formData.Add(new StringContent(file.a_record), "a_record");
                // StringContent rejects null, so any unset psFile field throws and the method
                // returns that exception message.
                formData.Add(new StringContent(file.brecords), "brecords");
                formData.Add(new StringContent(file.b_z_records), "b_z_records");
                formData.Add(new StringContent(file.filename), "filename");
                formData.Add(new StringContent(file.time_client), "time_client");
                formData.Add(new StringContent(file.time_server), "time_server");
                formData.Add(new StringContent(file.key_A), "key_A");
                formData.Add(new StringContent(file.shared), "shared");
                formData.Add(new StringContent(file.Parent_a_record), "Parent_a_record");
                formData.Add(new StringContent(file.file_info), "file_info");
                formData.Add(new StringContent(file.File_size), "File_size");
                formData.Add(new StringContent(file.Url), "Url");
                formData.Add(new StringContent(file.block_size), "block_size");
                formData.Add(new StringContent(file.users), "users");

                // Adding file content to the form data
                string filePath = file.file_path;

                Console.WriteLine(filePath);
                // Opening with read-write sharing lets other handles keep the file open; the
                // stream is closed when formData is disposed below.
                FileStream fileToUpload = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamContent fileStreamContent = new StreamContent(fileToUpload);
                fileStreamContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/zip");
                formData.Add(fileStreamContent, "userfile", file.a_record + ".zip");

                // keepTracking is captured into the closure shared with the lambda, so passing it
                // by ref lets the finally block below end the tracker's loop.
                bool keepTracking = true;
                HttpResponseMessage response;
                // The tracking task is started without being awaited and runs alongside the post.
                Task.Run(() => {
                    progressTracker(file.filequeue_id, fileToUpload, ref keepTracking);
                });


                // Sending the HTTP POST request to the specified endpoint
                try
                {
                    response = await client.PostAsync(baseEndPointPrimaryServer + "upload", formData);
                }
                finally
                {
                    // Cleared in finally so the tracker loop ends even when the post throws.
                    keepTracking = false;
                    formData.Dispose();
                }

                // Reading the response content as string
                var content = response.Content;
                var data = await content.ReadAsStringAsync();

                Console.WriteLine("Encode Api response: " + data);

                // Returning the response data if not null
                if (data != null)
                    return data;

                return string.Empty;
            }
            catch (Exception ex)
            {
                // Returning the exception message if an error occurs
                return ex.Message;
            }
        }

        /// <summary>
        /// Resolves the name under the temp folder and throws when the result lies outside it or is
        /// the folder itself, e.g. a name beginning with a parent-folder step or an empty name.
        /// </summary>
        private static string ResolveTempFilePath(string fileName)
        {
            string tempFolder = Path.GetFullPath(Path.GetTempPath());
            // The trailing separator keeps the prefix test from accepting a sibling folder whose
            // name merely starts with the temp folder's name.
            if (!tempFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                tempFolder += Path.DirectorySeparatorChar;

            string fullPath = Path.GetFullPath(Path.Combine(tempFolder, fileName));
            if (!fullPath.StartsWith(tempFolder, StringComparison.OrdinalIgnoreCase) || fullPath.Length == tempFolder.Length)
                throw new IOException("File name resolves outside the temporary folder: " + fileName);

            return fullPath;
        }

        /// <summary>
        /// Samples the upload stream's position every 100 ms and writes a queue update only when
        /// the rounded percentage changes; e.g. position 512 of 2048 gives 25, and repeats of 25
        /// are skipped.
        /// </summary>
        private static void progressTracker(int filequeue_id, FileStream streamToTrack, ref bool keepTracking)
        {
            int percentageOld = -1;

            while (keepTracking)
            {
                int percentage = (int)Math.Round(100 * ((double)streamToTrack.Position / streamToTrack.Length));
                if(percentage != percentageOld)
                {
                    Console.WriteLine(percentage.ToString() + "%");
                    db.UpdateFileInQueue(filequeue_id, "Uploading", percentage);
                }

                percentageOld = percentage;
                System.Threading.Thread.Sleep(100);
            }

        }
        /// <summary>
        /// Asks the primary server to delete the record's stored file for the given block size,
        /// setting the token on the shared client, where it stays for later calls.
        /// </summary>
        public async static Task<string> deleteFileFromPS(string aRecord, string block_size, string sessionToken)
        {
            try
            {
                Console.WriteLine("Delete file Api called");

                // Setting the authorization header for the HTTP client
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", sessionToken);

                // Creating a MultipartFormDataContent instance for sending form data
                MultipartFormDataContent formData = new MultipartFormDataContent();

                // Adding various parameters as StringContent to the form data
                formData.Add(new StringContent(aRecord), "a_record");
                formData.Add(new StringContent(block_size), "block_size");

                // Sending the HTTP POST request to the specified endpoint
                HttpResponseMessage response = await client.PostAsync(baseEndPointPrimaryServer + "deleteFile", formData);

                // Reading the response content as string
                var content = response.Content;
                var data = await content.ReadAsStringAsync();

                Console.WriteLine("Delete File Api response: " + data);

                // Returning the response data if not null
                if (data != null)
                    return data;

                return string.Empty;
            }
            catch (Exception ex)
            {
                // Returning the exception message if an error occurs
                return ex.Message;
            }
        }

        /// <summary>
        /// Streams a sub-block into the temp folder under its own name, printing progress instead
        /// of updating the queue, and returns an empty string on success.
        /// </summary>
        public async static Task<string> downloadSubBlock(string a_record, string block_size, string subblock_name, string sessionToken)
        {
            Console.WriteLine("block_size: " + block_size);
            Console.WriteLine("block_name: " + subblock_name);
            // The three values go into the query without escaping, so they must already be
            // URL-safe.
            string url_file = baseEndPointPrimaryServer + "downloadSubBlock?a_record=" + a_record + "&block_size=" + block_size + "&subblock_name=" + subblock_name;

            string savePath = Path.GetTempPath() + subblock_name;

            using (var httpClient = new HttpClient())
            {
                try
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", sessionToken);

                    // The sub-block name is checked so it cannot place the file outside the temp
                    // folder; a rejected name is caught below and returned as an error message.
                    savePath = ResolveTempFilePath(subblock_name);

                    // Send a GET request to the specified URL
                    using (HttpResponseMessage response = await httpClient.GetAsync(url_file, HttpCompletionOption.ResponseHeadersRead))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            // Get the Stream from the HttpResponseMessage's Content
                            using (Stream contentStream = await response.Content.ReadAsStreamAsync())
                            {
                                // Get total file size for progress calculation
                                long totalBytes = response.Content.Headers.ContentLength ?? -1;

                                // Open a FileStream to write the downloaded content
                                using (FileStream fileStream = new FileStream(savePath, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 8192, useAsync: true))
                                {
                                    byte[] buffer = new byte[8192];
                                    int bytesRead;
                                    long totalRead = 0;

                                    while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                                    {
                                        await fileStream.WriteAsync(buffer, 0, bytesRead);
                                        totalRead += bytesRead;

                                        // Calculate progress percentage
                                        int progressPercentage = totalBytes > 0 ? (int)((totalRead * 100) / totalBytes) : 0;
                                        Console.WriteLine("SubBlock Download Progress: " + progressPercentage.ToString());
                                    }
                                }
                            }

                            return "";
                        }
                        else
                        {
                            return $"Failed to download file. Status code: {response.StatusCode}";
                        }
                    }
                }
                catch (Exception ex)
                {
                    return "An error occurred: " + ex.Message;
                }
            }
        }

    }
}
