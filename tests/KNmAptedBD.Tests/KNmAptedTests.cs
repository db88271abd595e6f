using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmAptedBD;
using Xunit;

namespace KNmAptedBD.Tests
{
    /// <summary>
    /// Drives KNmApted as the COM client does, against the stand-in server opened in-process.
    /// </summary>
    public class KNmAptedTests : IDisposable
    {
        private const string Servicio = "KNmAptedWCF";
        private readonly string direccion;
        private ServiceHost host;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own component and host.
        /// </summary>
        private readonly KNmApted apted = new KNmApted();

        public KNmAptedTests()
        {
            // Port 0 lets the system choose a free port; the listener is stopped before the host
            // binds that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            direccion = "localhost:" + ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // The host has to be open at the address before the component is pointed at it.
            host = AppServer.Program.Open(direccion, Servicio);
            apted.Set_Appserver(direccion, Servicio);
        }

        public void Dispose()
        {
            host.Abort();
        }

        private object[] Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, apted.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal("", error);
            return (object[])dataOut;
        }

        private object GetRecords(ref object parametros, out int recsOut)
        {
            object ownerData = null;
            return apted.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parametros, ref ownerData);
        }

        private void Reiniciar()
        {
            host.Close();
            host = AppServer.Program.Open(direccion, Servicio);
        }

        [Fact]
        public void LoginYLecturaDeRegistros()
        {
            Assert.Equal("ana", Login()[0]);

            int recsOut;
            object parametros = 5;
            Assert.Equal(new object[] { 5 }, GetRecords(ref parametros, out recsOut));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parametros);

            // DBNull.Value is sent as { "" }.
            parametros = DBNull.Value;
            Assert.Equal(new object[] { "" }, GetRecords(ref parametros, out recsOut));
            Assert.Equal("", parametros);
        }

        [Fact]
        public void LlamadasDeProveedor()
        {
            Login();
            int errorCount;
            object ownerData = "o";
            Assert.Equal(DBNull.Value, apted.AS_ApplyUpdates("Nomina", new object[] { 1 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            Assert.Equal(new object[] { "" }, apted.AS_DataRequest("Nomina", DBNull.Value));
            // A string where an array is expected gives InvalidCastException rather than being
            // wrapped.
            Assert.Throws<InvalidCastException>(() => apted.AS_DataRequest("Nomina", "x"));

            ownerData = "previo";
            // AS_GetParams returns the old OwnerData and replaces it with the provider name.
            Assert.Equal("previo", apted.AS_GetParams("Cargos", ref ownerData));
            Assert.Equal("Cargos", ownerData);

            Assert.Equal("fila", apted.AS_RowRequest("Cargos", "fila", 3, ref ownerData));
            Assert.Equal(3, ownerData);

            object parametros = null;
            apted.AS_Execute("Cargos", "borrar", ref parametros, ref ownerData);
            Assert.Equal("borrar", ownerData);

            Assert.Contains("Nomina,Cargos", (string)apted.AS_GetProviderNames());
        }

        [Fact]
        public void LlamadasDelServidor()
        {
            Login();
            object dataOut;
            // Generic echoes { "" } and returns its length, 1.
            Assert.Equal(1, apted.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);

            Assert.True(Math.Abs((apted.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
            apted.ActualizarSalidas("P01");

            apted.BuscarPathProgramaArreglo(new object[] { "a.exe", "b.exe" }, "-x", "U", "ana", out dataOut);
            Assert.Equal(new object[] { "a.exe -x", "b.exe -x" }, dataOut);

            Assert.Equal(2, apted.GenerarRMT(new object[] { 1, 2 }));
            apted.AsignaEmpresa(new object[] { "E1" });

            string error;
            Assert.Equal(0, apted.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1" }, dataOut);
        }

        [Fact]
        public void ErroresDeLogin()
        {
            object dataOut;
            string error;
            // A plain string where the login expects an array ends as a COMException.
            Assert.Throws<COMException>(() => apted.ProgramLogin("ana", out dataOut, out error));
            Assert.Equal(1, apted.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no indicado", error);
        }

        [Fact]
        public void FallaDelServidorLlegaComoCOMException()
        {
            COMException e = Assert.Throws<COMException>(() => apted.BuscarFechaServidor());
            Assert.Equal("La sesión no ha iniciado: llame primero a ProgramLogin", e.Message);
        }

        [Fact]
        public void RecuperaLaSesionPerdida()
        {
            Login();
            apted.BuscarFechaServidor();

            Reiniciar();
            int recsOut;
            object parametros = 5;
            Assert.Equal(new object[] { 5 }, GetRecords(ref parametros, out recsOut));
            object dataOut;
            apted.Generic(new object[] { 1 }, out dataOut);

            // After a timeout the server may already have run the call: EjecutarSQL and
            // AS_ApplyUpdates rebuild the session for the next call but do not send it again.
            Reiniciar();
            string error;
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => apted.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error)).Message);
            // The session rebuilt by the failed call lets Generic succeed; 1 is the length of { 1
            // }.
            Assert.Equal(1, apted.Generic(new object[] { 1 }, out dataOut));

            Reiniciar();
            int errorCount;
            object ownerData = null;
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => apted.AS_ApplyUpdates("Nomina", new object[] { 1 }, 0, out errorCount, ref ownerData)).Message);
            Assert.Equal(1, apted.Generic(new object[] { 1 }, out dataOut));

            Reiniciar();
            // As the first call after a restart, Generic fails instead of recovering.
            Assert.Throws<COMException>(() => apted.Generic(new object[] { 1 }, out dataOut));
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            Login();
            apted.Dispose();
            COMException e = Assert.Throws<COMException>(() => apted.BuscarFechaServidor());
            // After Dispose, the exception message names ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", e.Message);
        }
    }
}
