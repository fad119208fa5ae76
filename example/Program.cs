/*
 * Connects a KNmPredu to the app server at HOST and PORT, logs in as USER, and prints the server's
 * date and provider names. It then runs the SQL argument and prints each returned row, showing
 * null values as NULL, or prints the error.
 */
using System;
using System.Linq;
using KNmPreduBD;

// Does what a COM client does: dotnet run --project example -- HOST PORT USER "SQL"
var knm = new KNmPredu();
knm.Set_Appserver(args[0], args[1]);

int login = knm.ProgramLogin(new object[] { args[2], "example" }, out object loginOut, out string loginError);
Console.WriteLine(login == 0 ? "Login: " + string.Join(", ", (object[])loginOut) : "Login refused: " + loginError);

Console.WriteLine("Server date: " + knm.BuscarFechaServidor());
Console.WriteLine("Providers: " + knm.AS_GetProviderNames());

if (knm.EjecutarSQL(new object[] { args[3] }, out object rows, out string sqlError) == 0)
{
    foreach (object[] row in (object[])rows)
    {
        Console.WriteLine(string.Join(" | ", row.Select(value => value ?? "NULL")));
    }
}
else
{
    Console.WriteLine("SQL error: " + sqlError);
}
knm.Dispose();
