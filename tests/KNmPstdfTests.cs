using AppServer;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmPstdfBD.Tests
{
    /// <summary>
    /// Hosts the stand-in application server in the test process.
    /// </summary>
    public class Servidor : IDisposable
    {
        public const string Direccion = "localhost:8301";
        /// <summary>
        /// The field initializer opens the host when xUnit builds the fixture, so the port is
        /// listening before any test in the class runs; Direccion must name the same port.
        /// </summary>
        readonly ServiceHost host = Program.Abrir(8301);

        public void Dispose()
        {
            // Abort drops the listener and any open sessions at once instead of waiting for them
            // to close as Close would.
            host.Abort();
        }
    }

    public class KNmPstdfTests : IClassFixture<Servidor>
    {
        /// <summary>
        /// Connects and logs in the way a COM client does.
        /// </summary>
        static KNmPstdf Conectar()
        {
            KNmPstdf proxy = new KNmPstdf();
            proxy.Set_Appserver(Servidor.Direccion, "KNmPstdfWCF");
            object datos;
            string error;
            proxy.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error);
            return proxy;
        }

        [Fact]
        public void ProgramLogin_ReturnsServerResultDataAndError()
        {
            using (KNmPstdf proxy = new KNmPstdf())
            {
                proxy.Set_Appserver(Servidor.Direccion, "KNmPstdfWCF");
                object datos;
                string error;
                Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
                Assert.Equal(new object[] { "ana" }, datos);
                Assert.Equal(1, proxy.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
                Assert.Equal("Usuario o contraseña no válidos", error);
            }
        }

        [Fact]
        public void Generic_SendsItemsAndDBNullAsEmptyString()
        {
            using (KNmPstdf proxy = Conectar())
            {
                object datos;
                Assert.Equal(2, proxy.Generic(new object[] { "a", 7 }, out datos));
                Assert.Equal(new object[] { "a", 7 }, datos);
                // DBNull is expected to reach the server as a one-item array holding an empty
                // string, hence count 1 and { "" }.
                Assert.Equal(1, proxy.Generic(DBNull.Value, out datos));
                Assert.Equal(new object[] { "" }, datos);
            }
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsServerTime()
        {
            using (KNmPstdf proxy = Conectar())
            {
                // Server and test share one machine clock here, so the one-minute window only has
                // to absorb call time.
                Assert.True(Math.Abs((proxy.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
            }
        }

        [Fact]
        public void ActualizarSalidas_ReachesServer()
        {
            using (KNmPstdf proxy = Conectar())
            {
                proxy.ActualizarSalidas("NMP001");
                // Salidas can be read directly because the host runs in this process; Contains is
                // used because the static queue also keeps codes from other tests.
                Assert.Contains("NMP001", KNmPstdfWCF.Salidas);
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsPathsAndRejectsNonArray()
        {
            using (KNmPstdf proxy = Conectar())
            {
                object datos;
                proxy.BuscarPathProgramaArreglo(new object[] { "Nomina", "Personal" }, "", "A", "ana", out datos);
                Assert.Equal(new object[] { "Programas/Nomina.exe", "Programas/Personal.exe" }, datos);
                // A plain string where an array belongs is expected to be turned away as a
                // COMException.
                Assert.Throws<COMException>(() => proxy.BuscarPathProgramaArreglo("Nomina", "", "A", "ana", out datos));
            }
        }

        [Fact]
        public void GenerarRMT_ReturnsServerCount()
        {
            using (KNmPstdf proxy = Conectar())
            {
                Assert.Equal(3, proxy.GenerarRMT(new object[] { "a", "b", "c" }));
            }
        }

        [Fact]
        public void EjecutarSQL_RunsForUserAndCompanyAndSurfacesFault()
        {
            using (KNmPstdf proxy = Conectar())
            {
                object datos;
                string error;
                // AsignaEmpresa has to run in the same session before EjecutarSQL, which answers
                // with user, company and statement.
                proxy.AsignaEmpresa(new object[] { "EMP01" });
                Assert.Equal(0, proxy.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
                Assert.Equal(new object[] { "ana", "EMP01", "select 1" }, datos);
                COMException ex = Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "" }, out datos, out error));
                Assert.Equal("La sentencia SQL está vacía", ex.Message);
            }
        }

        [Fact]
        public void AS_ApplyUpdates_KeepsPacketForGetRecordsAndProviderNames()
        {
            using (KNmPstdf proxy = Conectar())
            {
                int errores, registros;
                object owner = "";
                object parametros = DBNull.Value;
                Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("dspEmpleados", "paquete", 0, out errores, ref owner));
                Assert.Equal("paquete", proxy.AS_GetRecords("dspEmpleados", -1, out registros, 0, null, ref parametros, ref owner));
                Assert.Equal(1, registros);
                parametros = new object[] { "a", "b" };
                proxy.AS_GetRecords("dspEmpleados", -1, out registros, 0, "", ref parametros, ref owner);
                Assert.Equal(2, registros);
                // Two params give 2, and afterwards parametros is expected to read "" instead of
                // the array sent.
                Assert.Equal("", parametros);
                // Split and Contains because the static map can also hold names stored by other
                // tests.
                Assert.Contains("dspEmpleados", ((string)proxy.AS_GetProviderNames()).Split(','));
            }
        }

        [Fact]
        public void AS_DataRequest_GetParams_RowRequest_ReturnServerAnswers()
        {
            using (KNmPstdf proxy = Conectar())
            {
                object owner = "";
                Assert.Equal("", proxy.AS_DataRequest("dspEmpleados", DBNull.Value));
                Assert.Equal("a,b", proxy.AS_DataRequest("dspEmpleados", new object[] { "a", "b" }));
                Assert.Equal("dspEmpleados", proxy.AS_GetParams("dspEmpleados", ref owner));
                // AS_GetParams returns the provider name and puts the session user, "ana" from
                // Conectar, in OwnerData.
                Assert.Equal("ana", owner);
                Assert.Equal("fila", proxy.AS_RowRequest("dspEmpleados", "fila", 2, ref owner));
                // AS_RowRequest echoes Row and puts RequestType in OwnerData, so owner becomes the
                // int 2.
                Assert.Equal(2, owner);
            }
        }

        [Fact]
        public void AS_Execute_ChangesParamsAndSurfacesFault()
        {
            using (KNmPstdf proxy = Conectar())
            {
                object parametros = "";
                object owner = "";
                proxy.AS_Execute("dspEmpleados", "borrar", ref parametros, ref owner);
                Assert.Equal("borrar", parametros);
                Assert.Equal("dspEmpleados", owner);
                COMException ex = Assert.Throws<COMException>(() => proxy.AS_Execute("dspEmpleados", "", ref parametros, ref owner));
                Assert.Equal("El comando a ejecutar está vacío", ex.Message);
            }
        }

        [Fact]
        public void Dispose_ClosesChannel()
        {
            KNmPstdf proxy = Conectar();
            proxy.Dispose();
            // After Dispose any call is expected to fail as COMException.
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }
    }
}
