// Stand-in for a MongoDB server, for running and testing this service here.
using System;
using System.Threading;

namespace MongoStandIn
{
    /// <summary>
    /// Arguments: the port (default 27017), then pairs DATABASE.COLLECTION FILE, each file a
    /// MongoDB Extended JSON array of documents loaded as an insert would.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 27017;
            var almacen = new Almacen();
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                almacen.Cargar(args[i], args[i + 1]);
            }
            new Servidor(almacen).Iniciar(puerto);
            Console.WriteLine("Stand-in for a MongoDB server listening on 127.0.0.1:" + puerto);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
