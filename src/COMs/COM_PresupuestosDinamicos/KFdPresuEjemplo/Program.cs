/*
 * Drives KFdPresu from the command line the way the Delphi client would. The first two arguments
 * name the app server host and port, and the third is the user who logs in. Login must succeed
 * first: a result of 1 prints the error and ends the run with exit code 1 before any other call.
 * After that, it calls the server date, company, SQL and provider methods in turn and prints each
 * answer. It then disposes the object and returns 0.
 */
using System;
using System.Text;
using KFdPresuBD;

namespace KFdPresuEjemplo
{
    /// <summary>
    /// Hace la parte del cliente Delphi: KFdPresuEjemplo host puerto usuario
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            KFdPresu presu = new KFdPresu();
            presu.Set_Appserver(args[0], args[1]);

            object datosLogin;
            string error;
            if (presu.ProgramLogin(new object[] { args[2] }, out datosLogin, out error) == 1)
            {
                Console.WriteLine("ProgramLogin: " + error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + string.Join(", ", (object[])datosLogin));
            Console.WriteLine("BuscarFechaServidor: " + presu.BuscarFechaServidor());

            presu.AsignaEmpresa(new object[] { "01" });
            object datosSQL;
            int resultado = presu.EjecutarSQL(new object[] { "SELECT * FROM PRESUPUESTOS" }, out datosSQL, out error);
            Console.WriteLine("EjecutarSQL: " + resultado + " " + string.Join(", ", (object[])datosSQL) + " " + error);

            object ownerData = "";
            object parametros = DBNull.Value;
            int errores;
            int registros;
            Console.WriteLine("AS_ApplyUpdates: " + presu.AS_ApplyUpdates("dspPresupuestos", Encoding.UTF8.GetBytes("<DATAPACKET/>"), -1, out errores, ref ownerData));
            // The packet read back is cast to byte[] and decoded as UTF-8, so a server answer of
            // any other type throws here.
            object paquete = presu.AS_GetRecords("dspPresupuestos", -1, out registros, 0, "", ref parametros, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + registros + " " + Encoding.UTF8.GetString((byte[])paquete));
            Console.WriteLine("AS_GetProviderNames: " + presu.AS_GetProviderNames());

            presu.Dispose();
            return 0;
        }
    }
}
