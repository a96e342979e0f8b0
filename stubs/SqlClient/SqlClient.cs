// Stand-in for SQL Server LocalDB, reached through System.Data.SqlClient: only the members that
// Database.cs calls. It hands every command on to SQLite (Mono's Mono.Data.Sqlite) in the file that
// the connection string's AttachDbFilename names, creates that file from CybeRoModels/schema.sql
// when it does not exist yet, and translates the T-SQL that Database.cs uses.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    /// <summary>
    /// Each SqlConnection opens its own SQLite connection on the file that AttachDbFilename names,
    /// with a 30-second busy timeout. The schema is created only when that file is absent, under a
    /// lock shared by all connections. SqlCommand builds a fresh SqliteCommand on each execution
    /// from its text, or from a stored procedure's saved body, after Translate rewrites it.
    /// SqlDataReader passes every call on to SQLite's reader.
    /// </summary>
    internal class SqlConnection : IDisposable
    {
        private static readonly object CreateLock = new object();
        private readonly string path;
        internal SqliteConnection Inner;

        static SqlConnection()
        {
            SqliteFunction.RegisterFunction(typeof(ConcatFunction));
            SqliteFunction.RegisterFunction(typeof(FormatFunction));
            SqliteFunction.RegisterFunction(typeof(StringAggFunction));
        }

        public SqlConnection()
        {
        }

        public SqlConnection(string connectionString)
        {
            // Only AttachDbFilename is read. Every other connection-string key, such as Data
            // Source, is ignored, whereas SqlClient uses those keys to reach the server.
            path = Regex.Match(connectionString, "AttachDbFilename=([^;]*)").Groups[1].Value.Replace('\\', '/');
        }

        public void Open()
        {
            lock (CreateLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                bool create = !File.Exists(path);
                Inner = new SqliteConnection("Data Source=" + path);
                Inner.Open();
                Run("PRAGMA busy_timeout=30000");
                if (create)
                {
                    CreateSchema();
                }
            }
        }

        /// <summary>
        /// Opens synchronously and returns a completed task, unlike SqlClient's OpenAsync.
        /// </summary>
        public Task OpenAsync()
        {
            Open();
            return Task.FromResult(0);
        }

        public void Dispose()
        {
            Inner?.Dispose();
        }

        /// <summary>
        /// Runs schema.sql batch by batch (GO ends a batch). A procedure is kept in the table
        /// sql_procedure, so that a StoredProcedure command can run its body later.
        /// </summary>
        private void CreateSchema()
        {
            string script;
            using (var reader = new StreamReader(typeof(SqlConnection).Assembly.GetManifestResourceStream("CybeRo.schema.sql")))
            {
                script = reader.ReadToEnd();
            }
            using (var transaction = Inner.BeginTransaction())
            {
                Run("CREATE TABLE sql_procedure (name TEXT PRIMARY KEY, body TEXT)");
                foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline).Where(b => b.Trim() != ""))
                {
                    Match procedure = Regex.Match(batch, @"CREATE PROCEDURE (\w+).*?\bAS\s+BEGIN(.*)END", RegexOptions.Singleline);
                    if (procedure.Success)
                    {
                        Run("INSERT INTO sql_procedure (name, body) VALUES (@name, @body)", new SqliteParameter("@name", procedure.Groups[1].Value), new SqliteParameter("@body", procedure.Groups[2].Value));
                    }
                    else
                    {
                        Run(Regex.Replace(batch, @"INT IDENTITY\(1,1\) PRIMARY KEY", "INTEGER PRIMARY KEY AUTOINCREMENT"));
                    }
                }
                transaction.Commit();
            }
        }

        private void Run(string sql, params SqliteParameter[] parameters)
        {
            using (var command = new SqliteCommand(sql, Inner))
            {
                command.Parameters.AddRange(parameters);
                command.ExecuteNonQuery();
            }
        }
    }

    internal class SqlParameter
    {
        public string ParameterName { get; }
        public object Value { get; }

        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }
    }

    internal class SqlParameterCollection : IEnumerable<SqlParameter>
    {
        private readonly List<SqlParameter> parameters = new List<SqlParameter>();

        public SqlParameter Add(SqlParameter parameter)
        {
            parameters.Add(parameter);
            return parameter;
        }

        public SqlParameter AddWithValue(string parameterName, object value)
        {
            return Add(new SqlParameter(parameterName, value));
        }

        public IEnumerator<SqlParameter> GetEnumerator() => parameters.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal class SqlCommand : IDisposable
    {
        public SqlConnection Connection { get; set; }
        public string CommandText { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        public SqlCommand()
        {
        }

        public SqlCommand(string commandText, SqlConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public SqlDataReader ExecuteReader() => new SqlDataReader(Build().ExecuteReader());

        public int ExecuteNonQuery()
        {
            using (var command = Build())
            {
                return command.ExecuteNonQuery();
            }
        }

        public Task<int> ExecuteNonQueryAsync() => Task.FromResult(ExecuteNonQuery());

        /// <summary>
        /// SQLite's integers are 64-bit; a value that fits comes back as Int32, as an INT column's
        /// value does from SQL Server.
        /// </summary>
        public object ExecuteScalar()
        {
            using (var command = Build())
            {
                object value = command.ExecuteScalar();
                return value is long number && number >= int.MinValue && number <= int.MaxValue ? (int)number : value;
            }
        }

        /// <summary>
        /// Does nothing, because Build makes a new SqliteCommand on every call, so this object
        /// holds no SQLite resource of its own.
        /// </summary>
        public void Dispose()
        {
        }

        private SqliteCommand Build()
        {
            string sql = CommandText;
            if (CommandType == CommandType.StoredProcedure)
            {
                // SqlClient would call the procedure on the server. Here its saved body runs as
                // ordinary SQL, with the command's parameters bound by name.
                using (var lookup = new SqliteCommand("SELECT body FROM sql_procedure WHERE name = @name", Connection.Inner))
                {
                    lookup.Parameters.AddWithValue("@name", CommandText);
                    sql = (string)lookup.ExecuteScalar() ?? throw new InvalidOperationException("No procedure " + CommandText);
                }
            }
            var command = new SqliteCommand(Translate(sql), Connection.Inner);
            foreach (SqlParameter parameter in Parameters)
            {
                // A null Value is sent as NULL, whereas SqlClient treats a null Value as a
                // parameter that was not supplied.
                command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>
        /// TOP (n) becomes LIMIT n, OUTPUT INSERTED.column becomes RETURNING column, STRING_AGG's
        /// WITHIN GROUP (ORDER BY y) becomes its third argument, ISNULL becomes IFNULL and the dbo.
        /// prefix goes.
        /// </summary>
        internal static string Translate(string sql)
        {
            string limit = null, returning = null;
            // Only TOP with a numeric literal in parentheses is rewritten. SQL Server's TOP n
            // without parentheses, or TOP (@n), passes through to SQLite unchanged.
            sql = Regex.Replace(sql, @"\bTOP\s*\((\d+)\)", m => { limit = m.Groups[1].Value; return ""; }, RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bOUTPUT\s+INSERTED\.(\w+)", m => { returning = m.Groups[1].Value; return ""; }, RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bSTRING_AGG\(([^,]+),\s*('[^']*')\)\s*WITHIN\s+GROUP\s*\(\s*ORDER\s+BY\s+([^)]+)\)", "STRING_AGG($1, $2, $3)", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bISNULL\(", "IFNULL(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bdbo\.", "", RegexOptions.IgnoreCase);
            if (returning != null)
            {
                sql = sql.TrimEnd(' ', ';') + " RETURNING " + returning;
            }
            if (limit != null)
            {
                sql = sql.TrimEnd(' ', ';') + " LIMIT " + limit;
            }
            return sql;
        }
    }

    /// <summary>
    /// Reads SQLite's rows as they come; DataTable.Load takes it as any data reader.
    /// </summary>
    internal class SqlDataReader : Common.DbDataReader
    {
        private readonly Common.DbDataReader r;

        internal SqlDataReader(Common.DbDataReader reader)
        {
            r = reader;
        }

        public override void Close() => r.Close();
        public override DataTable GetSchemaTable() => r.GetSchemaTable();
        public override int Depth => r.Depth;
        public override int FieldCount => r.FieldCount;
        public override bool HasRows => r.HasRows;
        public override bool IsClosed => r.IsClosed;
        public override int RecordsAffected => r.RecordsAffected;
        public override object this[int ordinal] => r[ordinal];
        public override object this[string name] => r[name];
        public override bool GetBoolean(int ordinal) => r.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => r.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => r.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => r.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => r.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => r.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => r.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => r.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => r.GetDouble(ordinal);
        public override IEnumerator GetEnumerator() => r.GetEnumerator();
        public override Type GetFieldType(int ordinal) => r.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => r.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => r.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => r.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => r.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => r.GetInt64(ordinal);
        public override string GetName(int ordinal) => r.GetName(ordinal);
        public override int GetOrdinal(string name) => r.GetOrdinal(name);
        public override string GetString(int ordinal) => r.GetString(ordinal);
        public override object GetValue(int ordinal) => r.GetValue(ordinal);
        public override int GetValues(object[] values) => r.GetValues(values);
        public override bool IsDBNull(int ordinal) => r.IsDBNull(ordinal);
        public override bool NextResult() => r.NextResult();
        public override bool Read() => r.Read();
    }

    /// <summary>CONCAT as SQL Server has it: any number of values, NULL read as "".</summary>
    [SqliteFunction(Name = "CONCAT", Arguments = -1, FuncType = FunctionType.Scalar)]
    internal class ConcatFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return string.Concat(args.Select(arg => Convert.ToString(arg is DBNull ? "" : arg, CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>FORMAT(value, format) with a .NET format string; a date kept as text is read first.</summary>
    [SqliteFunction(Name = "FORMAT", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal class FormatFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] == null || args[0] is DBNull)
            {
                return DBNull.Value;
            }
            // Formats with the invariant culture, whereas SQL Server's FORMAT without a culture
            // argument follows the session language. Any text argument is parsed as a date.
            object value = args[0] is string text ? DateTime.Parse(text, CultureInfo.InvariantCulture) : args[0];
            return ((IFormattable)value).ToString((string)args[1], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>STRING_AGG(value, separator, orderBy): the non-NULL values joined in orderBy's order.</summary>
    [SqliteFunction(Name = "STRING_AGG", Arguments = 3, FuncType = FunctionType.Aggregate)]
    internal class StringAggFunction : SqliteFunction
    {
        private class Group
        {
            public string Separator;
            public List<KeyValuePair<object, string>> Values = new List<KeyValuePair<object, string>>();
        }

        public override void Step(object[] args, int stepNumber, ref object contextData)
        {
            Group group = (Group)(contextData ?? (contextData = new Group { Separator = (string)args[1] }));
            if (!(args[0] is DBNull) && args[0] != null)
            {
                group.Values.Add(new KeyValuePair<object, string>(args[2], Convert.ToString(args[0], CultureInfo.InvariantCulture)));
            }
        }

        public override object Final(object contextData)
        {
            Group group = (Group)contextData;
            if (group == null || group.Values.Count == 0)
            {
                return DBNull.Value;
            }
            return string.Join(group.Separator, group.Values.OrderBy(v => v.Key).Select(v => v.Value));
        }
    }
}
