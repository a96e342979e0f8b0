/*
 * Runs a database-backed file queue one row at a time, handing each job to the native
 * LabVIEWExports engine and recording the results through Database and Api. doTask stores the
 * customer id and session token, starts the TaskList loop and then connects the engine. TaskList
 * reads a row, sets the shared per-job fields (FileQueue_Id, folder block length, encryption type,
 * loaderType) and dispatches to encodeFile, decodeFile, copyFile or the inline share branch. Each
 * job makes a blocking dotnet_Input_stop call while updateProgress polls Output_fn every two
 * seconds, as long as _fileProcessing is true, and writes the percentage to the queue row. The
 * engine returns results through out parameters into instance fields, and later steps of the same
 * job read B2ZRecords by index, so these fields are only valid between a job's engine call and the
 * next job.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CybeRo;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using InteropAssembly;
using System.Runtime.InteropServices;
using CybeRo.Models;
using File = System.IO.File;
using DirectoryInfo = System.IO.DirectoryInfo;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;


namespace Melverix
{
    public class LvAPI
    {
        /// <summary>
        /// Filled by dotnet_Input_stop as an out value; encode and copy jobs store it on the new
        /// File row and on every BtoZRecords row they insert.
        /// </summary>
        private int blockSize = 0;
        private int BlocksCompleted;
        private int NoOfBlocks;
        private int total_blocks;
        private int blocks_completed;
        private double encoding_progress = 0;
        private double encoding_progress_out = 0;
        /// <summary>
        /// Result array the engine fills on every job; callers read indexes 0, 3, 4, 5, 6, 7, 10
        /// and 11, parse index 4 as a sub-block count, and split indexes 6 and 10 on commas.
        /// </summary>
        private string[] B2ZRecords;
        /// <summary>
        /// Input array for dotnet_Input_stop, rebuilt before each call: a single source path for
        /// operation 1, and seven entries for operations 2 and 3 (record, target directory,
        /// records, key, zip path, file name, contact list).
        /// </summary>
        private string[] file_list;
        /// <summary>
        /// Engine out value; after an encode it becomes the record stored on the inserted File row.
        /// </summary>
        private string aRecord;
        private string path;
        private string item_out;
        /// <summary>
        /// Engine out value; it goes into the psFile upload and, for encode and copy, onto the
        /// stored File row.
        /// </summary>
        private string reportUrl;
        private string dragdropControl;
        /// <summary>
        /// Chosen from the row's operation column on each pass; an operation outside 0 to 3 leaves
        /// the previous row's value in place, because no branch resets it.
        /// </summary>
        private string loaderType;
        /// <summary>
        /// Set by doTask; passed to ENCODE_DECODE and parsed with Convert.ToInt32 whenever a File
        /// row is built, so it has to hold an integer for encode and copy jobs to finish.
        /// </summary>
        private string GlobalCustomerID;
        /// <summary>
        /// Sent with every Api call a job makes; set by doTask before the queue loop starts.
        /// </summary>
        private string GlobalCustomerSessionToken = "";
        /// <summary>
        /// Raw flags from Output_fn; updateProgress turns each into the 1 or 2 form kept in the
        /// static server fields.
        /// </summary>
        private byte server_1;
        private byte server_2;
        private byte server_1_2;
        private short status;
        /// <summary>
        /// Condition of the TaskList loop; it starts true, so the loop runs until this field is
        /// cleared.
        /// </summary>
        private bool _isProcessing = true;
        /// <summary>
        /// Set true just before an engine call and false after it; updateProgress keeps polling
        /// only while it is true.
        /// </summary>
        private bool _fileProcessing = false;
        private int treeviewFolderIndex;
        private List<string> savedExpansionState;
        private FileInfo fileinfo;
        private int treeviewFolderLevel = 0;
        private Database db = new Database();
        /// <summary>
        /// Queue row of the job in progress; every UpdateFileInQueue call, including those from
        /// updateProgress, targets this id.
        /// </summary>
        private int FileQueue_Id = 0;
        /// <summary>
        /// Static, so every LvAPI instance shares these three; they are 0 until the first poll,
        /// then 2 when the engine reported 1 and 1 for any other value.
        /// </summary>
        public static byte primaryServer;
        public static byte secondaryServer;
        public static byte bothServer;
        /// <summary>
        /// Byte count from the row's block_length_value column; GetBlockLength reads it in Manual
        /// mode and it is stored on the File row.
        /// </summary>
        private int CurrentFolderBlockLengthValue;
        /// <summary>
        /// From the row's encryption_type column; passed as the fourth argument of the encode call
        /// and stored on the File row.
        /// </summary>
        private byte CurrentFolderEncryptionType = 0;
        /// <summary>
        /// These three progress counters are reset to 0 at the start of every job.
        /// </summary>
        private int FileProgress;
        private int FileProgressTotalBlocks;
        private int FileProgressBlocksCompleted = 0;
        private Logger logger = new Logger();

        /// <summary>
        /// Opens the engine for the current customer; if the first ENCODE_DECODE call throws, the
        /// error is logged and the call is made once more, and a second failure goes back to the
        /// caller, which doTask catches and logs.
        /// </summary>
        public void connectLabview()
        {
            try
            {
                LabVIEWExports.ENCODE_DECODE(GlobalCustomerID, 0);
            }
            catch (Exception ex)
            {
                logger.WriteLog("connect Labview Exception: " + ex.Message);
                LabVIEWExports.ENCODE_DECODE(GlobalCustomerID, 0);
            }
        }
        /// <summary>
        /// Sends operation code 7 with an empty file list and zero block length and encryption; the
        /// out values land in locals, so the fields holding the last job's results stay untouched,
        /// and any exception is only logged.
        /// </summary>
        public void disconnectLabview()
        {
            try
            {

                
                short status;
                string aRecord;
                string[] file_List = new string[0];
                string[] B2ZRecords;
                Int32 BlockSize;
                string reportUrl;
                LabVIEWExports.dotnet_Input_stop(7, file_List, 0, 0, out status, out aRecord, out B2ZRecords, out BlockSize, out reportUrl);
            }
            catch (Exception ex)
            {
                logger.WriteLog("disconnect Labview Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// The id and token are stored before TaskList starts so the job threads see them; TaskList
        /// runs its first query before connectLabview, but a found row first waits seven seconds,
        /// which gives the connect time to finish.
        /// </summary>
        public async Task doTask(string customer_id, string CustomerSessionToken)
        {
            try
            {

                GlobalCustomerID = customer_id;
                GlobalCustomerSessionToken = CustomerSessionToken;
                // TaskList is not awaited, so the queue loop runs on while the engine connect
                // below is made; the loop logs a job's exception itself and goes on.
                TaskList();
                connectLabview();

            }
            catch (Exception ex)
            {
                logger.WriteLog("doTask Exception:" + ex.Message);
            }

        }

        /// <summary>
        /// Returns the static values in the order primary, secondary, both; each is 0 before
        /// updateProgress has polled once, and 1 or 2 afterwards.
        /// </summary>
        public int[] getServerStatus()
        {
            int[] status = { primaryServer, secondaryServer, bothServer };
            return status;
        }
        /// <summary>
        /// Polls the engine every two seconds while _fileProcessing is set; the flag is checked
        /// before the delay, so a poll already waiting can still run and write once after the job
        /// clears the flag.
        /// </summary>
        public async Task updateProgress()
        {
            while (_fileProcessing)
            {
                await Task.Delay(2000);
                LabVIEWExports.Output_fn(out server_1, out server_2, out server_1_2, out encoding_progress_out, out total_blocks, out blocks_completed);
                // An engine flag of 1 is stored as 2, and any other value, 0 included, as 1.
                if (server_1 == 1) { primaryServer = 2; } else { primaryServer = 1; }
                if (server_2 == 1) { secondaryServer = 2; } else { secondaryServer = 1; }
                if (server_1_2 == 1) { bothServer = 2; } else { bothServer = 1; }
                logger.WriteLog("Update progress : " + encoding_progress_out.ToString());

                // Only values up to 99 are written, so the job itself writes the final 100; a
                // value under 10 is raised to 10 and the rest are rounded by Convert.ToInt32, so
                // 3.2 is shown as 10 and 42.6 as 43, while 99.7 is not written at all.
                if (encoding_progress_out <= 99)
                {
                    if (encoding_progress_out < 10)
                    {
                        encoding_progress_out = 10;
                    }
                    await db.UpdateFileInQueue(this.FileQueue_Id, "", Convert.ToInt32(encoding_progress_out));
                }
            }
        }
        /// <summary>
        /// This loop takes one queued row at a time and sends it by its operation code: 0 is
        /// Upload, 1 is Download, 2 is Copy and 3 is Share. It runs until _isProcessing is cleared;
        /// an exception from a job is logged and the loop goes on to the next row.
        /// </summary>
        public async Task TaskList()
        {
            while (_isProcessing)
            {

                try
                {
                    // The body runs on a thread-pool thread and is awaited, so the next row is
                    // read only after the current job ends or throws.
                    await Task.Run(async () =>
                   {

                    // An empty table means no work; nothing is done and the loop queries again at
                    // once, with no pause between empty results.
                    DataTable dt = db.getNextTaskFromQueue();
                    if (dt.Rows.Count > 0)
                    {
                        // Every job waits seven seconds before its fields are read.
                        await Task.Delay(7000);
                        // Convert throws InvalidCastException on a DBNull column, which ends this
                        // pass in the outer catch before any handler runs.
                        CurrentFolderBlockLengthValue = Convert.ToInt32(dt.Rows[0]["block_length_value"]);
                        CurrentFolderEncryptionType = Convert.ToByte(dt.Rows[0]["encryption_type"]);
                        FileQueue_Id = Convert.ToInt32(dt.Rows[0]["filequeue_id"]);
                        // The operation column is converted again for each check; each value
                        // matches at most one of the four branches.
                        if (Convert.ToInt32(dt.Rows[0]["operation"]) == 0)
                        {
                            loaderType = "Upload";
                        }
                        if (Convert.ToInt32(dt.Rows[0]["operation"]) == 1)
                        {
                            loaderType = "Download";
                        }
                        if (Convert.ToInt32(dt.Rows[0]["operation"]) == 2)
                        {
                            loaderType = "Copy";
                        }
                        if (Convert.ToInt32(dt.Rows[0]["operation"]) == 3)
                        {
                            loaderType = "Share";
                        }
                        // The per-job progress counters are reset before dispatch, so nothing
                        // carries over from the last row.
                        FileProgress = 0;
                        FileProgressTotalBlocks = 0;
                        FileProgressBlocksCompleted = 0;
                            logger.WriteLog("File Queue Id: " + FileQueue_Id);
                            logger.WriteLog("Task Type: " + loaderType);
                            // Each handler is awaited; encodeFile, decodeFile and copyFile log and
                            // rethrow, so their failures are logged a second time by the catch
                            // below.
                            if (loaderType == "Upload") {
                                logger.WriteLog("Before Encode Function");
                            await encodeFile(dt); 
                            }
                        if (loaderType == "Download") {

                            await decodeFile(dt); 
                        
                        }

                        if (loaderType == "Copy"){
                            await copyFile(dt);
                        }

                        if (loaderType == "Share")
                        {
                            // Share needs the stored file row and the contacts already holding it;
                            // the queued row's share_id column lists the contacts to add.
                            DataTable fileDT = db.GetFile(Convert.ToInt32(dt.Rows[0]["file_id"]));
                            DataTable fileDTSharedWith = db.GetSharedWithContacts(Convert.ToInt32(dt.Rows[0]["file_id"]));
                            List<string> customerSharedAlreadyList = new List<string>();
                            List<string> customerSharedNewlyAddedList = new List<string>();
                            if (fileDTSharedWith.Rows.Count > 0)
                            {
                                foreach (DataRow row in fileDTSharedWith.Rows)
                                {
                                    customerSharedAlreadyList.Add(row["contact_id"].ToString());
                                }
                            }
                            // share_id is split on commas, so "3,7" gives "3" and "7"; an empty
                            // value gives one empty entry, and Convert.ToInt32 in the contact loop
                            // then throws FormatException.
                            customerSharedNewlyAddedList = dt.Rows[0]["share_id"].ToString().Split(',').ToList();
                            await db.UpdateFileInQueue(FileQueue_Id, "Downloading", 0);
                            if (fileDT.Rows.Count > 0)
                            {

                                string _aRecord = fileDT.Rows[0]["a_record"].ToString();
                                string block_size = fileDT.Rows[0]["block_size"].ToString();
                                // Api.decodeFile returns JSON; its data.b_z_records, data.key_A
                                // and data.filename values are read through dynamic binding into
                                // file_list.
                                var api_response = await Api.decodeFile(_aRecord, block_size, FileQueue_Id, GlobalCustomerSessionToken);

                                dynamic json = JsonConvert.DeserializeObject(api_response);
                                await Task.Delay(1500);

                                //Create a directory if non exist
                                string temp_path = Path.Combine(Path.GetTempPath(),"test");
                                
                                if (!Directory.Exists(temp_path))
                                {
                                    Directory.CreateDirectory(temp_path);
                                }
                                // Union keeps the first-seen order and drops repeats, so existing
                                // "3","5" with new "5","9" gives "3,5,9", joined as the last
                                // file_list entry.
                                List<string> AllSharedContactsList = customerSharedAlreadyList.Union(customerSharedNewlyAddedList).ToList();
                                // Same seven-slot shape as a download, except the engine works in
                                // the temp "test" directory and the last slot carries every
                                // contact; GetTempPath ends with a separator, so the zip path is
                                // the temp directory plus the record and ".zip".
                                file_list = new string[] { _aRecord, temp_path, json.data.b_z_records, json.data.key_A, Path.GetTempPath() + _aRecord + ".zip", json.data.filename, string.Join(",", AllSharedContactsList) };
                                
                            await db.UpdateFileInQueue(this.FileQueue_Id, "Encoding", 1);
                                _fileProcessing = true;
                            // The poller is started without awaiting; it stops by itself once
                            // _fileProcessing is cleared after the engine call.
                            Task.Run(async () =>
                            {
                                await updateProgress();
                            });
                                // Operation 3 with block length 0 and encryption 1; the call
                                // blocks until the engine finishes and refills status, aRecord,
                                // B2ZRecords, blockSize and reportUrl.
                                LabVIEWExports.dotnet_Input_stop(3, file_list, 0, 1, out status, out aRecord, out B2ZRecords, out blockSize, out reportUrl);
                                _fileProcessing = false;
                                await Task.Delay(1500);

                                await db.UpdateFileInQueue(this.FileQueue_Id, "Encoding", 100);
                                Console.WriteLine("$FileQueue_Id : Encoding Finish");
                                // B2ZRecords[4] must parse as an integer and B2ZRecords[10] is
                                // split on commas; a malformed result throws here, before anything
                                // is uploaded.
                                int no_of_subBlocks = Convert.ToInt32(this.B2ZRecords[4]);
                                String[] index10 = this.B2ZRecords[10].Split(',');
                                // Unlike encodeFile, this passes "1" where the second index10 part
                                // would go, the original a_record instead of an empty string,
                                // B2ZRecords[7] as the block size, and only the newly added
                                // contacts.
                                psFile fileData = new psFile("", this.B2ZRecords[3], this.B2ZRecords[4], this.B2ZRecords[6], this.B2ZRecords[5], DateTime.Now.ToString("HH:mm:ss"), DateTime.Now.ToString("yyyy-MM-dd"), index10[0], "1", _aRecord, "", this.B2ZRecords[11], this.reportUrl, this.B2ZRecords[0], FileQueue_Id, this.B2ZRecords[7], string.Join(",", customerSharedNewlyAddedList));
                                
                            await db.UpdateFileInQueue(this.FileQueue_Id, "Uploading", 1);
                            string result = await Api.encodeFile(fileData, GlobalCustomerSessionToken);
                                Console.WriteLine("ReEncoded Filename: " + this.B2ZRecords[5]);
                                // The loop walks the share_id list, not the union, so each listed
                                // contact gets a share row and a notification even if it already
                                // appears in the existing share list.
                                foreach (var contact in customerSharedNewlyAddedList)
                                {
                                    //Added file share history for new contact
                                    db.AddFileShare(Convert.ToInt32(dt.Rows[0]["file_id"]), Convert.ToInt32(dt.Rows[0]["customer_id"]), Convert.ToInt32(contact));
                                    await Api.FileShareNotification(dt.Rows[0]["customer_id"].ToString(), contact);
                                }
                                // Complete is written only when the file row was found. If it was
                                // not, the queue row stays "Downloading", so the loop moves on.
                                await db.UpdateFileInQueue(FileQueue_Id, "Complete", 100);
                            }

                        }

                    }
                    });
                }
                catch (Exception ex)
                {
                    logger.WriteLog("Task List Exception: " + ex.Message);
                }
            }

        }

        /// <summary>
        /// Makes a new stored file from an existing one: the stored file is decoded into the temp
        /// directory with operation 2, the decoded copy is encoded again with operation 1, and the
        /// result is uploaded and inserted as a new File row with its sub-block rows.
        /// </summary>
        private async Task copyFile(DataTable dt)
        {
            try
            {
                DataTable fileDT = db.GetFile(Convert.ToInt32(dt.Rows[0]["file_id"]));
                // The file lookup happens before the status write, so a missing file row leaves
                // the queue row at "Decoding" 0 and the method returns without error.
                await db.UpdateFileInQueue(FileQueue_Id, "Decoding", 0);
                if (fileDT.Rows.Count > 0)
                {
                    string _aRecord = fileDT.Rows[0]["a_record"].ToString();
                    string block_size = fileDT.Rows[0]["block_size"].ToString();
                    var api_response = await Api.decodeFile(_aRecord, block_size, FileQueue_Id, GlobalCustomerSessionToken);

                    dynamic json = JsonConvert.DeserializeObject(api_response);
                    await Task.Delay(2000);
                    // The decode target is the temp directory itself, and the contact slot is
                    // empty because no sharing happens here.
                    file_list = new string[] { _aRecord, Path.GetTempPath(), json.data.b_z_records, json.data.key_A, Path.GetTempPath() + _aRecord + ".zip", json.data.filename, "" };

                    // One poller covers both engine calls, because the flag is cleared only after
                    // the second call returns.
                    _fileProcessing = true;
                    Task.Run(async () =>
                    {
                        await updateProgress();
                    });
                    LabVIEWExports.dotnet_Input_stop(2, file_list, 0, 1, out status, out aRecord, out B2ZRecords, out blockSize, out reportUrl);
                    await db.UpdateFileInQueue(FileQueue_Id, "Decoding", 100);
                    await Task.Delay(2000);
                    // The decoded file is looked up as the temp directory plus the row's
                    // source_file value, so source_file here is a name relative to that directory,
                    // not a full path.
                    string ParamPath = Path.GetTempPath() + dt.Rows[0]["source_file"].ToString();
                    await db.UpdateFileInQueue(FileQueue_Id, "Encoding", 0);
                    //Encode Function
                    string ParamBlockLength = dt.Rows[0]["block_length"].ToString();
                    int FolderId = Convert.ToInt32(dt.Rows[0]["folder_id"]);


                    fileinfo = new FileInfo(ParamPath);
                    string filenameNoEx = Path.GetFileNameWithoutExtension(fileinfo.Name);
                    string fileExt = fileinfo.Extension.Replace(".", "");
                    // FileInfo.Length throws FileNotFoundException if the decode did not leave a
                    // file at that path, which sends the job to the catch below.
                    decimal fileLen = fileinfo.Length;

                    file_list = new string[] { ParamPath };
                    byte blockLength = GetBlockLength(ParamBlockLength);
                    Console.WriteLine("Before Upload" + DateTime.Now.ToString());

                    // Operation 1 encodes the decoded copy with the folder's encryption type and
                    // the block code from GetBlockLength.
                    LabVIEWExports.dotnet_Input_stop(1, file_list, blockLength, this.CurrentFolderEncryptionType, out status, out aRecord, out B2ZRecords, out blockSize, out reportUrl);
                    _fileProcessing = false;

                    await db.UpdateFileInQueue(FileQueue_Id, "Encoding", 100);

                    foreach (string i in B2ZRecords)
                    {
                        Console.WriteLine(i);
                    }
                    // index10 needs at least two comma-separated parts; with fewer, reading
                    // index10[1] throws IndexOutOfRangeException before the upload.
                    int no_of_subBlocks = Convert.ToInt32(this.B2ZRecords[4]);
                    String[] index10 = this.B2ZRecords[10].Split(',');
                    await db.UpdateFileInQueue(FileQueue_Id, "Uploading", 0);
                    psFile fileData = new psFile("", this.B2ZRecords[3], this.B2ZRecords[4], this.B2ZRecords[6], this.B2ZRecords[5], DateTime.Now.ToString("HH:mm:ss"), DateTime.Now.ToString("yyyy-MM-dd"), index10[0], index10[1], "", "", this.B2ZRecords[11], this.reportUrl, this.B2ZRecords[0], FileQueue_Id, this.B2ZRecords[7], "");
                    string result = await Api.encodeFile(fileData, GlobalCustomerSessionToken);

                    // GlobalCustomerID is parsed here, so a non-numeric id throws only after the
                    // upload has already been made.
                    CybeRo.Models.File file = new CybeRo.Models.File(filenameNoEx, fileExt, fileLen, ParamBlockLength, CurrentFolderBlockLengthValue, CurrentFolderEncryptionType, "256", no_of_subBlocks, blockSize, FolderId, Convert.ToInt32(GlobalCustomerID), this.aRecord, 0, 0, this.reportUrl, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "");
                    int file_id = db.InsertFile(file);
                    // One BtoZRecords row is inserted per comma-separated entry of B2ZRecords[6],
                    // all tied to the new file_id; "x,y,z" with a count above 0 gives three rows,
                    // and a count of 0 inserts none.
                    if (no_of_subBlocks > 0)
                    {
                        string[] b2z_subblocks = this.B2ZRecords[6].Split(',');
                        foreach (string i in b2z_subblocks)
                        {
                            BtoZRecords b2z = new BtoZRecords(file_id, i, blockSize);
                            db.InsertBtoZRecords(b2z);
                        }

                    }
                    await db.UpdateFileInQueue(FileQueue_Id, "Complete", 100);
                }
            }
            catch (Exception ex)
            {
                logger.WriteLog("copyFile Exception: " + ex.Message);
                throw;
            }

        }

        /// <summary>
        /// Handles an upload: the row's source_file path is encoded with operation 1, the engine
        /// results are uploaded through Api.encodeFile, and a File row plus one BtoZRecords row per
        /// sub-block are stored before the queue row is marked Complete.
        /// </summary>
        private async Task encodeFile(DataTable dt)
        {
            try
            {

                // In this handler source_file is the full path of the file to encode, unlike
                // copyFile, where it is relative to the temp directory.
                string ParamPath = dt.Rows[0]["source_file"].ToString();
                await db.UpdateFileInQueue(FileQueue_Id, "Encoding", 0);
                string ParamBlockLength = dt.Rows[0]["block_length"].ToString();
                    int FolderId = Convert.ToInt32(dt.Rows[0]["folder_id"]);


                    // The name, extension without its dot, and byte length are read from disk
                    // before encoding, so a missing source file throws at Length before the engine
                    // is called.
                    fileinfo = new FileInfo(ParamPath);
                    string filenameNoEx = Path.GetFileNameWithoutExtension(fileinfo.Name);
                    string fileExt = fileinfo.Extension.Replace(".", "");
                    decimal fileLen = fileinfo.Length;

                    file_list = new string[] { ParamPath };
                    foreach (string fs in file_list)
                    {
                        Console.WriteLine("List Filename: " + fs);
                    }
                    Console.WriteLine("FilePath :" + ParamPath);
                    Console.WriteLine(file_list);
                    Console.WriteLine("=======END======");
                    // The mode name from the row is turned into a block code: 0 to 10 for Manual,
                    // 11 for Automatic and unknown values, 12 for Random.
                    byte blockLength = GetBlockLength(ParamBlockLength);
                    Console.WriteLine("Before Upload" + DateTime.Now.ToString());

                    logger.WriteLog("Inside Encode Function, Before Encode:" + DateTime.Now.ToString());
                    // The flag is set before the poller starts, so its first check passes and it
                    // polls until the flag is cleared after the engine call.
                    _fileProcessing = true;
                    Task.Run(async () =>
                    {
                        await updateProgress();
                    });
                    // Blocks until the engine finishes; status, aRecord, B2ZRecords, blockSize and
                    // reportUrl are all overwritten with this file's results.
                    LabVIEWExports.dotnet_Input_stop(1, file_list, blockLength, this.CurrentFolderEncryptionType, out status, out aRecord, out B2ZRecords, out blockSize, out reportUrl);
                    // Progress is written as 100 with an empty status at once, and again with the
                    // "Encoding" status after a one-second pause.
                    await db.UpdateFileInQueue(FileQueue_Id, "", 100);

                    _fileProcessing = false;
                    await Task.Delay(1000);
                    logger.WriteLog("After Encoding:" + DateTime.Now.ToString());

                    await db.UpdateFileInQueue(FileQueue_Id, "Encoding", 100);
                    logger.WriteLog("Encoding Complete:" + DateTime.Now.ToString());

                    foreach (string i in B2ZRecords)
                    {
                        Console.WriteLine(i);
                    }
                    // B2ZRecords[4] is the sub-block count, and B2ZRecords[10] must hold at least
                    // two comma-separated parts, whose first two values go into psFile.
                    int no_of_subBlocks = Convert.ToInt32(this.B2ZRecords[4]);
                    String[] index10 = this.B2ZRecords[10].Split(',');
                    // This handler passes the blockSize out value as the block size text, while
                    // copyFile and share pass B2ZRecords[7].
                    psFile fileData = new psFile("", this.B2ZRecords[3], this.B2ZRecords[4], this.B2ZRecords[6], this.B2ZRecords[5], DateTime.Now.ToString("HH:mm:ss"), DateTime.Now.ToString("yyyy-MM-dd"), index10[0], index10[1], "", "", this.B2ZRecords[11], this.reportUrl, this.B2ZRecords[0], FileQueue_Id, blockSize.ToString(), "");
                    Console.WriteLine(@"Block Size: " + B2ZRecords[7]);
                string result = await Api.encodeFile(fileData, GlobalCustomerSessionToken);

                // The report URL is stored with one fixed host and path fragment replaced by
                // another; the psFile upload above still carries the unmodified reportUrl.
                CybeRo.Models.File file = new CybeRo.Models.File(filenameNoEx, fileExt, fileLen, ParamBlockLength, CurrentFolderBlockLengthValue, CurrentFolderEncryptionType, "256", no_of_subBlocks, blockSize, FolderId, Convert.ToInt32(GlobalCustomerID), this.aRecord, 0, 0, this.reportUrl.Replace("engine.example/report","portal.example/armorguard-report"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "");
                    int file_id = db.InsertFile(file);
                    // Each comma-separated entry of B2ZRecords[6] becomes one BtoZRecords row with
                    // the new file_id and blockSize; no rows are added when the count is 0.
                    if (no_of_subBlocks > 0)
                    {
                        string[] b2z_subblocks = this.B2ZRecords[6].Split(',');
                        foreach (string i in b2z_subblocks)
                        {
                            BtoZRecords b2z = new BtoZRecords(file_id, i, blockSize);
                            db.InsertBtoZRecords(b2z);
                        }

                    }
                    await db.UpdateFileInQueue(FileQueue_Id, "Complete", 100);
                    logger.WriteLog("=====================================================");
            }
            catch (Exception ex)
            {
                logger.WriteLog("Encode Function Exception: " + ex.Message);
                throw;
            }
    }


    /// <summary>
    /// Handles a download: the stored file's record and block size are sent to Api.decodeFile, and
    /// the returned records, key and name are given to the engine with operation 2, which writes
    /// the result to the row's source_file location.
    /// </summary>
    private async Task decodeFile(DataTable dt)
    {
           try
            {
            // The status is written before the lookup, so a missing file row leaves the queue row
            // at "In Progress" 0 and only a log line.
            await db.UpdateFileInQueue(FileQueue_Id, "In Progress", 0);
            DataTable fileDT = db.GetFile(Convert.ToInt32(dt.Rows[0]["file_id"]));

                if (fileDT.Rows.Count > 0)
                {
                    string _aRecord = fileDT.Rows[0]["a_record"].ToString();
                    string block_size = fileDT.Rows[0]["block_size"].ToString();
                    logger.WriteLog("Decode Function Before Download File: " + DateTime.Now.ToString());
                    var api_response = await Api.decodeFile(_aRecord, block_size, FileQueue_Id, GlobalCustomerSessionToken);
                    logger.WriteLog("Decode Function After Download File Before JsonDeserializeObject: " + DateTime.Now.ToString());
                    dynamic json = JsonConvert.DeserializeObject(api_response);
                    logger.WriteLog("Decode Function After Download File: " + DateTime.Now.ToString());
                    await Task.Delay(1500);

                    // For a download, source_file is the output target and takes the second slot
                    // of file_list, where copy and share use a directory.
                    string filename = dt.Rows[0]["source_file"].ToString();
                    file_list = new string[] { _aRecord, filename, json.data.b_z_records, json.data.key_A, Path.GetTempPath() + _aRecord + ".zip", json.data.filename, "" };
                    logger.WriteLog("Decode Function: Before Decoding " + DateTime.Now.ToString());
                    _fileProcessing = true;
                    Task.Run(async () =>
                    {
                        await updateProgress();
                    });
                    // Operation 2 with block length 0 and encryption 1; the call blocks until the
                    // engine has finished the decode.
                    LabVIEWExports.dotnet_Input_stop(2, file_list, 0, 1, out status, out aRecord, out B2ZRecords, out blockSize, out reportUrl);
                    logger.WriteLog("Decode Function: After Decoding " + DateTime.Now.ToString());
                    _fileProcessing = false;
                    await db.UpdateFileInQueue(FileQueue_Id, "Complete", 100);
                    logger.WriteLog("Decode Function: DB Marked Complete: " + DateTime.Now.ToString());
                    logger.WriteLog("=====================================================");
                }
                else{
                    logger.WriteLog("Decode Function: File not found");
                }

            }
            catch (Exception ex)
            {
                logger.WriteLog("Decode Function Exception: " + ex.Message);
                throw;
            }
        }

    /// <summary>
    /// Returns the position of a byte count in the power-of-two list, so 1024 gives 0, 65536 gives
    /// 6 and 1048576 gives 10; Convert.ToByte throws OverflowException for any index outside 0 to
    /// 255, a negative one included.
    /// </summary>
    private  byte getBlockLengthIndex(int CurrentBlockLengthValue)
    {
        int[] blockLengths = { 1024, 2048, 4096, 8192, 16384, 32768, 65536, 131072, 262144, 524288, 1048576 };
        int index = blockLengths.findIndex(CurrentBlockLengthValue);
        return Convert.ToByte(index);
    }
    /// <summary>
    /// Turns the mode name into the engine's block code; Manual uses the folder's byte count,
    /// Automatic gives 11, Random gives 12, and any other text, null included, falls to 11.
    /// </summary>
    private byte GetBlockLength(string ParamBlockLength)
    {
        switch (ParamBlockLength)
        {
            case "Manual":
                return getBlockLengthIndex(this.CurrentFolderBlockLengthValue);
            case "Automatic":
                return 11;
            case "Random":
                return 12;
            default:
                return 11;
        }
    }

    /// <summary>
    /// Rebuilds a name from pieces separated by the U+0002 control character, replacing each piece
    /// with its entry in the map and joining the results in input order.
    /// </summary>
    private string decryptFileName(string encryptedFileName)
    {
        // The map is built again on every call; adding a key that already exists makes
        // Dictionary.Add throw ArgumentException, so a repeated key in this list would make every
        // call fail.
        IDictionary<string, string> characterMap = new Dictionary<string, string>();
        characterMap.Add(new KeyValuePair<string, string>("14", " "));
        characterMap.Add(new KeyValuePair<string, string>("15", "!"));
        characterMap.Add(new KeyValuePair<string, string>("16", "#"));
        characterMap.Add(new KeyValuePair<string, string>("17", "$"));
        characterMap.Add(new KeyValuePair<string, string>("18", "%"));
        characterMap.Add(new KeyValuePair<string, string>("19", "&"));
        characterMap.Add(new KeyValuePair<string, string>("1A", "'"));
        characterMap.Add(new KeyValuePair<string, string>("1B", "("));
        characterMap.Add(new KeyValuePair<string, string>("1C", ")"));
        characterMap.Add(new KeyValuePair<string, string>("1D", "+"));
        characterMap.Add(new KeyValuePair<string, string>("1E", ","));
        characterMap.Add(new KeyValuePair<string, string>("1F", "-"));
        characterMap.Add(new KeyValuePair<string, string>("20", "."));
        characterMap.Add(new KeyValuePair<string, string>("21", "0"));
        characterMap.Add(new KeyValuePair<string, string>("22", "1"));
        characterMap.Add(new KeyValuePair<string, string>("23", "2"));
        characterMap.Add(new KeyValuePair<string, string>("24", "3"));
        characterMap.Add(new KeyValuePair<string, string>("25", "4"));
        characterMap.Add(new KeyValuePair<string, string>("26", "5"));
        characterMap.Add(new KeyValuePair<string, string>("27", "6"));
        characterMap.Add(new KeyValuePair<string, string>("28", "7"));
        characterMap.Add(new KeyValuePair<string, string>("29", "8"));
        characterMap.Add(new KeyValuePair<string, string>("2A", "9"));
        characterMap.Add(new KeyValuePair<string, string>("2B", ";"));
        characterMap.Add(new KeyValuePair<string, string>("2C", "="));
        characterMap.Add(new KeyValuePair<string, string>("2D", "@"));
        characterMap.Add(new KeyValuePair<string, string>("2E", "A"));
        characterMap.Add(new KeyValuePair<string, string>("2F", "B"));
        characterMap.Add(new KeyValuePair<string, string>("30", "C"));
        characterMap.Add(new KeyValuePair<string, string>("31", "D"));
        characterMap.Add(new KeyValuePair<string, string>("32", "E"));
        characterMap.Add(new KeyValuePair<string, string>("33", "F"));
        characterMap.Add(new KeyValuePair<string, string>("34", "G"));
        characterMap.Add(new KeyValuePair<string, string>("35", "H"));
        characterMap.Add(new KeyValuePair<string, string>("36", "I"));
        characterMap.Add(new KeyValuePair<string, string>("37", "J"));
        characterMap.Add(new KeyValuePair<string, string>("38", "K"));
        characterMap.Add(new KeyValuePair<string, string>("39", "L"));
        characterMap.Add(new KeyValuePair<string, string>("3A", "M"));
        characterMap.Add(new KeyValuePair<string, string>("3B", "N"));
        characterMap.Add(new KeyValuePair<string, string>("3C", "O"));
        characterMap.Add(new KeyValuePair<string, string>("3D", "P"));
        characterMap.Add(new KeyValuePair<string, string>("3E", "Q"));
        characterMap.Add(new KeyValuePair<string, string>("3F", "R"));
        characterMap.Add(new KeyValuePair<string, string>("40", "S"));
        characterMap.Add(new KeyValuePair<string, string>("41", "T"));
        characterMap.Add(new KeyValuePair<string, string>("42", "U"));
        characterMap.Add(new KeyValuePair<string, string>("43", "V"));
        characterMap.Add(new KeyValuePair<string, string>("44", "W"));
        characterMap.Add(new KeyValuePair<string, string>("45", "X"));
        characterMap.Add(new KeyValuePair<string, string>("46", "Y"));
        characterMap.Add(new KeyValuePair<string, string>("47", "Z"));
        characterMap.Add(new KeyValuePair<string, string>("48", "["));
        characterMap.Add(new KeyValuePair<string, string>("49", "]"));
        characterMap.Add(new KeyValuePair<string, string>("4A", "^"));
        characterMap.Add(new KeyValuePair<string, string>("4B", "_"));
        characterMap.Add(new KeyValuePair<string, string>("4C", "`"));
        characterMap.Add(new KeyValuePair<string, string>("4D", "a"));
        characterMap.Add(new KeyValuePair<string, string>("4E", "b"));
        characterMap.Add(new KeyValuePair<string, string>("4F", "c"));
        characterMap.Add(new KeyValuePair<string, string>("50", "d"));
        characterMap.Add(new KeyValuePair<string, string>("51", "e"));
        characterMap.Add(new KeyValuePair<string, string>("52", "f"));
        characterMap.Add(new KeyValuePair<string, string>("53", "g"));
        characterMap.Add(new KeyValuePair<string, string>("54", "h"));
        characterMap.Add(new KeyValuePair<string, string>("55", "i"));
        characterMap.Add(new KeyValuePair<string, string>("56", "j"));
        characterMap.Add(new KeyValuePair<string, string>("57", "k"));
        characterMap.Add(new KeyValuePair<string, string>("58", "l"));
        characterMap.Add(new KeyValuePair<string, string>("59", "m"));
        characterMap.Add(new KeyValuePair<string, string>("5A", "n"));
        characterMap.Add(new KeyValuePair<string, string>("5B", "o"));
        characterMap.Add(new KeyValuePair<string, string>("5C", "p"));
        characterMap.Add(new KeyValuePair<string, string>("5D", "q"));
        characterMap.Add(new KeyValuePair<string, string>("5E", "r"));
        characterMap.Add(new KeyValuePair<string, string>("5F", "s"));
        characterMap.Add(new KeyValuePair<string, string>("60", "t"));
        characterMap.Add(new KeyValuePair<string, string>("61", "u"));
        characterMap.Add(new KeyValuePair<string, string>("62", "v"));
        characterMap.Add(new KeyValuePair<string, string>("63", "w"));
        characterMap.Add(new KeyValuePair<string, string>("64", "x"));
        characterMap.Add(new KeyValuePair<string, string>("65", "y"));
        characterMap.Add(new KeyValuePair<string, string>("66", "z"));
        characterMap.Add(new KeyValuePair<string, string>("67", "{"));
        characterMap.Add(new KeyValuePair<string, string>("68", "}"));
        characterMap.Add(new KeyValuePair<string, string>("69", "~"));
        characterMap.Add(new KeyValuePair<string, string>("6A", ""));
        characterMap.Add(new KeyValuePair<string, string>("6B", "€"));
        characterMap.Add(new KeyValuePair<string, string>("6C", ""));
        characterMap.Add(new KeyValuePair<string, string>("6D", "‚"));
        characterMap.Add(new KeyValuePair<string, string>("6E", "ƒ"));
        characterMap.Add(new KeyValuePair<string, string>("6F", "„"));
        characterMap.Add(new KeyValuePair<string, string>("70", "…"));
        characterMap.Add(new KeyValuePair<string, string>("71", "†"));
        characterMap.Add(new KeyValuePair<string, string>("72", "‡"));
        characterMap.Add(new KeyValuePair<string, string>("73", "ˆ"));
        characterMap.Add(new KeyValuePair<string, string>("74", "‰"));
        characterMap.Add(new KeyValuePair<string, string>("75", "Š"));
        characterMap.Add(new KeyValuePair<string, string>("76", "‹"));
        characterMap.Add(new KeyValuePair<string, string>("77", "Œ"));
        characterMap.Add(new KeyValuePair<string, string>("78", ""));
        characterMap.Add(new KeyValuePair<string, string>("79", "Ž"));
        characterMap.Add(new KeyValuePair<string, string>("7A", ""));
        characterMap.Add(new KeyValuePair<string, string>("7B", ""));
        characterMap.Add(new KeyValuePair<string, string>("7C", "‘"));
        characterMap.Add(new KeyValuePair<string, string>("7D", "’"));
        characterMap.Add(new KeyValuePair<string, string>("7E", "“"));
        characterMap.Add(new KeyValuePair<string, string>("7F", "”"));
        characterMap.Add(new KeyValuePair<string, string>("80", "•"));
        characterMap.Add(new KeyValuePair<string, string>("81", "–"));
        characterMap.Add(new KeyValuePair<string, string>("82", "—"));
        characterMap.Add(new KeyValuePair<string, string>("83", "˜"));
        characterMap.Add(new KeyValuePair<string, string>("84", "™"));
        characterMap.Add(new KeyValuePair<string, string>("85", "š"));
        characterMap.Add(new KeyValuePair<string, string>("86", "›"));
        characterMap.Add(new KeyValuePair<string, string>("87", "œ"));
        characterMap.Add(new KeyValuePair<string, string>("88", ""));
        characterMap.Add(new KeyValuePair<string, string>("89", "ž"));
        characterMap.Add(new KeyValuePair<string, string>("8A", "Ÿ"));
        characterMap.Add(new KeyValuePair<string, string>("8B", "\u00A0"));
        characterMap.Add(new KeyValuePair<string, string>("8C", "¡"));
        characterMap.Add(new KeyValuePair<string, string>("8D", "¢"));
        characterMap.Add(new KeyValuePair<string, string>("8E", "£"));
        characterMap.Add(new KeyValuePair<string, string>("8F", "¤"));
        characterMap.Add(new KeyValuePair<string, string>("90", "¥"));
        characterMap.Add(new KeyValuePair<string, string>("91", "¦"));
        characterMap.Add(new KeyValuePair<string, string>("92", "§"));
        characterMap.Add(new KeyValuePair<string, string>("93", "¨"));
        characterMap.Add(new KeyValuePair<string, string>("94", "©"));
        characterMap.Add(new KeyValuePair<string, string>("95", "ª"));
        characterMap.Add(new KeyValuePair<string, string>("96", "«"));
        characterMap.Add(new KeyValuePair<string, string>("97", "¬"));
        characterMap.Add(new KeyValuePair<string, string>("98", ""));
        characterMap.Add(new KeyValuePair<string, string>("99", "®"));
        characterMap.Add(new KeyValuePair<string, string>("9A", "¯"));
        characterMap.Add(new KeyValuePair<string, string>("9B", "°"));
        characterMap.Add(new KeyValuePair<string, string>("9C", "±"));
        characterMap.Add(new KeyValuePair<string, string>("9D", "²"));
        characterMap.Add(new KeyValuePair<string, string>("9E", "³"));
        characterMap.Add(new KeyValuePair<string, string>("9F", "´"));
        characterMap.Add(new KeyValuePair<string, string>("A0", "µ"));
        characterMap.Add(new KeyValuePair<string, string>("A1", "¶"));
        characterMap.Add(new KeyValuePair<string, string>("A2", "·"));
        characterMap.Add(new KeyValuePair<string, string>("A3", "¸"));
        characterMap.Add(new KeyValuePair<string, string>("A4", "¹"));
        characterMap.Add(new KeyValuePair<string, string>("A5", "º"));
        characterMap.Add(new KeyValuePair<string, string>("A6", "»"));
        characterMap.Add(new KeyValuePair<string, string>("A7", "¼"));
        characterMap.Add(new KeyValuePair<string, string>("A8", "½"));
        characterMap.Add(new KeyValuePair<string, string>("A9", "¾"));
        characterMap.Add(new KeyValuePair<string, string>("AA", "¿"));
        characterMap.Add(new KeyValuePair<string, string>("AB", "À"));
        characterMap.Add(new KeyValuePair<string, string>("AC", "Á"));
        characterMap.Add(new KeyValuePair<string, string>("AD", "Â"));
        characterMap.Add(new KeyValuePair<string, string>("AE", "Ã"));
        characterMap.Add(new KeyValuePair<string, string>("AF", "Ä"));
        characterMap.Add(new KeyValuePair<string, string>("B0", "Å"));
        characterMap.Add(new KeyValuePair<string, string>("B1", "Æ"));
        characterMap.Add(new KeyValuePair<string, string>("B2", "Ç"));
        characterMap.Add(new KeyValuePair<string, string>("B3", "È"));
        characterMap.Add(new KeyValuePair<string, string>("B4", "É"));
        characterMap.Add(new KeyValuePair<string, string>("B5", "Ê"));
        characterMap.Add(new KeyValuePair<string, string>("B6", "Ë"));
        characterMap.Add(new KeyValuePair<string, string>("B7", "Ì"));
        characterMap.Add(new KeyValuePair<string, string>("B8", "Í"));
        characterMap.Add(new KeyValuePair<string, string>("B9", "Î"));
        characterMap.Add(new KeyValuePair<string, string>("BA", "Ï"));
        characterMap.Add(new KeyValuePair<string, string>("BB", "Ð"));
        characterMap.Add(new KeyValuePair<string, string>("BC", "Ñ"));
        characterMap.Add(new KeyValuePair<string, string>("BD", "Ò"));
        characterMap.Add(new KeyValuePair<string, string>("BE", "Ó"));
        characterMap.Add(new KeyValuePair<string, string>("BF", "Ô"));
        characterMap.Add(new KeyValuePair<string, string>("C0", "Õ"));
        characterMap.Add(new KeyValuePair<string, string>("C1", "Ö"));
        characterMap.Add(new KeyValuePair<string, string>("C2", "×"));
        characterMap.Add(new KeyValuePair<string, string>("C3", "Ø"));
        characterMap.Add(new KeyValuePair<string, string>("C4", "Ù"));
        characterMap.Add(new KeyValuePair<string, string>("C5", "Ú"));
        characterMap.Add(new KeyValuePair<string, string>("C6", "Û"));
        characterMap.Add(new KeyValuePair<string, string>("C7", "Ü"));
        characterMap.Add(new KeyValuePair<string, string>("C8", "Ý"));
        characterMap.Add(new KeyValuePair<string, string>("C9", "Þ"));
        characterMap.Add(new KeyValuePair<string, string>("CA", "ß"));
        characterMap.Add(new KeyValuePair<string, string>("CB", "à"));
        characterMap.Add(new KeyValuePair<string, string>("CC", "á"));
        characterMap.Add(new KeyValuePair<string, string>("CD", "â"));
        characterMap.Add(new KeyValuePair<string, string>("CE", "ã"));
        characterMap.Add(new KeyValuePair<string, string>("CF", "ä"));
        characterMap.Add(new KeyValuePair<string, string>("D0", "å"));
        characterMap.Add(new KeyValuePair<string, string>("D1", "æ"));
        characterMap.Add(new KeyValuePair<string, string>("D2", "ç"));
        characterMap.Add(new KeyValuePair<string, string>("D3", "è"));
        characterMap.Add(new KeyValuePair<string, string>("D4", "é"));
        characterMap.Add(new KeyValuePair<string, string>("D5", "ê"));
        characterMap.Add(new KeyValuePair<string, string>("D6", "ë"));
        characterMap.Add(new KeyValuePair<string, string>("D7", "ì"));
        characterMap.Add(new KeyValuePair<string, string>("D8", "í"));
        characterMap.Add(new KeyValuePair<string, string>("D9", "î"));
        characterMap.Add(new KeyValuePair<string, string>("DA", "ï"));
        characterMap.Add(new KeyValuePair<string, string>("DB", "ð"));
        characterMap.Add(new KeyValuePair<string, string>("DC", "ñ"));
        characterMap.Add(new KeyValuePair<string, string>("DD", "ò"));
        characterMap.Add(new KeyValuePair<string, string>("DE", "ó"));
        characterMap.Add(new KeyValuePair<string, string>("DF", "ô"));
        characterMap.Add(new KeyValuePair<string, string>("E0", "õ"));
        characterMap.Add(new KeyValuePair<string, string>("E1", "ö"));
        characterMap.Add(new KeyValuePair<string, string>("E2", "÷"));
        characterMap.Add(new KeyValuePair<string, string>("E3", "ø"));
        characterMap.Add(new KeyValuePair<string, string>("E4", "ù"));
        characterMap.Add(new KeyValuePair<string, string>("E5", "ú"));
        characterMap.Add(new KeyValuePair<string, string>("E6", "û"));
        characterMap.Add(new KeyValuePair<string, string>("E7", "ü"));
        characterMap.Add(new KeyValuePair<string, string>("E8", "ý"));
        characterMap.Add(new KeyValuePair<string, string>("E9", "þ"));
        characterMap.Add(new KeyValuePair<string, string>("EA", "ÿ"));
        characterMap.Add(new KeyValuePair<string, string>("EB", "\\"));
        characterMap.Add(new KeyValuePair<string, string>("EC", ":"));
        characterMap.Add(new KeyValuePair<string, string>("ED", "/"));
        string result = "";
        // Splitting keeps empty pieces, so a leading, trailing or doubled separator produces an
        // empty string that the lookup below then drops.
        IEnumerable<String> chars = encryptedFileName.Split(new Char[] { '\u0002' });
        foreach (var c in chars)
        {
            // Keys are matched with the default case-sensitive comparer, and a piece with no entry
            // adds nothing, so a name with one unknown piece out of five comes back four mapped
            // pieces long.
            if (characterMap.ContainsKey(c))
            {
                result += characterMap[c].ToString();
            }
        }
        return result;
    }
}
}
