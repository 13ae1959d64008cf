// Does the part of the COM caller: dotnet run --project example -- HOST:PORT SERVICE USER PASSWORD
using System;
using KNmRcaltBD;

/// <summary>
/// Runs each KNmRcalt method once against the server named on the command line and prints each
/// result. Set_Appserver comes first, then login, company, the program calls and the AS_ calls, and
/// Dispose comes last. args[0] and args[1] give the address, args[2] and args[3] the credentials,
/// and args[2] is used again as the user code for BuscarPathProgramaArreglo.
/// </summary>
class Program {
    /// <summary>
    /// Prints nested object arrays recursively in braces, so the two rows given to AS_ApplyUpdates
    /// print as {{1, Ana}, {2, Luis}}; any other value goes through Convert.ToString, which turns
    /// null into an empty string.
    /// </summary>
    static string Show(object value) => value is object[] values ? "{" + string.Join(", ", Array.ConvertAll(values, Show)) + "}" : Convert.ToString(value);

    static void Main(string[] args) {
        var server = new KNmRcalt();
        server.Set_Appserver(args[0], args[1]);
        // owner and parameters are declared as object because they are passed by ref below, and
        // data is the out target that every call reuses.
        object data, owner = "owner", parameters = new object[] { "p1" };
        int count;
        Console.WriteLine("ProgramLogin: " + server.ProgramLogin(new object[] { args[2], args[3] }, out data, out string error) + " " + Show(data) + " " + error);
        Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
        server.AsignaEmpresa(new object[] { "ACME" });
        Console.WriteLine("AsignaEmpresa: done");
        Console.WriteLine("EjecutarSQL: " + server.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error) + " " + Show(data) + " " + error);
        Console.WriteLine("Generic: " + server.Generic(new object[] { "a", "b" }, out data) + " " + Show(data));
        Console.WriteLine("GenerarRMT: " + server.GenerarRMT(new object[] { "r1", "r2", "r3" }));
        server.ActualizarSalidas("PRG01");
        Console.WriteLine("ActualizarSalidas: done");
        server.BuscarPathProgramaArreglo(new object[] { "nomina", "ventas" }, "x=1", "A", args[2], out data);
        Console.WriteLine("BuscarPathProgramaArreglo: " + Show(data));
        // The delta is an array of rows, each an object array, and count receives the error count.
        Console.WriteLine("AS_ApplyUpdates: " + Show(server.AS_ApplyUpdates("clientes", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, 0, out count, ref owner)) + " errors " + count);
        Console.WriteLine("AS_GetRecords: " + Show(server.AS_GetRecords("clientes", -1, out count, 0, "", ref parameters, ref owner)) + " records " + count);
        Console.WriteLine("AS_GetProviderNames: " + Show(server.AS_GetProviderNames()));
        Console.WriteLine("AS_DataRequest: " + Show(server.AS_DataRequest("clientes", new object[] { "d1" })));
        Console.WriteLine("AS_GetParams: " + Show(server.AS_GetParams("clientes", ref owner)) + " owner " + owner);
        Console.WriteLine("AS_RowRequest: " + Show(server.AS_RowRequest("clientes", new object[] { 1 }, 0, ref owner)) + " owner " + owner);
        // parameters is reset before AS_Execute so the value that comes back by ref can be told
        // apart from what AS_GetRecords left in it.
        parameters = new object[] { "p2" };
        server.AS_Execute("clientes", "UPDATE", ref parameters, ref owner);
        Console.WriteLine("AS_Execute: params " + Show(parameters) + " owner " + owner);
        // After Dispose, the tests expect any further call on this object to throw COMException.
        server.Dispose();
    }
}
