/*
 * Runs a console walk-through of a KNmSuppg client against the server address given as the first
 * argument. It logs in as the second argument and calls the date, update, record-query and SQL
 * methods only after ProgramLogin returns zero, printing each result. The same object is used both
 * as IKNmSuppg and as IAppServer, so both sets of calls go through the one object that was set and
 * logged in.
 */
namespace Example
{
    using System;
    using KNmSuppgBD;
    using Midas;

    /// <summary>
    /// Does a desktop caller's part: Example.exe ADDRESS USER.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmSuppg server = new KNmSuppg();
            IKNmSuppg suppg = server;
            IAppServer appServer = server;
            // Set_Appserver has to come before any other call: the tests expect a call made
            // without it to fail with a COMException naming a NullReferenceException.
            suppg.Set_Appserver("KNmSuppgTcp", args[0]);
            object dataOut;
            string error;
            // With no second argument the user is an empty string, and the calls below are skipped
            // unless the result is 0.
            int result = suppg.ProgramLogin(new object[] { args.Length > 1 ? args[1] : "", "secret" }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + error);
            if (result == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + suppg.BuscarFechaServidor());
                int errorCount;
                object ownerData = null;
                appServer.AS_ApplyUpdates("clientes", "row of " + args[1], 0, out errorCount, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: " + errorCount + " errors");
                int recsOut;
                object parameters = "bogota";
                // A Count of -1 is not positive, so AppServerService returns every stored row. The
                // tests expect the single string in parameters to be sent as a one-element array
                // and to come back as an empty string.
                object records = appServer.AS_GetRecords("clientes", -1, out recsOut, 0, "SELECT * FROM clientes WHERE ciudad = ?", ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + recsOut + " records: " + records);
                result = suppg.EjecutarSQL(new object[] { "UPDATE clientes SET ciudad = ?", "cali" }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + result + " " + string.Join(", ", (object[])dataOut));
            }
            server.Dispose();
        }
    }
}
