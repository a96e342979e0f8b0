/*
 * Exercises the client API against a local storage server. It covers sign-in with good and bad
 * passwords, one-time codes read back from the server's otp.log, and contact creation. It also
 * runs a full sync cycle: a temporary file is encoded through LabVIEWExports, registered, marked
 * synced, downloaded by sub-block and deleted. Sign-in goes through QueueWorkerTests.SignIn, whose
 * JSON keeps the user under data[0], including the token that later calls pass on. Two smaller
 * checks cover email validation and, through reflection, how LvAPI turns a block-length mode and
 * value into a byte.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CybeRo.Models;
using InteropAssembly;
using Melverix;
using Newtonsoft.Json.Linq;
using Xunit;
using File = System.IO.File;

namespace Tests
{
    public class ApiTests
    {
        [Fact]
        public void LoginAnswersTheUserOrAnError()
        {
            JObject user = (JObject)QueueWorkerTests.SignIn()["data"][0];
            // Projects the three fields in a fixed order, so one Equal compares id, first name and
            // email at once.
            Assert.Equal(new[] { "1", "Jane", "jane.doe@example.com" }, new[] { "customer_id", "firstname", "email" }.Select(field => (string)user[field]));
            Assert.NotEmpty((string)user["token"]);

            JObject wrong = QueueWorkerTests.SignIn(password: "wrong");
            Assert.Equal("error", (string)wrong["status"]);
            Assert.Equal("Invalid email or password.", (string)wrong["message"]);
        }

        [Fact]
        public void OtpVerifyAndResend()
        {
            QueueWorkerTests.SignIn("john.roe@example.com", "vault-pass-2");
            // Takes the last otp.log line that mentions this email, then that line's last
            // space-separated word, so each call sees the newest code; it is a delegate because
            // the log grows after the resend.
            Func<string> lastOtp = () => StorageServer.Read("otp.log").Trim().Split('\n').Last(line => line.Contains("john.roe@example.com")).Split(' ').Last();
            string first = lastOtp();
            Assert.Equal("success", (string)JObject.Parse(Api.TwoStepVerification("john.roe@example.com", first).Result)["status"]);

            Assert.Equal("", Api.ResendOtp("john.roe@example.com").Result);
            string second = lastOtp();
            // A resend must void the first code; if the resent code equals the first, "0" is sent
            // instead so the call still carries a code other than the current one.
            Assert.Equal("error", (string)JObject.Parse(Api.TwoStepVerification("john.roe@example.com", second == first ? "0" : first).Result)["status"]);
            Assert.Equal("success", (string)JObject.Parse(Api.TwoStepVerification("john.roe@example.com", second).Result)["status"]);
        }

        [Fact]
        public void AddNewContactAnswersItsId()
        {
            StorageServer.Start();
            // An email already known to the server gets its existing id 2 back; a fresh random
            // email gets a new id of at least 1000, and adding it twice answers the same id.
            JToken account = JObject.Parse(Api.AddNewContact(new Contact(0, "John", "Roe", "john.roe@example.com", 0, "t", ""), "1").Result)["data"][0];
            Assert.Equal(2, (int)account["contact_id"]);
            string email = Guid.NewGuid().ToString("N") + "@example.com";
            JToken other = JObject.Parse(Api.AddNewContact(new Contact(0, "Ann", "Lee", email, 0, "t", ""), "1").Result)["data"][0];
            Assert.True((int)other["contact_id"] >= 1000);
            Assert.Equal((int)other["contact_id"], (int)JObject.Parse(Api.AddNewContact(new Contact(0, "Ann", "Lee", email, 0, "t", ""), "1").Result)["data"][0]["contact_id"]);
        }

        [Fact]
        public void SyncSubBlockDownloadAndDelete()
        {
            string token = (string)QueueWorkerTests.SignIn()["data"][0]["token"];
            string source = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            // 3000 bytes counting 0 to 255 over and over, so any 1024-byte slice has a content
            // that can be checked.
            byte[] bytes = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(source, bytes);
            LabVIEWExports.dotnet_Input_stop(1, new[] { source }, 0, 0, out short status, out string aRecord, out string[] records, out int blockSize, out string reportUrl);
            // The engine's records array fills the package; index 6 holds the comma-separated
            // sub-block names used further down.
            var package = new psFile("", aRecord, records[4], records[6], records[5], "", "", "key", "0", "", "", records[11], reportUrl, records[0], 0, records[7], "");
            Assert.Contains(aRecord, Api.encodeFile(package, token).Result);

            // The new record is listed for customer 1 as unsynced, flips to synced after
            // postSyncStatus, and is not listed for customer 2.
            Assert.Contains(JObject.Parse(Api.getSyncData("1").Result)["data"], record => (string)record["a_record"] == aRecord && (int)record["synced"] == 0);
            Assert.Contains(aRecord, Api.postSyncStatus(aRecord, "1").Result);
            Assert.Contains(JObject.Parse(Api.getSyncData("1").Result)["data"], record => (string)record["a_record"] == aRecord && (int)record["synced"] == 1);
            Assert.DoesNotContain(JObject.Parse(Api.getSyncData("2").Result)["data"], record => (string)record["a_record"] == aRecord);

            string second = records[6].Split(',')[1];
            // The second sub-block lands in the temp folder under its own name and must equal
            // bytes 1024 to 2047 of the source; an unknown name or a bad token gives a reply
            // starting with Failed.
            Assert.Equal("", Api.downloadSubBlock(aRecord, "1024", second, token).Result);
            Assert.Equal(bytes.Skip(1024).Take(1024), File.ReadAllBytes(Path.Combine(Path.GetTempPath(), second)));
            Assert.StartsWith("Failed", Api.downloadSubBlock(aRecord, "1024", "missing", token).Result);
            Assert.StartsWith("Failed", Api.downloadSubBlock(aRecord, "1024", second, "not-a-token").Result);

            // After the delete, the same download that worked before fails.
            Assert.Contains("success", Api.deleteFileFromPS(aRecord, "1024", token).Result);
            Assert.StartsWith("Failed", Api.downloadSubBlock(aRecord, "1024", second, token).Result);
        }

        [Fact]
        public void ValidateEmail()
        {
            Assert.True(CommonFunctions.ValidateEmail("jane.doe@example.com"));
            Assert.False(CommonFunctions.ValidateEmail("jane.doe@example"));
            Assert.False(CommonFunctions.ValidateEmail("jane doe@example.com"));
        }

        [Fact]
        public void BlockLengthMappingForTheEngine()
        {
            var worker = new LvAPI();
            Func<string, int, byte> map = (mode, value) =>
            {
                // GetBlockLength reads the private CurrentFolderBlockLengthValue field, so each
                // probe sets that field first and then invokes the private method with the mode.
                typeof(LvAPI).GetField("CurrentFolderBlockLengthValue", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(worker, value);
                return (byte)typeof(LvAPI).GetMethod("GetBlockLength", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(worker, new object[] { mode });
            };
            // The Manual cases expect log2(value / 1024): 8192 = 1024·2^3 gives 3 and 1048576
            // gives 10. Automatic gives 11, Random 12, and an empty mode gives 11 with a value of
            // 4096.
            Assert.Equal(new byte[] { 0, 3, 5, 10, 11, 12, 11 }, new[] { map("Manual", 1024), map("Manual", 8192), map("Manual", 32768), map("Manual", 1048576), map("Automatic", 0), map("Random", 0), map("", 4096) });
            Exception error = Record.Exception(() => map("Manual", 5000));
            // Reflection wraps a thrown exception in TargetInvocationException, so the inner one
            // is checked; 5000 is no power of two and is expected to overflow.
            Assert.IsType<OverflowException>((error as TargetInvocationException)?.InnerException ?? error);
        }
    }
}
