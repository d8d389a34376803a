/*
 * Tests KBpZaltero end to end over net.tcp against ServidorAplicacion, which is hosted in the test
 * process. xUnit builds a new instance for each test, so each test gets its own free port, host
 * and client, and Dispose releases them afterwards. Most tests log in first, because the server
 * faults on every call except ProgramLogin until the session has a user. The assertions fix how
 * KBpZaltero maps arguments such as DBNull.Value, results and server faults to COMException text.
 * SesionCaida drops the server's session so that the last tests can check which calls log in again
 * and which report inactivity.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using KBpZalteroBD;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives KBpZaltero as the COM client does, against the stand-in application server hosted
    /// in the test process on a free loopback port.
    /// </summary>
    public class KBpZalteroTests : IDisposable
    {
        /// <summary>
        /// This is the text the tests expect after the TimeoutException type name when a call on a
        /// dropped session is not retried.
        /// </summary>
        private const String Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private Int32 puerto;
        private ServiceHost host;
        private KBpZaltero servidor = new KBpZaltero();

        public KBpZalteroTests()
        {
            // Port 0 makes the system choose a free port. The listener only holds it long enough
            // to read the number and is stopped before the host binds to that same port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServidorAplicacion.Abrir(puerto);
            servidor.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            // Abort, unlike Close, does not wait for open sessions to finish, so Dispose does not
            // block on a session that is still open.
            servidor.Dispose();
            host.Abort();
        }

        private void Login()
        {
            Object salida;
            String error;
            // The server accepts any non-empty first element as the user and stores it in its
            // per-session instance, which lets later calls on this channel pass its login check.
            Assert.Equal(0, servidor.ProgramLogin(new Object[] { "usuario", "clave" }, out salida, out error));
        }

        /// <summary>
        /// Connects and logs in, then drops the server's session: the host is aborted and opened
        /// again on the same port.
        /// </summary>
        private void SesionCaida()
        {
            // The client is disposed and pointed at the host again, so it logs in on a new
            // channel.
            servidor.Dispose();
            servidor.Set_Appserver("localhost", puerto.ToString());
            Login();
            // Aborting the host ends the per-session instance that held the user. The host
            // reopened on the same port listens again but has no logged-in session for the
            // client's channel.
            host.Abort();
            host = ServidorAplicacion.Abrir(puerto);
        }

        [Fact]
        public void ProgramLogin_EntraYRechazaUsuarioVacio()
        {
            Object salida;
            String error;
            // An empty user is refused with code 1 and the error text. The second login then
            // returns the user and the count of input elements, here 2.
            Assert.Equal(1, servidor.ProgramLogin(new Object[] { "" }, out salida, out error));
            Assert.Equal("Usuario vacio: login rechazado", error);
            Assert.Equal(0, servidor.ProgramLogin(new Object[] { "usuario", "clave" }, out salida, out error));
            Assert.Equal(new Object[] { "usuario", 2 }, (Object[])salida);
        }

        [Fact]
        public void Generic_EnviaDBNullComoCadenaVacia()
        {
            Login();
            Object salida;
            Assert.Equal(2, servidor.Generic(new Object[] { "a", 1 }, out salida));
            Assert.Equal(new Object[] { "a", 1 }, (Object[])salida);
            // DBNull.Value given as the whole input is expected to reach the server as a
            // one-element array holding an empty string, so Generic returns 1 and echoes {""}.
            Assert.Equal(1, servidor.Generic(DBNull.Value, out salida));
            Assert.Equal(new Object[] { "" }, (Object[])salida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            Login();
            // The test allows one minute either way, because the server reads DateTime.Now at a
            // different moment from the test.
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasYAsignaEmpresa_LlegaAlaSesion()
        {
            Login();
            // Console output is captured because the server writes its log lines in the same
            // process. The original writer is restored in finally, so a failing call does not
            // leave Console redirected.
            TextWriter consola = Console.Out;
            StringWriter lineas = new StringWriter();
            Console.SetOut(lineas);
            try
            {
                servidor.ActualizarSalidas("PRG01");
                servidor.ActualizarSalidas("PRG02");
                servidor.AsignaEmpresa(new Object[] { 7 });
                servidor.AsignaEmpresa(new Object[] { 8 });
            }
            finally
            {
                Console.SetOut(consola);
            }
            // The text (antes PRG01) shows that the second call reached the same server session
            // that stored the first value.
            Assert.Contains("ActualizarSalidas PRG02 (antes PRG01)", lineas.ToString());
            Assert.Contains("AsignaEmpresa 8 (antes 7)", lineas.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_UnPathPorPrograma()
        {
            Login();
            Object salida;
            servidor.BuscarPathProgramaArreglo(new Object[] { "nomina", "personal" }, "C:\\prg", "A", "usuario", out salida);
            Assert.Equal(new Object[] { "C:\\prg\\nomina.exe", "C:\\prg\\personal.exe" }, (Object[])salida);
            // A string where an object array is expected is asserted to fail as a COMException
            // whose message starts with the InvalidCastException type name followed by two spaces.
            COMException ex = Assert.Throws<COMException>(() => servidor.BuscarPathProgramaArreglo("nomina", "C:\\prg", "A", "usuario", out salida));
            Assert.StartsWith("System.InvalidCastException  ", ex.Message);
        }

        [Fact]
        public void GenerarRMT_DevuelveElResultadoDelServidor()
        {
            Login();
            // The server returns the length of the input, so three elements give 3.
            Assert.Equal(3, servidor.GenerarRMT(new Object[] { "rmt", 1, 2 }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveDatosYError()
        {
            Login();
            Object salida;
            String error;
            // The server returns the statement and the count of the elements after it, so {"select
            // 1", 5} gives {"select 1", 1}.
            Assert.Equal(0, servidor.EjecutarSQL(new Object[] { "select 1", 5 }, out salida, out error));
            Assert.Equal(new Object[] { "select 1", 1 }, (Object[])salida);
            Assert.Equal(1, servidor.EjecutarSQL(new Object[] { "" }, out salida, out error));
            Assert.Equal("Sentencia SQL vacia", error);
        }

        [Fact]
        public void AS_Operaciones_LleganAlProveedor()
        {
            Login();
            Int32 registros;
            Object parametros = DBNull.Value;
            Object dueno = "dueno";
            // The packet dspA|| and a count of 1 mean that the null command arrives as empty text
            // and DBNull.Value arrives as a one-element array. The server trims the command, so a
            // null command would throw there.
            Object paquete = servidor.AS_GetRecords("dspA", -1, out registros, 0, null, ref parametros, ref dueno);
            Assert.Equal("dspA||", Encoding.UTF8.GetString((byte[])paquete));
            Assert.Equal(1, registros);
            parametros = new Object[] { "p", "q" };
            paquete = servidor.AS_GetRecords("dspA", -1, out registros, 0, "cmd", ref parametros, ref dueno);
            Assert.Equal("dspA|cmd|p|q", Encoding.UTF8.GetString((byte[])paquete));
            Assert.Equal(2, registros);
            // The ref params are expected to come back as an empty string, not as the array that
            // was sent.
            Assert.Equal("", parametros);
            Assert.Equal("dspB:dueno", servidor.AS_GetParams("dspB", ref dueno));
            Assert.Equal("dspC:fila:2", servidor.AS_RowRequest("dspC", "fila", 2, ref dueno));
            // DBNull.Value data is expected to reach the server so that its joined text is empty,
            // leaving only dspD:.
            Assert.Equal("dspD:", servidor.AS_DataRequest("dspD", DBNull.Value));
            parametros = "x";
            servidor.AS_Execute("dspE", "borrar", ref parametros, ref dueno);
            Assert.Equal("borrar(x)", parametros);
            Int32 errores;
            // The server returns null, and the test expects KBpZaltero to hand it to the client as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("dspF", new byte[] { 1 }, 0, out errores, ref dueno));
            Assert.Equal(0, errores);
            // The session keeps provider names in order of first use and without duplicates, so
            // dspA, used twice, appears once.
            Assert.Equal("dspA,dspB,dspC,dspD,dspE,dspF", servidor.AS_GetProviderNames());
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login();
            servidor.Dispose();
            // After Dispose a call is expected to fail as a COMException that starts with
            // ObjectDisposedException rather than opening a new connection.
            COMException ex = Assert.Throws<COMException>(() => servidor.GenerarRMT(new Object[] { 1 }));
            Assert.StartsWith("System.ObjectDisposedException", ex.Message);
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMExceptionConSuTexto()
        {
            Object salida;
            // Without a login the server raises a FaultException, and its text is expected at the
            // start of the COMException message.
            COMException ex = Assert.Throws<COMException>(() => servidor.Generic(new Object[] { "a" }, out salida));
            Assert.StartsWith("Sesion sin login: Generic a", ex.Message);
        }

        [Fact]
        public void SesionCaida_EjecutarSQLYApplyUpdatesReconectanYEntranDeNuevo()
        {
            SesionCaida();
            Object salida;
            String error;
            // Success here means KBpZaltero logged in again and repeated the call after the
            // session was lost. The trailing 0 is the count of elements after the statement.
            Assert.Equal(0, servidor.EjecutarSQL(new Object[] { "select 1" }, out salida, out error));
            Assert.Equal(new Object[] { "select 1", 0 }, (Object[])salida);
            SesionCaida();
            Int32 errores;
            Object dueno = null;
            // AS_ApplyUpdates is expected to reconnect in the same way, and it returns the
            // server's null as DBNull.Value.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("dspF", new byte[] { 1 }, 0, out errores, ref dueno));
        }

        [Fact]
        public void SesionCaida_OtrasOperacionesInformanInactividadSinReintentar()
        {
            SesionCaida();
            Object salida;
            // The separator differs by member: Generic and AS_DataRequest put the inactivity text
            // straight after the type name, while BuscarFechaServidor puts two spaces between
            // them.
            COMException ex = Assert.Throws<COMException>(() => servidor.Generic(new Object[] { "a" }, out salida));
            Assert.Equal("System.TimeoutException" + Inactividad, ex.Message);
            SesionCaida();
            ex = Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
            Assert.Equal("System.TimeoutException  " + Inactividad, ex.Message);
            SesionCaida();
            ex = Assert.Throws<COMException>(() => servidor.AS_DataRequest("dspD", DBNull.Value));
            Assert.Equal("System.TimeoutException" + Inactividad, ex.Message);
            SesionCaida();
            String error;
            // ProgramLogin on a dropped session is expected to return 1, with salida 0 and a
            // non-empty error, instead of throwing.
            Assert.Equal(1, servidor.ProgramLogin(new Object[] { "usuario" }, out salida, out error));
            Assert.Equal(0, salida);
            Assert.NotEqual("", error);
        }
    }
}
