/*
 * Drives a ServiceGateway through one login and a round of its calls against the server named on
 * the command line, printing each result. Set_Appserver comes first, and ProgramLogin must answer
 * 0 before any other call is made. Failures reach this code as COMException and are printed, and
 * the gateway is disposed in the finally block, including on the early return after a failed
 * login.
 */
using System;
using System.Runtime.InteropServices;
using Gateway;

namespace Example
{
    /// <summary>
    /// Does the legacy client's part: Example HOST PORT USER PASSWORD.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Formats a result for printing: an object array becomes a braced list, formatted
        /// recursively, and a byte array becomes hex pairs, for example {1, 2} as "byte[] 01-02".
        /// </summary>
        private static string Show(object value)
        {
            if (value is object[] values)
            {
                return "{" + string.Join(", ", Array.ConvertAll(values, Show)) + "}";
            }
            if (value is byte[] bytes)
            {
                return "byte[] " + BitConverter.ToString(bytes);
            }
            return value is DBNull ? "DBNull" : Convert.ToString(value);
        }

        /// <summary>
        /// Arguments in order: host, port, user, password.
        /// </summary>
        public static void Main(string[] args)
        {
            // Created as the COM runtime creates it for the ProgId KNmCisriBD.KNmCisri.
            ServiceGateway gateway = new ServiceGateway();
            try
            {
                // Points the gateway at the server before anything else, since every later call
                // goes over that connection.
                gateway.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                // The user and password go in as a two-element array, and 0 means the login
                // succeeded.
                int login = gateway.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + login + ", error \"" + error + "\", out " + Show(dataOut));
                if (login != 0)
                {
                    return;
                }

                int errorCount;
                object ownerData = null;
                // An arbitrary four-byte delta, enough to see it travel to the server.
                object packet = new byte[] { 1, 2, 3, 4 };
                Console.WriteLine("AS_ApplyUpdates: " + Show(gateway.AS_ApplyUpdates("Clientes", packet, -1, out errorCount, ref ownerData)) + ", errors " + errorCount);

                int recsOut;
                // DBNull.Value stands for "no parameters".
                object parameters = DBNull.Value;
                object records = gateway.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + Show(records) + ", records " + recsOut);

                Console.WriteLine("AS_GetProviderNames: " + Show(gateway.AS_GetProviderNames()));

                int generic = gateway.Generic(new object[] { "Empresa", 1 }, out dataOut);
                Console.WriteLine("Generic: " + generic + ", out " + Show(dataOut));

                int sql = gateway.EjecutarSQL(new object[] { "SELECT * FROM Clientes" }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + sql + ", error \"" + error + "\", out " + Show(dataOut));

                Console.WriteLine("BuscarFechaServidor: " + gateway.BuscarFechaServidor());
            }
            catch (COMException ex)
            {
                // Only COMException is caught, because that is how the gateway reports service
                // faults and lost sessions.
                Console.WriteLine("COMException: " + ex.Message);
            }
            finally
            {
                gateway.Dispose();
            }
        }
    }
}
