// What a Delphi client does through COM with KGnDmepxBD.KGnDmepx, done here from .NET.
// Usage: dotnet run --project examples/KactusClient -- HOST PORT USER PASSWORD
using System;
using System.Linq;
using KactusAppServerClient;

// Recurses into nested object arrays and shows each in braces, so a list of two records prints as
// {{1, Ana Perez}, {2, Luis Gomez}}; any other value goes through Convert.ToString.
string Show(object value) => value is object[] items ? "{" + string.Join(", ", items.Select(Show)) + "}" : Convert.ToString(value);

AppServerComBridge server = new AppServerComBridge();
// Host and port are set before any other call, and the port is passed on as the string args gives
// it.
server.Set_Appserver(args[0], args[1]);

object dataOut;
string error;
int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
Console.WriteLine("ProgramLogin: " + login + " " + Show(dataOut) + " " + error);

int errorCount, recsOut;
object ownerData = null, parameters = DBNull.Value;
// Two rows go to the Empleados provider before it is read; the Count of -1 in the next call asks
// for every record.
server.AS_ApplyUpdates("Empleados", new object[] { new object[] { 1, "Ana Perez" }, new object[] { 2, "Luis Gomez" } }, 0, out errorCount, ref ownerData);
object records = server.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parameters, ref ownerData);
Console.WriteLine("AS_GetRecords: " + recsOut + " " + Show(records));

Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

int result = server.EjecutarSQL(new object[] { "UPDATE empleados SET activo = 1" }, out dataOut, out error);
Console.WriteLine("EjecutarSQL: " + result + " " + Show(dataOut) + " " + error);

server.Dispose();
