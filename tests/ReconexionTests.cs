using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmPstdfBD.Tests
{
    /// <summary>
    /// Runs the stand-in server as a child process, ends it and starts it again on the same port.
    /// </summary>
    public class ReconexionTests
    {
        const int Puerto = 8302;

        static Process Iniciar()
        {
            // Starts AppServer.exe under mono from the test output folder, with stdout redirected
            // so its first line can be read.
            Process servidor = Process.Start(new ProcessStartInfo("mono", "AppServer.exe " + Puerto) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
            // Waits for the "listening" line, which Main prints only after Abrir has opened the
            // host, so the connections that follow find the port open.
            servidor.StandardOutput.ReadLine();
            return servidor;
        }

        static KNmPstdf Conectar(string usuario)
        {
            KNmPstdf proxy = new KNmPstdf();
            proxy.Set_Appserver("localhost:" + Puerto, "KNmPstdfWCF");
            object datos;
            string error;
            proxy.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error);
            return proxy;
        }

        [Fact]
        public void LostLink_ReconnectsReplaysLoginAndRetries()
        {
            Process servidor = Iniciar();
            try
            {
                // Three proxies, each with its own session logged in as "ana", so each call below
                // is the first to meet its broken channel.
                KNmPstdf sql = Conectar("ana"), registros = Conectar("ana"), cambios = Conectar("ana");
                servidor.Kill();
                servidor.WaitForExit();
                servidor = Iniciar();
                object datos, owner = "", parametros = DBNull.Value;
                string error;
                int errores, recibidos;
                Assert.Equal(0, sql.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
                // The new process has no session, yet "ana" comes back as the user, so the proxy
                // is expected to have reconnected and replayed the login before retrying.
                Assert.Equal("ana", ((object[])datos)[0]);
                // Null because the new process's Paquetes is empty, which shows the retried call
                // reached the fresh server; DBNull params give 1 again.
                Assert.Null(registros.AS_GetRecords("dspNoGuardado", -1, out recibidos, 0, "", ref parametros, ref owner));
                Assert.Equal(1, recibidos);
                Assert.Equal(DBNull.Value, cambios.AS_ApplyUpdates("dspReconexion", "paquete", 0, out errores, ref owner));
            }
            finally
            {
                // Killing in finally keeps a failed assertion from leaving a server on the port.
                servidor.Kill();
            }
        }

        [Fact]
        public void LostLink_NotRetriedRefusedLoginAndServerDown_ReportTexts()
        {
            Process servidor = Iniciar();
            try
            {
                KNmPstdf generico = Conectar("ana"), datosProveedor = Conectar("ana"), rechazado = Conectar(""), caido = Conectar("ana");
                servidor.Kill();
                servidor.WaitForExit();
                object datos;
                string error;
                Assert.Equal(0, caido.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
                Assert.Equal(0, datos);
                // With no server running, ProgramLogin is expected to return 0 with datos 0 and a
                // non-empty error instead of throwing.
                Assert.NotEmpty(error);
                servidor = Iniciar();
                // Generic is expected not to retry and to raise a COMException whose text contains
                // this phrase.
                Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => generico.Generic(new object[] { "a" }, out datos)).Message);
                // Under Mono the lost link arrives as TimeoutException, which AS_DataRequest does not retry.
                Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => datosProveedor.AS_DataRequest("dspEmpleados", DBNull.Value)).Message);
                // This proxy logged in with an empty user; after reconnecting, the replayed login
                // is refused and its text is expected as the COMException message.
                Assert.Equal("Usuario o contraseña no válidos", Assert.Throws<COMException>(() => rechazado.EjecutarSQL(new object[] { "select 1" }, out datos, out error)).Message);
            }
            finally
            {
                servidor.Kill();
            }
        }
    }
}
