/*
 * Stores and reads the data behind a folder tree: folders, the files in them with their per-block
 * btoz_record rows, a queue of file operations, contacts sorted into contact groups, and file
 * shares, all in a LocalDB database file. Each public method opens its own SqlConnection from the
 * static connection string, runs one command (two in InsertContact and RestoreFile) and disposes
 * the connection before returning, so no open connection carries over between calls. Reads come
 * back as DataTables filled from a SqlDataReader, while writes return a new identity value, an
 * affected-row count or nothing. Files and folders are mostly removed by setting is_deleted, which
 * most reads filter on, and queue rows move between text statuses such as Pending and Encoding.
 * Three private helpers turn comma-separated input into numbered parameters for SQL IN lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using System.Data.SqlClient;
using System.Data;
using System.Runtime.Remoting.Messaging;

namespace CybeRo
{
    public class Database
    {

        SqlConnection connection = new SqlConnection();
        /// <summary>
        /// LocalDB attaches the .mdf file kept in a fixed subfolder of the machine-wide application
        /// data folder and signs in with the current Windows account. The path is resolved once,
        /// when the class is first used, and every method builds a fresh SqlConnection from this
        /// string.
        /// </summary>
        private static readonly string _connectionString = @"Data Source=(LocalDB)\MSSQLLocalDB;AttachDbFilename=" + Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\MelveRix\\ArmorGuard\\storage\\localdb.mdf;Integrated Security=True";

        private static string AddInParameters<T>(SqlCommand cmd, string prefix, IEnumerable<T> values)
        {
            List<string> names = new List<string>();
            foreach (T value in values)
            {
                string name = prefix + names.Count;
                cmd.Parameters.AddWithValue(name, value);
                names.Add(name);
            }
            return string.Join(", ", names);
        }

        /// <summary>
        /// Turns text such as "3, 12,5" into 3, 12, 5; the spaces around each piece are trimmed
        /// before parsing. int.Parse throws FormatException on any piece that is empty or not a
        /// number, so a trailing comma like "3," fails. A null string throws before anything is
        /// parsed.
        /// </summary>
        private static int[] ParseIdList(string ids)
        {
            return ids.Split(',').Select(id => int.Parse(id.Trim())).ToArray();
        }

        /// <summary>
        /// Trims the value and, only when it is wrapped in single quotes, drops that outer pair and
        /// turns each doubled quote back into one. So " 'O''Brien' " becomes O'Brien and "
        /// 'Pending' " becomes Pending. A value with only one quote, such as "'a", is returned
        /// trimmed but otherwise unchanged.
        /// </summary>
        private static string UnquoteValue(string value)
        {
            string item = value.Trim();
            if (item.Length >= 2 && item[0] == '\'' && item[item.Length - 1] == '\'')
            {
                item = item.Substring(1, item.Length - 2).Replace("''", "'");
            }
            return item;
        }

        

        /* ********************* FOLDER ************************** */


        public DataTable GetBreadcrumbs(int CurrentFolder)
        {
            // Returns the chain of folders from CurrentFolder up to its top ancestor. The anchor
            // row is the folder itself, and each recursive step joins the previous row's parent_id
            // to a folder_id. The walk ends when a parent_id matches no folder. is_deleted is not
            // checked, so deleted ancestors still appear. An unknown id gives an empty table.
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();
                    // The final sort is on folder_id, not on depth in the chain. SQL Server's
                    // default recursion limit of 100 applies, so a chain deeper than that raises
                    // an error instead of returning rows.
                    string getQueryString = "With cte (folder_id, folder_name, parent_id) as (select folder_id, folder_name, parent_id from [folder] where folder_id = @folder_id union all select p.folder_id, p.folder_name, p.parent_id from [folder] p INNER JOIN cte on p.folder_id = cte.parent_id ) select * from cte order by folder_id";

                    SqlCommand cmd = new SqlCommand(getQueryString, sqlConnection);
                    cmd.Parameters.AddWithValue("@folder_id", CurrentFolder);
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    // DataTable.Load reads every row and column before the reader closes, so the
                    // returned table stays usable after the using block disposes the connection.
                    // Every read method below follows this same pattern.
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns live folders in one of two ways. With requestType "recent" it returns the five
        /// newest folders anywhere in the tree. With any other value it returns the direct children
        /// of CurrentFolder. Calling it with no arguments therefore lists the children whose
        /// parent_id is 0.
        /// </summary>
        public DataTable GetFolders(int CurrentFolder = 0, string requestType = "")
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    String getQueryString = "";

                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = sqlConnection;                
                    

                    // The comparison is ordinal and case-sensitive, so "Recent" or " recent" falls
                    // through to the per-parent branch.
                    if (requestType == "recent")
                    {
                        // FORMAT returns text, so created_on reaches the caller as a 12-hour
                        // string such as "03-14-2024 02:05 PM" rather than as a DateTime. The
                        // ORDER BY names the table's column, so it sorts on the stored date.
                        getQueryString = "SELECT TOP (5) folder_id, folder_name, block_length, block_length_value, encryption_type, customer_id, parent_id, FORMAT(created_on,'MM-dd-yyyy hh:mm tt') as created_on from [folder] WHERE is_deleted=0 ORDER BY [folder].created_on DESC";
                        cmd.CommandText = getQueryString;
                    }
                    else
                    {
                        // This branch has no ORDER BY and no row limit, so siblings come back in
                        // whatever order the server chooses.
                        getQueryString = "SELECT folder_id, folder_name, block_length, block_length_value, encryption_type, customer_id, parent_id, FORMAT(created_on,'MM-dd-yyyy hh:mm tt') as created_on from [folder] WHERE parent_id = @parent_id AND is_deleted=0";
                        cmd.CommandText = getQueryString;
                        cmd.Parameters.AddWithValue("@parent_id", CurrentFolder);
                    }

                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Looks for live folders in the same parent that already use this name. An empty table
        /// means the name is free there. Soft-deleted folders with the same name do not block it.
        /// </summary>
        public DataTable ValidateFolderName(int CurrentFolder, string folderName)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    String getQueryString = "";

                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = sqlConnection;

                    getQueryString = "SELECT * from [folder] WHERE folder_name=@folder_name AND parent_id = @parent_id AND is_deleted=0";
                    cmd.CommandText = getQueryString;
                    cmd.Parameters.AddWithValue("@parent_id", CurrentFolder);
                    cmd.Parameters.AddWithValue("@folder_name", folderName);

                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Renames the folder in place without checking for duplicates or for is_deleted; the
        /// duplicate test is the separate ValidateFolderName call. The UPDATE returns no result
        /// set, so the DataTable handed back has no columns and no rows.
        /// </summary>
        public DataTable renameFolder(int CurrentFolderId, string folderName)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    String getQueryString = "";

                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = sqlConnection;

                    getQueryString = "UPDATE [folder] SET folder_name=@folder_name WHERE folder_id = @folder_id";
                    cmd.CommandText = getQueryString;
                    cmd.Parameters.AddWithValue("@folder_id", CurrentFolderId);
                    cmd.Parameters.AddWithValue("@folder_name", folderName);

                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same test as ValidateFolderName, but for file names within folder_id. Only live files
        /// count, and an empty result means the name is unused in that folder.
        /// </summary>
        public DataTable ValidateFileName(int CurrentFolder, string fileName)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    String getQueryString = "";

                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = sqlConnection;

                    getQueryString = "SELECT * from [file] WHERE file_name=@file_name AND folder_id = @folder_id AND is_deleted=0";
                    cmd.CommandText = getQueryString;
                    cmd.Parameters.AddWithValue("@folder_id", CurrentFolder);
                    cmd.Parameters.AddWithValue("@file_name", fileName);

                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns one row per distinct block_size among live files, in ascending order. Each value
        /// matches the fileBits parameter of GetFileEncryptionBitsGroupSubBlocks.
        /// </summary>
        public DataTable GetFileEncryptionBitsGroup()
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();
                    string getQueryString = "SELECT DISTINCT block_size FROM dbo.[file] WHERE is_deleted=0 ORDER BY block_size";

                    SqlCommand cmd = new SqlCommand(getQueryString, sqlConnection);
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns one row per btoz_record belonging to a live file whose block_size equals
        /// fileBits. The file's a_record and block settings are repeated on each of its record
        /// rows. Rows are sorted by record_name in ascending order, so records from different files
        /// interleave when their names do.
        /// </summary>
        public DataTable GetFileEncryptionBitsGroupSubBlocks(long fileBits)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();
                    string getQueryString = "SELECT b2z.btoz_id, b2z.file_id, b2z.record_name, b2z.block_size, f.a_record,f.block_length, f.block_length_value, f.encryption_type FROM [file] f INNER JOIN btoz_record b2z ON (f.file_id=b2z.file_id) WHERE f.block_size = " + fileBits.ToString() + " AND f.is_deleted=0 ORDER BY b2z.record_name ASC";

                    SqlCommand cmd = new SqlCommand(getQueryString, sqlConnection);
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        


        /// <summary>
        /// Walks from folder_id up through its parents, as GetBreadcrumbs does, and reduces the
        /// chain to one row. That row holds the ids as a sorted comma list plus their count. For
        /// example, folder 9 under 4 under 1 gives folders "1,4,9" and totalfolders 3. An unknown
        /// id still gives one row, with folders NULL and totalfolders 0.
        /// </summary>
        public DataTable GetAllUnderTreeFolders(int folder_id)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();
                    string getQueryString = "With cte (folder_id, folder_name, parent_id) as (SELECT folder_id, folder_name, parent_id from [folder] where folder_id = @folder_id union all SELECT p.folder_id, p.folder_name, p.parent_id from [folder] p INNER JOIN cte on p.folder_id = cte.parent_id) SELECT STRING_AGG(folder_id, ',') WITHIN GROUP (ORDER BY folder_id) as folders, COUNT(folder_id) as totalfolders from cte";

                    SqlCommand cmd = new SqlCommand(getQueryString, sqlConnection);
                    cmd.Parameters.AddWithValue("@folder_id", folder_id);                 
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Walks downward, starting with folder_id itself and then repeatedly adding folders whose
        /// parent_id is already in the set. For example, 4 with children 7 and 8, where 8 has child
        /// 11, gives 4, 7, 8 and 11 in no guaranteed order. is_deleted is not checked.
        /// </summary>
        public DataTable GetAllSubFolders(int folder_id)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();
                    string getQueryString = "WITH RecursiveFolders AS (SELECT folder_id FROM dbo.folder WHERE folder_id = @folder_id UNION ALL SELECT f.folder_id FROM dbo.folder f INNER JOIN RecursiveFolders rf ON f.parent_id = rf.folder_id) SELECT folder_id FROM RecursiveFolders";

                    SqlCommand cmd = new SqlCommand(getQueryString, sqlConnection);
                    cmd.Parameters.AddWithValue("@folder_id", folder_id);
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Inserts one folder and returns the new folder_id, which the OUTPUT clause hands back as
        /// the single scalar. customer_id is not part of the insert.
        /// </summary>
        public int InsertFolder(Models.Folder folder)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand sc = new SqlCommand("" +
                        "INSERT INTO folder (folder_name, block_length, block_length_value, encryption_type, created_on, parent_id) " +
                        "output INSERTED.folder_id " +
                        "VALUES (@folder_name, @block_length, @block_length_value , @encryption_type, @created_on, @parent_id)", sqlConnection);

                    sc.Parameters.AddWithValue("@folder_name", folder.FolderName);
                    sc.Parameters.AddWithValue("@block_length", folder.BlockLength);
                    sc.Parameters.AddWithValue("@block_length_value", folder.BlockLengthValue);
                    sc.Parameters.AddWithValue("@encryption_type", folder.EncryptionType);
                    // created_on is sent as text in local time, formatted as year-month-day and
                    // 24-hour time; SQL Server converts that text to the column's type.
                    sc.Parameters.AddWithValue("@created_on", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sc.Parameters.AddWithValue("@parent_id", folder.ParentId);

                    // The cast unboxes the scalar, so it works only while folder_id is an int
                    // column; a bigint or null value would throw InvalidCastException.
                    return (int) sc.ExecuteScalar();              
                    
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Returns one row for a live folder, or an empty table when the id is unknown or
        /// soft-deleted. The columns and the created_on text format match GetFolders.
        /// </summary>
        public DataTable GetFolder(int folder_id)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("SELECT folder_id, folder_name, block_length, block_length_value, encryption_type, customer_id, parent_id, " +
                        "FORMAT(created_on,'MM-dd-yyyy hh:mm tt') as created_on FROM [folder] WHERE folder_id=@folder_id AND is_deleted=0", sqlConnection);

                    cmd.Parameters.AddWithValue("@folder_id", folder_id);                 
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;                    
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// folder_ids is a comma-separated id list, the same form GetAllUnderTreeFolders puts in
        /// its folders column. An aggregate with no GROUP BY always yields exactly one row. ISNULL
        /// turns the sums into 0 when no live file matches, and COUNT already gives 0 in that case.
        /// </summary>
        public DataTable GetAllUnderTreeFoldersFiles(string folder_ids)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("", sqlConnection);
                    string idList = AddInParameters(cmd, "@folder_id", ParseIdList(folder_ids));
                    cmd.CommandText = "SELECT COUNT(file_id) as total_files, ISNULL(SUM(no_of_blocks),0) as total_subblocks, ISNULL(SUM(file_size),0) as total_file_size " +
                        "FROM [file] WHERE folder_id IN (" + idList + ") AND is_deleted=0";

                    // The printed text shows the @folder_idN placeholders, not the ids bound to
                    // them.
                    Console.WriteLine(cmd.CommandText.ToString());
                   
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Soft-deletes every file and every folder whose id is in the comma list. It does not
        /// reach descendants by itself, so the list must already name each folder to be covered.
        /// </summary>
        public void DeleteAllSubFilesnFolders(string folder_IDs)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("", sqlConnection);
                    string idList = AddInParameters(cmd, "@folder_id", ParseIdList(folder_IDs));
                    // Both statements share the same numbered parameters and run as one batch
                    // without an explicit transaction, so each UPDATE commits on its own. Files
                    // are flagged first, then their folders.
                    cmd.CommandText = "UPDATE [file] SET is_deleted=1 WHERE folder_id IN (" + idList + "); UPDATE [folder] SET is_deleted=1 WHERE folder_id IN (" + idList + ")";
                    
                    SqlDataReader SqlRead = cmd.ExecuteReader();                   

                    SqlRead.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates one Pending queue row for each file in the listed folders through a single
        /// INSERT ... SELECT. Every new row gets the same source_file. Because status is Pending,
        /// getNextTaskFromQueue picks these rows up in filequeue_id order.
        /// </summary>
        public void QueueAllSubFiles(string folder_IDs, string filePath)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();             

                    SqlCommand cmd = new SqlCommand("", sqlConnection);
                    string idList = AddInParameters(cmd, "@folder_id", ParseIdList(folder_IDs));
                    // The constant columns give share_type 0, share_id 0, operation 1,
                    // encryption_type 0 and progress 0. block_length and block_length_value are
                    // copied from each file, and date_added is the server's CURRENT_TIMESTAMP
                    // rather than a local string.
                    String qrySWL = "INSERT INTO file_queue (file_id,  folder_id, share_type, share_id, operation, source_file, block_length, block_length_value, encryption_type, status, progress, date_added) SELECT file_id, folder_id,0,0, 1, @source_file as source_file, block_length, block_length_value, 0, 'Pending', 0, CURRENT_TIMESTAMP from [file] WHERE folder_id IN ("+ idList + ");";
                    Console.WriteLine(qrySWL);
                    cmd.CommandText = qrySWL;
                    // A null filePath is stored as SQL NULL; AddWithValue with a bare null would
                    // leave the parameter unsupplied and the command would fail.
                    cmd.Parameters.AddWithValue("@source_file", (object)filePath ?? DBNull.Value);
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    SqlRead.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /* ********************* FILE ************************** */

        public DataTable GetFile(int file_id)
        {
            // Returns one row for a live file, or an empty table when the id is unknown or
            // soft-deleted. uploaded_on is formatted as 12-hour text, while accessed_on keeps its
            // stored type.
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("SELECT file_id, starred, file_name, file_type, file_size, block_length, " +
                        "block_length_value, encryption_type, encryption_bits, no_of_blocks, block_size, folder_id, customer_id," +
                        " a_record, blocks_completed, encoding_progress, report_url, FORMAT(uploaded_on,'MM-dd-yyyy hh:mm tt') as uploaded_on, accessed_on from [file]"
                        + " WHERE file_id=@file_id AND is_deleted=0", sqlConnection);

                    cmd.Parameters.AddWithValue("@file_id", file_id);
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Returns the active queue row with the lowest filequeue_id, or an empty table when none
        /// is active. Pending is not in the list, so queued-but-unstarted work does not count. The
        /// LEFT OUTER JOIN keeps queue rows whose file_id matches no file, with the file columns
        /// set to NULL.
        /// </summary>
        public DataTable GetCurrentTask()
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();                   

                    SqlCommand cmd = new SqlCommand("SELECT TOP (1) fq.*,f.customer_id, f.file_name, f.file_type from [file_queue] fq LEFT OUTER JOIN [file] f  ON (fq.file_id=f.file_id) WHERE fq.status IN ('In Progress', 'Encoding', 'Decoding', 'Uploading', 'Downloading') ORDER BY fq.filequeue_id", sqlConnection);             


                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Only flags the file. getDeletedFiles lists it afterwards, RestoreFile clears the flag,
        /// and DeleteFilePermanentaly removes the row.
        /// </summary>
        public void DeleteFile(int file_id)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("UPDATE [file] SET is_deleted=1"
                       + " WHERE file_id=@file_id", sqlConnection);

                    cmd.Parameters.AddWithValue("@file_id", file_id);
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    SqlRead.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns up to 16 live files linked through file_share to contact_id. The link column
        /// depends on requestType: "with_me" matches file_share.owner_id and any other value
        /// matches file_share.contact_id. There is no ORDER BY, so which 16 rows come back is up to
        /// the server. block_size is returned as text such as "256 bits".
        /// </summary>
        public DataTable GetFilesByContact(string Token, int contact_id, string requestType)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    String getQueryString = "";

                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = sqlConnection;


                    if (requestType == "with_me")
                    {
                        getQueryString = "SELECT TOP (16) file_id, starred, file_name, file_type, file_size, block_length, block_length_value, encryption_type, encryption_bits, " +
                                        "no_of_blocks, CONCAT(block_size,' bits') as block_size, folder_id, a_record, customer_id,report_url, FORMAT(uploaded_on,'MM-dd-yyyy hh:mm tt') as uploaded_on, accessed_on, " +
                                        "(SELECT CONCAT(firstname,' ',lastname) FROM [contact] where contact_id=customer_id) as name " +
                                        "FROM [file] WHERE file_id IN (SELECT file_id FROM [file_share] WHERE owner_id=" + contact_id + ") AND is_deleted=0";

                        Console.WriteLine(getQueryString);
                        Console.WriteLine(contact_id);
                    }
                    else
                    {
                        getQueryString = "SELECT TOP (16) file_id, starred, file_name, file_type, file_size, block_length, block_length_value, encryption_type, encryption_bits, " +
                                        "no_of_blocks, CONCAT(block_size,' bits') as block_size, folder_id, a_record, customer_id,report_url, FORMAT(uploaded_on,'MM-dd-yyyy hh:mm tt') as uploaded_on, accessed_on, " +
                                        "(SELECT CONCAT(firstname,' ',lastname) FROM [contact] where contact_id=customer_id) as name " +
                                        "FROM [file] WHERE file_id IN (SELECT file_id FROM [file_share] WHERE contact_id=" + contact_id + ") AND is_deleted=0";
                    }


                    cmd.CommandText = getQueryString;
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// In "recent" mode folder_id is ignored. The sort on the stored uploaded_on is descending,
        /// so TOP (5) takes the five latest uploads among live files. The name column is NULL when
        /// customer_id matches no contact.
        /// </summary>
        public DataTable GetFiles(string Token, int folder_id, string requestType)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    String getQueryString = "";

                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = sqlConnection;


                    if (requestType == "recent")
                    {
                        getQueryString = "SELECT TOP (5) file_id, starred, file_name, file_type, file_size, block_length, block_length_value, encryption_type, encryption_bits, " +
                                        "no_of_blocks, CONCAT(block_size,' bits') as block_size, folder_id, a_record, customer_id,report_url, FORMAT(uploaded_on,'MM-dd-yyyy hh:mm tt') as uploaded_on, accessed_on, " +
                                        "(SELECT CONCAT(firstname,' ',lastname) FROM [contact] where contact_id=customer_id) as name " +
                                        "FROM [file] WHERE is_deleted=0 ORDER BY [file].uploaded_on DESC";
                        cmd.CommandText = getQueryString;
                    }
                    else
                    {
                        // Outside "recent" mode this returns every live file in folder_id, with no
                        // row limit and no ordering.
                        getQueryString = "SELECT file_id, starred, file_name, file_type, file_size, block_length, block_length_value, encryption_type, encryption_bits, " +
                                        "no_of_blocks, CONCAT(block_size,' bits') as block_size, folder_id, a_record, customer_id,report_url, FORMAT(uploaded_on,'MM-dd-yyyy hh:mm tt') as uploaded_on, accessed_on, " +
                                        "(SELECT CONCAT(firstname,' ',lastname) FROM [contact] where contact_id=customer_id) as name " +
                                        "FROM [file] WHERE folder_id=@folder_id AND is_deleted=0";
                        cmd.CommandText = getQueryString;
                        cmd.Parameters.AddWithValue("@folder_id", folder_id);
                    }

                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Returns every live file with no other filter. file_size and encryption_bits come back as
        /// text ending in " kb", and uploaded_on keeps its stored type rather than the formatted
        /// text used by GetFiles.
        /// </summary>
        public DataTable GetShared(string Token)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();
                    SqlCommand cmd = new SqlCommand("SELECT file_id, starred, file_name, file_type, CONCAT(file_size,' kb') as file_size, " +
                        "CONCAT(encryption_bits,' kb') as encryption_bits, no_of_blocks, CONCAT(block_size,' bits') as block_size, folder_id, customer_id, " +
                        "uploaded_on, accessed_on from [file] WHERE is_deleted=0", sqlConnection);

                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Same columns and formatting as GetShared, limited to live files whose starred column
        /// equals 1.
        /// </summary>
        public DataTable GetStarred(string Token)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("SELECT file_id, starred, file_name, file_type, CONCAT(file_size,' kb') as file_size, " +
                        "CONCAT(encryption_bits,' kb') as encryption_bits, no_of_blocks, CONCAT(block_size,' bits') as block_size, folder_id, customer_id, " +
                        "uploaded_on, accessed_on from [file] WHERE starred=@starred AND is_deleted=0", sqlConnection);

                    cmd.Parameters.AddWithValue("@starred", 1);
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Returns every btoz_record row for the file in server order, without checking whether the
        /// file is soft-deleted.
        /// </summary>
        public DataTable GetBtoZRecords(string Token, int file_id)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("SELECT * from [btoz_record]"
                        + " WHERE file_id=@file_id", sqlConnection);

                    cmd.Parameters.AddWithValue("@file_id", file_id);
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Returns the blocklength rows whose status equals 0.
        /// </summary>
        public DataTable GetBlockLengths()
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("SELECT * from [blocklength]"
                        + " WHERE status=@status", sqlConnection);

                    cmd.Parameters.AddWithValue("@status", 0);
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Inserts one file row and returns its new file_id through the OUTPUT clause. Each
        /// property is bound with AddWithValue, so a null reference value leaves its parameter
        /// unsupplied and the INSERT fails. Optional columns need DBNull.Value instead.
        /// </summary>
        public int InsertFile(Models.File file)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand sc = new SqlCommand("" +
                        "INSERT INTO [file] (file_name, file_type, file_size, block_length, block_length_value, encryption_type, encryption_bits, no_of_blocks, " +
                        "block_size, folder_id, customer_id, a_record, blocks_completed, encoding_progress, report_url,uploaded_on) " +
                        "output INSERTED.file_id " +
                        "VALUES (@file_name, @file_type, @file_size, @block_length, @block_length_value , @encryption_type, @encryption_bits, @no_of_blocks, " +
                        "@block_size, @folder_id, @customer_id, @a_record, @blocks_completed, @encoding_progress, @report_url, @uploaded_on)"
                        , sqlConnection);

                    sc.Parameters.AddWithValue("@file_name", file.file_name);
                    sc.Parameters.AddWithValue("@file_type", file.file_type);
                    sc.Parameters.AddWithValue("@file_size", file.file_size);

                    sc.Parameters.AddWithValue("@block_length", file.BlockLength);
                    sc.Parameters.AddWithValue("@block_length_value", file.BlockLengthValue);
                    sc.Parameters.AddWithValue("@encryption_type", file.EncryptionType);

                    sc.Parameters.AddWithValue("@encryption_bits", file.encryption_bits);
                    sc.Parameters.AddWithValue("@no_of_blocks", file.no_of_blocks);

                    sc.Parameters.AddWithValue("@block_size", file.block_size);
                    sc.Parameters.AddWithValue("@folder_id", file.folder_id);
                    sc.Parameters.AddWithValue("@customer_id", file.customer_id);

                    sc.Parameters.AddWithValue("@a_record", file.a_record);

                    sc.Parameters.AddWithValue("@blocks_completed", file.blocks_completed);
                    sc.Parameters.AddWithValue("@encoding_progress", file.encoding_progress);

                    sc.Parameters.AddWithValue("@report_url", file.report_url);
                    sc.Parameters.AddWithValue("@uploaded_on", file.uploaded_on);

                    // The unboxing cast needs file_id to be an int column. The later
                    // Convert.ToInt32 returns the same number.
                    int returnVal =  (int) sc.ExecuteScalar();
                    Console.WriteLine("----------------- "+returnVal.ToString()+" -------------------");
                    return Convert.ToInt32(returnVal);


                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Adds one btoz_record row for a file. ExecuteNonQuery returns the affected count, which
        /// is 1 when the insert succeeds.
        /// </summary>
        public int InsertBtoZRecords(Models.BtoZRecords B2Z)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();
                    SqlCommand cmd = new SqlCommand("INSERT INTO btoz_record (file_id, record_name, block_size) VALUES (@file_id, @record_name, @block_size)", sqlConnection);
                    cmd.Parameters.AddWithValue("@file_id", B2Z.file_id);
                    cmd.Parameters.AddWithValue("@record_name", B2Z.record_name);
                    cmd.Parameters.AddWithValue("@block_size", B2Z.block_size);
                    return cmd.ExecuteNonQuery();

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Moves one file by changing its folder_id. The result is the affected count: 1 when the
        /// file exists and 0 when no file_id matches. Neither folder is checked for existence or
        /// deletion.
        /// </summary>
        public int moveFile(int from, int to)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();
                    SqlCommand cmd = new SqlCommand("UPDATE [file] SET folder_id=@to WHERE file_id=@from", sqlConnection);

                    cmd.Parameters.AddWithValue("@to", to);
                    cmd.Parameters.AddWithValue("@from", from);

                    return cmd.ExecuteNonQuery();

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Moves one folder under a new parent by changing parent_id, returning 1 or 0 as moveFile
        /// does. Its descendants follow automatically, because they point to it by id.
        /// </summary>
        public int moveFolder(int from, int to)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();
                    SqlCommand cmd = new SqlCommand("UPDATE [folder] SET parent_id=@to WHERE folder_id=@from", sqlConnection);

                    cmd.Parameters.AddWithValue("@to", to);
                    cmd.Parameters.AddWithValue("@from", from);

                    return cmd.ExecuteNonQuery();

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public int AddFileInQueue(Models.FileQueue filequeue)
        {
            try
            {

                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand sc = new SqlCommand("" +
                        "INSERT INTO file_queue (file_id, folder_id, share_type, share_id, operation, source_file, block_length, block_length_value, encryption_type, status, progress, date_added) " +
                        "VALUES (@file_id, @folder_id, @share_type, @share_id, @operation, @source_file, @block_length, @block_length_value , @encryption_type, @status, @progress, @date_added)"
                        , sqlConnection);

                    sc.Parameters.AddWithValue("@file_id", filequeue.FileId);
                    sc.Parameters.AddWithValue("@folder_id", filequeue.FolderId);
                    sc.Parameters.AddWithValue("@share_type", filequeue.ShareType);
                    sc.Parameters.AddWithValue("@share_id", filequeue.ShareId);
                    sc.Parameters.AddWithValue("@operation", filequeue.Operation);
                    sc.Parameters.AddWithValue("@source_file", filequeue.SourceFile);
                    sc.Parameters.AddWithValue("@block_length", filequeue.BlockLength);
                    sc.Parameters.AddWithValue("@block_length_value", filequeue.BlockLengthValue);
                    sc.Parameters.AddWithValue("@encryption_type", filequeue.EncryptionType);
                    sc.Parameters.AddWithValue("@status", filequeue.Status);
                    sc.Parameters.AddWithValue("@progress", filequeue.Progress);
                    // date_added is local time as text. Rows queued by QueueAllSubFiles use the
                    // server clock instead.
                    sc.Parameters.AddWithValue("@date_added", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    return Convert.ToInt32(sc.ExecuteScalar());

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Updates one queue row asynchronously. An empty Status changes only progress, so (42, "",
        /// 60) leaves the status alone. A non-empty one, such as (42, "Encoding", 10), sets both.
        /// The check is against the empty string only, so a null Status goes to the two-column
        /// branch.
        /// </summary>
        public async Task UpdateFileInQueue(int FileQueue_id, String Status, int Progress)
        {
            try
            {

                using (SqlConnection connection = new SqlConnection(_connectionString))
                {
                    await connection.OpenAsync();
                    String qry = "";

                    if (Status == "") {
                        qry = "UPDATE [file_queue] set progress = @progress WHERE filequeue_id=@filequeue_id";
                    }
                    else
                    {
                        qry = "UPDATE [file_queue] set status = @status, progress = @progress WHERE filequeue_id=@filequeue_id";
                    }

                    SqlCommand cmd = new SqlCommand(qry, connection);

                    // @status is added only for the query that names it; the progress-only query
                    // has no @status placeholder.
                    if (Status != "")
                    {
                        cmd.Parameters.AddWithValue("@status", Status);
                    }                
                    cmd.Parameters.AddWithValue("@progress", Progress);
                    cmd.Parameters.AddWithValue("@filequeue_id", FileQueue_id);

                    await cmd.ExecuteNonQueryAsync();

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gives every Pending or Encoding queue row the supplied status. Rows that are Uploading,
        /// Downloading, Decoding or In Progress keep their status, and progress is left unchanged.
        /// </summary>
        public void CancelFilesInQueue(String Status)
        {
            try
            {

                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();
                    String qry = "UPDATE [file_queue] set status = @status WHERE status IN ('Pending','Encoding')";

                    SqlCommand cmd = new SqlCommand(qry, sqlConnection);
                    cmd.Parameters.AddWithValue("@status", Status);
                    cmd.ExecuteNonQuery();

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string getQueueTargetPath(int CurrentFolder)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    // Builds a readable path from the folder and its ancestors, joined with " > "
                    // in folder_id order. For example, ids 1, 4, 9 named Root, Docs, Reports give
                    // "Root > Docs > Reports".
                    SqlCommand cmd = new SqlCommand("With cte (folder_id, folder_name, parent_id) as (SELECT folder_id, folder_name, parent_id from [folder] where folder_id = @folder_id union all SELECT p.folder_id, p.folder_name, p.parent_id from [folder] p INNER JOIN cte on p.folder_id = cte.parent_id) SELECT STRING_AGG(folder_name, ' > ') WITHIN GROUP (ORDER BY folder_id) as target_path from cte", sqlConnection);
                    cmd.Parameters.AddWithValue("@folder_id", CurrentFolder);

                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    // The aggregate always returns one row. For an unknown folder, target_path is
                    // NULL, and DBNull.ToString() turns it into an empty string, so callers get ""
                    // either way.
                    if (dt.Rows.Count > 0)
                    {
                        return dt.Rows[0]["target_path"].ToString();
                    }

                    return "";

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public DataTable getUploadQueue(string filter_column, string filter_value)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();
                    String qry = "";

                    SqlCommand cmd = new SqlCommand("", sqlConnection);

                    if (filter_value == "")
                    {
                        qry = "SELECT * from [file_queue]";
                    }
                    else
                    {
                        // Splitting happens before unquoting, so a quoted value containing a
                        // comma, such as 'a,b', is split into two pieces and matched as two
                        // separate values.
                        string valueList = AddInParameters(cmd, "@filter_value", filter_value.Split(',').Select(UnquoteValue));
                        // The column name cannot be a parameter. It is wrapped in brackets with
                        // each ] doubled, so "status" becomes [status] and the name stays a single
                        // identifier.
                        qry = "SELECT * from [file_queue] WHERE [" + filter_column.Replace("]", "]]") + "] IN (" + valueList + ")";
                    }

                    cmd.CommandText = qry;

                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;

                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Returns every soft-deleted file with all its columns; these are the rows RestoreFile or
        /// DeleteFilePermanentaly act on.
        /// </summary>
        public DataTable getDeletedFiles()
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();
                    String qry = "SELECT * from [file] WHERE is_deleted=1";

                    SqlCommand cmd = new SqlCommand(qry, sqlConnection);

                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the Pending row with the lowest filequeue_id, so work is taken in insertion
        /// order. The result is an empty table when nothing is pending, and customer_id is NULL
        /// when the file row is missing.
        /// </summary>
        public DataTable getNextTaskFromQueue()
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();
                    String qry = "SELECT TOP (1) fq.*,f.customer_id from [file_queue] fq LEFT OUTER JOIN [file] f  ON (fq.file_id=f.file_id) WHERE fq.status = 'Pending' ORDER BY fq.filequeue_id";

                    SqlCommand cmd = new SqlCommand(qry, sqlConnection);

                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;

                }
            }
            catch (Exception)
            {
                throw;
            }

            
        }

        /// <summary>
        /// Puts every row in one of the five active statuses back to Pending with progress 0. These
        /// are the same statuses GetCurrentTask looks for, so afterwards getNextTaskFromQueue
        /// offers those rows again.
        /// </summary>
        public DataTable updateQueueAnyInprogress()
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();
                    String qry = "UPDATE [file_queue] SET status = 'Pending', progress=0 WHERE status IN ('In Progress', 'Uploading', 'Downloading', 'Encoding', 'Decoding')";

                    SqlCommand cmd = new SqlCommand(qry, sqlConnection);

                    // The UPDATE has no result set, so the returned DataTable is always empty.
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        // Contact Group

        public DataTable ValidateContactGroupName(string contactgroupName)
        {
            // Returns the contact groups with exactly this name; an empty table means the name is
            // not yet used.
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    String getQueryString = "";

                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = sqlConnection;

                    getQueryString = "SELECT * from [contact_group] WHERE contact_group_name=@contact_group_name";
                    cmd.CommandText = getQueryString;                    
                    cmd.Parameters.AddWithValue("@contact_group_name", contactgroupName);

                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public int InsertContactGroup(Models.ContactGroup contactgroup)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("INSERT INTO contact_group (contact_group_name) VALUES (@contact_group_name)", sqlConnection);
                    cmd.Parameters.AddWithValue("@contact_group_name", contactgroup.ContactGroupName);                   
                    return Convert.ToInt32(cmd.ExecuteScalar());

                }
            }
            catch (Exception)
            {
                throw;
            }


        }

        /// <summary>
        /// Returns every contact group row in server order.
        /// </summary>
        public DataTable GetContactGroups()
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("SELECT * from [contact_group]", sqlConnection);                    

                    
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;

                }
            }
            catch (Exception)
            {
                throw;
            }


        }

        // Contact

        public DataTable ValidateContactExist(string email)
        {
            // Returns the contacts whose email equals the argument, without checking status, so
            // contacts marked deleted still match.
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    String getQueryString = "";

                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = sqlConnection;

                    getQueryString = "SELECT * from [contact] WHERE email=@email";
                    cmd.CommandText = getQueryString;
                    cmd.Parameters.AddWithValue("@email", email);

                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds a contact with its caller-supplied ContactId, then links it to a group for
        /// current_customer_id. The two inserts share one connection but no transaction. If the
        /// second insert fails, the contact row stays without a group, and GetContacts' inner joins
        /// then hide it.
        /// </summary>
        public int InsertContact(Models.Contact contact, int contact_group_id, String current_customer_id)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("INSERT INTO contact (contact_id,firstname, lastname, email, token, status, created_at) " +
                        " VALUES (@contact_id, @firstname, @lastname, @email , @token, @status, @created_at)"
                        , sqlConnection);

                    cmd.Parameters.AddWithValue("@contact_id", contact.ContactId);
                    cmd.Parameters.AddWithValue("@firstname", contact.Firstname);
                    cmd.Parameters.AddWithValue("@lastname", contact.Lastname);
                    cmd.Parameters.AddWithValue("@email", contact.Email);
                    cmd.Parameters.AddWithValue("@token", contact.Token);
                    // status is stored as the text "true". DeleteContact writes "false", and
                    // GetContacts filters on this same text.
                    cmd.Parameters.AddWithValue("@status", "true");
                    cmd.Parameters.AddWithValue("@created_at", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    
                    cmd.ExecuteNonQuery();


                    SqlCommand cmdContactGroup = new SqlCommand("INSERT INTO contact_to_contact_group (customer_id,contact_id, contact_group_id) VALUES (@current_customer_id, @contact_id, @contact_group_id)"
                        , sqlConnection);

                    cmdContactGroup.Parameters.AddWithValue("@current_customer_id", current_customer_id);
                    cmdContactGroup.Parameters.AddWithValue("@contact_id", contact.ContactId);
                    cmdContactGroup.Parameters.AddWithValue("@contact_group_id", contact_group_id);


                    cmdContactGroup.ExecuteNonQuery();

                    // Returns the id the caller supplied, converted with Convert.ToInt32, rather
                    // than a value read back from the database.
                    return Convert.ToInt32(contact.ContactId);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Marks the contact as deleted by setting status to the text "false". The row itself and
        /// its group links remain.
        /// </summary>
        public void DeleteContact(int contact_id)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand(string.Format("UPDATE [contact] SET status='{0}'" +
                        " WHERE contact_id=@contact_id", "false"), sqlConnection);

                    cmd.Parameters.AddWithValue("@contact_id", contact_id);
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    SqlRead.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Lists contacts whose status text equals the argument, with their group names. The
        /// default "true" gives active contacts, and "false" gives ones removed by DeleteContact. A
        /// contact linked to several groups appears once per group. A null status is bound as "",
        /// which matches only an empty status.
        /// </summary>
        public DataTable GetContacts(int contact_group_id = 0, String status = "true")
        {            
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    String sql = "";

                    // contact_group_id 0 means no group filter; any other value keeps only that
                    // group's links.
                    if (contact_group_id == 0)
                    {
                        sql = "SELECT c.contact_id,CONCAT(c.firstname,' ',c.lastname) as contact_name, email, contact_group_name from [contact] c INNER JOIN contact_to_contact_group cc ON (c.contact_id = cc.contact_id) INNER JOIN contact_group cg ON (cc.contact_group_id = cg.contact_group_id) WHERE c.status = @status";
                    }
                    else
                    {
                        sql = string.Format("SELECT c.contact_id,CONCAT(c.firstname,' ',c.lastname) as contact_name,email,  contact_group_name from [contact] c INNER JOIN contact_to_contact_group cc ON (c.contact_id = cc.contact_id) INNER JOIN contact_group cg ON (cc.contact_group_id = cg.contact_group_id) WHERE cc.contact_group_id = {0} AND c.status = @status", contact_group_id);
                    }

                    SqlCommand cmd = new SqlCommand(sql, sqlConnection);
                    cmd.Parameters.AddWithValue("@status", status ?? "");
                    
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Lists the contacts that have a file_share row for file_id, along with their group names.
        /// A contact appears once for each combination of its group links and its share rows for
        /// that file. The integer is formatted into a quoted literal, and SQL Server converts it
        /// back to a number for the comparison.
        /// </summary>
        public DataTable GetSharedWithContacts(int file_id = 0)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    String sql = "";                    

                    sql = string.Format("SELECT c.contact_id,CONCAT(c.firstname,' ',c.lastname) as contact_name, email, contact_group_name from [contact] c INNER JOIN [contact_to_contact_group]  cc ON (c.contact_id = cc.contact_id) INNER JOIN [contact_group] cg ON (cc.contact_group_id = cg.contact_group_id) INNER JOIN [file_share] fs ON (fs.contact_id=c.contact_id) WHERE fs.file_id = '{0}'", file_id);                    

                    SqlCommand cmd = new SqlCommand(sql, sqlConnection);

                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(SqlRead);
                    SqlRead.Close();

                    return dt;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds one share row with shared_on as local time text. Nothing here stops the same file
        /// and contact from being shared twice.
        /// </summary>
        public void AddFileShare(int file_id, int owner_id, int contact_id)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("INSERT INTO file_share (file_id, owner_id, contact_id, shared_on) values(@file_id, @owner_id, @contact_id, @shared_on)", sqlConnection);
                    cmd.Parameters.AddWithValue("@file_id", file_id);
                    cmd.Parameters.AddWithValue("@owner_id", owner_id);
                    cmd.Parameters.AddWithValue("@contact_id", contact_id);
                    cmd.Parameters.AddWithValue("@shared_on", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    cmd.ExecuteNonQuery();

                }

            }
            catch (Exception)
            {
                throw;
            }


        }

        /// <summary>
        /// Removes every file_share row for the file, so AddFileShare calls that follow rebuild
        /// that file's share list from scratch.
        /// </summary>
        public void clearFileSharesFirst(string file_id)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("DELETE FROM [file_share] WHERE file_id = @file_id", sqlConnection);
                    // A null file_id is bound as SQL NULL, and "file_id = NULL" matches no row, so
                    // nothing is deleted.
                    cmd.Parameters.AddWithValue("@file_id", (object)file_id ?? DBNull.Value);

                   
                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    SqlRead.Close();

                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Clears is_deleted on the file, then calls a stored procedure on the same connection with
        /// that file_id and a folder_status of "0". The two steps run without a transaction, so the
        /// file stays restored if the procedure call throws.
        /// </summary>
        public void RestoreFile(string file_id)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("UPDATE [file] set is_deleted=0 WHERE file_id = @file_id", sqlConnection);
                    cmd.Parameters.AddWithValue("@file_id", (object)file_id ?? DBNull.Value);
                    SqlDataReader SqlRead = cmd.ExecuteReader();
                    SqlRead.Close();

                    using (SqlCommand command = new SqlCommand("MarkFolderAndDescendantsAsDeleted", sqlConnection))
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.Add(new SqlParameter("@file_id", file_id));
                        command.Parameters.Add(new SqlParameter("@folder_status", "0"));

                        command.ExecuteNonQuery();
                    }

                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Removes the file row itself rather than flagging it, so RestoreFile has nothing left to
        /// undo afterwards.
        /// </summary>
        public void DeleteFilePermanentaly(string file_id)
        {
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(_connectionString))
                {
                    sqlConnection.Open();

                    SqlCommand cmd = new SqlCommand("DELETE FROM [file] WHERE file_id=@file_id", sqlConnection);
                    cmd.Parameters.AddWithValue("@file_id", file_id);

                    SqlDataReader SqlRead = cmd.ExecuteReader();

                    SqlRead.Close();

                }

            }
            catch (Exception)
            {
                throw;
            }


        }


    }
}
