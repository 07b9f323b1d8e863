/*
 * Drives a KNmPstdf proxy from the command line: points it at args[0] as host:port and args[1] as
 * service name, logs in with args[2] and args[3], prints result, data (comma-joined when it is an
 * array) and error text, then the server date, and disposes the proxy.
 */
using KNmPstdfBD;
using System;

namespace Ejemplo
{
    /// <summary>
    /// Plays the COM client's part: Ejemplo.exe host:puerto servicio usuario clave
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KNmPstdf proxy = new KNmPstdf();
            proxy.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            int resultado = proxy.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("Resultado del ingreso: " + resultado);
            Console.WriteLine("Datos: " + (datos is object[] ? string.Join(",", (object[])datos) : datos));
            Console.WriteLine("Error: " + error);
            Console.WriteLine("Fecha del servidor: " + proxy.BuscarFechaServidor());
            proxy.Dispose();
        }
    }
}
