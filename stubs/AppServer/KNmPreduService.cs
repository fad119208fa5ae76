// Stand-in for the app server: the IKNmPreduWCF service, answering from its input and from one
// in-memory SQLite database for the whole process, in which a provider is a table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Mono.Data.Sqlite;
using KNmPreduBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    class KNmPreduService : IKNmPreduWCF
    {
        static readonly SqliteConnection db = Open();
        static readonly Dictionary<string, object[]> sentParams = new Dictionary<string, object[]>();
        static int rmt;

        /// <summary>
        /// Values kept for the session by ActualizarSalidas and AsignaEmpresa
        /// </summary>
        string salida;
        object[] empresa;

        static SqliteConnection Open()
        {
            var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Prints one line per call: the operation and its inputs
        /// </summary>
        static void Log(string operation, params object[] inputs)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", inputs.Select(Show)) + ")");
        }

        static string Show(object value)
        {
            var array = value as object[];
            return array == null ? Convert.ToString(value) : "[" + string.Join(", ", array.Select(Show)) + "]";
        }

        static string Table(string providerName)
        {
            return "\"" + providerName.Replace("\"", "\"\"") + "\"";
        }

        static SqliteCommand Command(string sql, object[] values)
        {
            var command = new SqliteCommand(sql, db);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return command;
        }

        /// <summary>
        /// Runs a query and returns its rows, each an object[] with NULL as null; max &lt;= 0 reads them all
        /// </summary>
        static object[] Query(string sql, int max, params object[] values)
        {
            lock (db)
            {
                var rows = new List<object>();
                using (var command = Command(sql, values))
                using (var reader = command.ExecuteReader())
                {
                    while ((max <= 0 || rows.Count < max) && reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                    }
                }
                return rows.ToArray();
            }
        }

        static int Execute(string sql, params object[] values)
        {
            lock (db)
            {
                using (var command = Command(sql, values))
                {
                    return command.ExecuteNonQuery();
                }
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            object result = null;
            ErrorCount = 0;
            foreach (object[] row in (object[])Delta)
            {
                try
                {
                    string names = string.Join(", ", row.Select((v, i) => "@p" + i));
                    Execute("INSERT INTO " + Table(ProviderName) + " VALUES (" + names + ")", row);
                }
                catch (SqliteException ex)
                {
                    ErrorCount++;
                    result = ex.Message;
                }
            }
            return result;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            lock (sentParams)
            {
                sentParams[ProviderName] = Params;
            }
            string sql = string.IsNullOrEmpty(CommandText) ? "SELECT * FROM " + Table(ProviderName) : CommandText;
            object[] rows = Query(sql, Count);
            RecsOut = rows.Length;
            return rows;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            var names = Query("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", 0);
            return string.Join(",", names.Select(row => ((object[])row)[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName);
            lock (sentParams)
            {
                object[] value;
                return sentParams.TryGetValue(ProviderName, out value) ? value : null;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType);
            return Query("SELECT * FROM " + Table(ProviderName) + " WHERE rowid = @p0", 1, Row).FirstOrDefault();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params);
            try
            {
                Execute(CommandText);
            }
            catch (SqliteException ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN);
            string user = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(user))
            {
                pDataOUT = null;
                pStError = "Falta el usuario";
                return 1;
            }
            pDataOUT = new object[] { user, pDataIN.Length > 1 ? pDataIN[1] : null, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            salida = pStCodProg;
            Log("ActualizarSalidas", salida);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            pDataOUT = pArrPrograma.Select(code => (object)Path.Combine(folder, code + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", pDataIN);
            return Interlocked.Increment(ref rmt);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = pDataIN;
            Log("AsignaEmpresa", empresa);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", pDataIN);
            try
            {
                pDataOUT = Query((string)pDataIN[0], 0);
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = null;
                pStError = ex.Message;
                return 1;
            }
        }
    }
}
