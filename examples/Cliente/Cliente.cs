// Plays the Delphi Kactus client: Cliente <server> <port> <user> <password> <provider> <record>...
using System;

namespace Cliente
{
    /// <summary>
    /// Exits with 1 and prints the server's error text when ProgramLogin reports 1; otherwise it
    /// makes the calls below and exits with 0.
    /// </summary>
    class Cliente
    {
        static int Main(string[] args)
        {
            KNmLssecBD.KNmLssec kactus = new KNmLssecBD.KNmLssec();
            kactus.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            if (kactus.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
            {
                Console.WriteLine(error);
                kactus.Dispose();
                return 1;
            }

            Midas.IAppServer appServer = kactus;
            object ownerData = null;
            object parameters = DBNull.Value;
            int errorCount, recsOut;
            // Each argument from index 5 on is sent as one delta to the provider named in args[4],
            // and the returned error count is not checked.
            for (int i = 5; i < args.Length; i++)
                appServer.AS_ApplyUpdates(args[4], args[i], 0, out errorCount, ref ownerData);
            // A count of -1 asks for every record, and DBNull.Value stands for no parameters.
            Console.WriteLine(appServer.AS_GetRecords(args[4], -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Console.WriteLine(kactus.BuscarFechaServidor());
            kactus.Dispose();
            return 0;
        }
    }
}
