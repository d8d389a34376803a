/*
 * Calls each member of KBpZaltero once against an application server, prints one line per call,
 * and then disposes the object. The host comes from the first command-line argument and the port
 * from the second. Each call is wrapped in a lambda and passed to Llamar, so a COMException from
 * one call is printed and the run moves on to the next call. Texto turns every result into
 * readable text. The login with an empty user runs first, before the real login, so its rejection
 * is seen before the session is logged in.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using KBpZalteroBD;

namespace Example
{
    /// <summary>
    /// Plays the COM client: connects to the application server at host and port, logs in and
    /// calls each member once, printing each result or the message of its COMException.
    /// </summary>
    public class Programa
    {
        public static void Main(String[] args)
        {
            KBpZaltero servidor = new KBpZaltero();
            // The two arguments are read before Set_Appserver runs, so with fewer than two
            // arguments Main throws IndexOutOfRangeException before any call is made.
            servidor.Set_Appserver(args[0], args[1]);
            // The error text e is appended after the return code, so a refused login shows its
            // message on the same line.
            Llamar("ProgramLogin (usuario vacio)", () => { Object o; String e; return servidor.ProgramLogin(new Object[] { "" }, out o, out e) + " " + e; });
            Llamar("ProgramLogin", () => { Object o; String e; return servidor.ProgramLogin(new Object[] { "usuario", "clave" }, out o, out e) + " " + Texto(o) + e; });
            Llamar("Generic", () => { Object o; return servidor.Generic(new Object[] { "consulta", 1 }, out o) + " " + Texto(o); });
            Llamar("BuscarFechaServidor", () => servidor.BuscarFechaServidor());
            // A void member gives Llamar nothing to print, so the lambda returns the word hecho
            // once the call comes back.
            Llamar("ActualizarSalidas", () => { servidor.ActualizarSalidas("PRG01"); return "hecho"; });
            Llamar("BuscarPathProgramaArreglo", () => { Object o; servidor.BuscarPathProgramaArreglo(new Object[] { "nomina", "personal" }, "C:\\programas", "A", "usuario", out o); return Texto(o); });
            Llamar("GenerarRMT", () => servidor.GenerarRMT(new Object[] { "rmt", 2 }));
            Llamar("AsignaEmpresa", () => { servidor.AsignaEmpresa(new Object[] { 7 }); return "hecho"; });
            Llamar("EjecutarSQL", () => { Object o; String e; return servidor.EjecutarSQL(new Object[] { "select 1" }, out o, out e) + " " + Texto(o) + e; });
            // p starts as DBNull.Value and d as null. The record packet goes through Texto, which
            // decodes a byte array as UTF-8, and the count r that comes back through out is
            // printed after it.
            Llamar("AS_GetRecords", () => { Int32 r; Object p = DBNull.Value; Object d = null; return Texto(servidor.AS_GetRecords("dspEmpleados", -1, out r, 0, "select * from empleados", ref p, ref d)) + " " + r; });
            Llamar("AS_GetParams", () => { Object d = "dueno"; return servidor.AS_GetParams("dspEmpleados", ref d); });
            Llamar("AS_RowRequest", () => { Object d = null; return servidor.AS_RowRequest("dspEmpleados", "fila", 1, ref d); });
            Llamar("AS_DataRequest", () => servidor.AS_DataRequest("dspEmpleados", new Object[] { "dato" }));
            // AS_Execute returns nothing, so the lambda returns p, whose new value is read after
            // the call.
            Llamar("AS_Execute", () => { Object p = "x"; Object d = null; servidor.AS_Execute("dspEmpleados", "borrar", ref p, ref d); return p; });
            // The delta is sent as the UTF-8 bytes of a word, and the error count n that comes
            // back through out is printed after the result.
            Llamar("AS_ApplyUpdates", () => { Int32 n; Object d = null; return servidor.AS_ApplyUpdates("dspNomina", Encoding.UTF8.GetBytes("delta"), 0, out n, ref d) + " " + n; });
            Llamar("AS_GetProviderNames", () => servidor.AS_GetProviderNames());
            servidor.Dispose();
        }

        /// <summary>
        /// Only COMException is caught, so any other exception leaves Llamar and ends Main before
        /// the remaining calls and before Dispose.
        /// </summary>
        private static void Llamar(String nombre, Func<Object> llamada)
        {
            try
            {
                Console.WriteLine(nombre + ": " + Texto(llamada()));
            }
            catch (COMException ex)
            {
                Console.WriteLine(nombre + ": COMException " + ex.Message);
            }
        }

        /// <summary>
        /// A byte array is decoded as UTF-8, and an object array is joined as [a, b] from each
        /// element's ToString, so {"usuario", 2} prints as [usuario, 2]. Any other value goes
        /// through Convert.ToString, which gives an empty string for null.
        /// </summary>
        private static String Texto(Object valor)
        {
            if (valor is byte[]) return Encoding.UTF8.GetString((byte[])valor);
            if (valor is Object[]) return "[" + String.Join(", ", (Object[])valor) + "]";
            return Convert.ToString(valor);
        }
    }
}
