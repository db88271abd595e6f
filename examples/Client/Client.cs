// Does the COM client's part: creates KNmApted, points it at the server, logs in and makes two calls.
using System;
using KNmAptedBD;

namespace Client
{
    public static class Program
    {
        /// <summary>
        /// Formats a value for the console and recurses into nested object arrays, so { 1, { 2, 3 }
        /// } prints that way; anything else goes through Convert.ToString.
        /// </summary>
        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{ " + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + " }";
        }

        public static int Main(string[] args)
        {
            using (KNmApted servidor = new KNmApted())
            {
                // args[0] and args[1] give the server (host:port and service name, as the tests
                // pass them); args[2] and args[3] are the login's two values.
                servidor.Set_Appserver(args[0], args[1]);

                object dataOut;
                string error;
                int login = servidor.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + Texto(dataOut));
                // A result of 1 means the login failed, so the error is printed and the process
                // exits with 1.
                if (login == 1)
                {
                    Console.WriteLine("Error: " + error);
                    return 1;
                }

                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());

                int recsOut;
                object parametros = "1";
                object ownerData = null;
                object registros = servidor.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parametros, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + recsOut + " " + Texto(registros));
            }
            return 0;
        }
    }
}
