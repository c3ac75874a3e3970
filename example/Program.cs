// Plays the COM client's part: Example HOST PORT USER PASSWORD
using System;
using KNmGcxcsBD;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            KNmGcxcs server = new KNmGcxcs();
            // The host and port come from the first two arguments, and the user and password are
            // read later from the next two, so fewer than four arguments end the program with
            // IndexOutOfRangeException.
            server.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            // Only a result of 1 stops the program; any other value goes on to print dataOut.
            if (server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
            {
                Console.WriteLine("Login refused: " + error);
                return;
            }
            Console.WriteLine("ProgramLogin: " + Show(dataOut));

            int errorCount;
            // ownerData is passed by ref to every later provider call, so each call receives
            // whatever the one before it left there.
            object ownerData = "owner";
            server.AS_ApplyUpdates("Customers", "Ana;Bogota", 0, out errorCount, ref ownerData);
            // errorCount is overwritten by this second call, so the line below prints only its
            // count.
            server.AS_ApplyUpdates("Customers", "Luis;Cali", 0, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: ErrorCount " + errorCount);

            int recsOut;
            object param = DBNull.Value;
            // The tests expect a Count of -1 to return every delta applied so far, joined by
            // newlines.
            object records = server.AS_GetRecords("Customers", -1, out recsOut, 0, null, ref param, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " records\n" + records);
            Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
            Console.WriteLine("AS_GetParams: " + server.AS_GetParams("Customers", ref ownerData));
            Console.WriteLine("AS_RowRequest: " + server.AS_RowRequest("Customers", "Ana", 1, ref ownerData));
            Console.WriteLine("AS_DataRequest: " + server.AS_DataRequest("Customers", new object[] { "a", 1 }));
            server.AS_Execute("Customers", "DELETE", ref param, ref ownerData);
            Console.WriteLine("AS_Execute: " + param);

            Console.WriteLine("Generic: " + server.Generic(new object[] { "x", "y" }, out dataOut) + " " + Show(dataOut));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            server.ActualizarSalidas("PRG01");
            Console.WriteLine("ActualizarSalidas: done");
            server.BuscarPathProgramaArreglo(new object[] { "nomina.exe" }, "?p=1", "ADM", args[2], out dataOut);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(dataOut));
            Console.WriteLine("GenerarRMT: " + server.GenerarRMT(new object[] { "2026", "12" }));
            server.AsignaEmpresa(new object[] { "Empresa 1" });
            Console.WriteLine("AsignaEmpresa: done");
            Console.WriteLine("EjecutarSQL: " + server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error) + " " + Show(dataOut));

            // Dispose is not in a finally block, so an exception on any earlier call leaves the
            // channel open.
            server.Dispose();
        }

        static string Show(object value)
        {
            // Arrays are joined with ", ", and anything else goes through Convert.ToString, which
            // turns null and DBNull.Value into "".
            return value is object[] ? string.Join(", ", (object[])value) : Convert.ToString(value);
        }
    }
}
