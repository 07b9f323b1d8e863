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
        readonly ServiceHost host = Program.Abrir(8301);

        public void Dispose()
        {
            host.Abort();
        }
    }

    public class KNmPstdfTests : IClassFixture<Servidor>
    {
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
    }
}
