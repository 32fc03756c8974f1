// Stand-in for a MongoDB server, for running and testing this service here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoStandIn
{
    /// <summary>
    /// Speaks the MongoDB wire protocol on 127.0.0.1, one task per connection: commands come in an
    /// OP_QUERY on "db.$cmd" (answered with an OP_REPLY) or in an OP_MSG (answered with an OP_MSG
    /// holding one body section).
    /// </summary>
    public class Servidor
    {
        private const int OpReply = 1;
        private const int OpQuery = 2004;
        private const int OpMsg = 2013;

        private readonly Almacen almacen;
        private TcpListener escucha;
        private int ultimaConexion;
        private int ultimoMensaje;

        public Servidor(Almacen almacen)
        {
            this.almacen = almacen;
        }

        /// <summary>
        /// Starts listening and returns the port, which is a free one when 0 is given.
        /// </summary>
        public int Iniciar(int puerto)
        {
            escucha = new TcpListener(IPAddress.Loopback, puerto);
            escucha.Start();
            Task.Run(Aceptar);
            return ((IPEndPoint)escucha.LocalEndpoint).Port;
        }

        private async Task Aceptar()
        {
            while (true)
            {
                var cliente = await escucha.AcceptTcpClientAsync();
                int conexion = Interlocked.Increment(ref ultimaConexion);
                _ = Task.Run(() => Atender(cliente, conexion));
            }
        }

        private async Task Atender(TcpClient cliente, int conexion)
        {
            using (cliente)
            {
                var flujo = cliente.GetStream();
                var longitud = new byte[4];
                try
                {
                    while (true)
                    {
                        await flujo.ReadExactlyAsync(longitud);
                        var mensaje = new byte[BitConverter.ToInt32(longitud) - 4];
                        await flujo.ReadExactlyAsync(mensaje);
                        await flujo.WriteAsync(Responder(mensaje, conexion));
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private byte[] Responder(byte[] mensaje, int conexion)
        {
            var lector = new BinaryReader(new MemoryStream(mensaje));
            int idSolicitud = lector.ReadInt32();
            lector.ReadInt32();
            int codigo = lector.ReadInt32();
            BsonDocument comando = null;
            string baseDatos;
            if (codigo == OpQuery)
            {
                lector.ReadInt32();
                baseDatos = LeerCadena(lector).Split('.')[0];
                lector.ReadInt32();
                lector.ReadInt32();
                comando = LeerDocumento(lector);
            }
            else if (codigo == OpMsg)
            {
                uint banderas = lector.ReadUInt32();
                // When the checksum-present flag is set, the last four bytes are skipped without
                // being checked, whereas a MongoDB server verifies that CRC-32C checksum.
                long fin = mensaje.Length - ((banderas & 1) != 0 ? 4 : 0);
                var secuencias = new List<BsonElement>();
                while (lector.BaseStream.Position < fin)
                {
                    if (lector.ReadByte() == 0)
                    {
                        comando = LeerDocumento(lector);
                        continue;
                    }
                    long finSecuencia = lector.BaseStream.Position + lector.ReadInt32();
                    string identificador = LeerCadena(lector);
                    var documentos = new BsonArray();
                    while (lector.BaseStream.Position < finSecuencia)
                    {
                        documentos.Add(LeerDocumento(lector));
                    }
                    secuencias.Add(new BsonElement(identificador, documentos));
                }
                comando.AddRange(secuencias);
                baseDatos = comando["$db"].AsString;
            }
            else
            {
                throw new IOException("Unsupported opCode " + codigo);
            }

            var salida = new MemoryStream();
            var escritor = new BinaryWriter(salida);
            escritor.Write(0);
            escritor.Write(Interlocked.Increment(ref ultimoMensaje));
            escritor.Write(idSolicitud);
            if (codigo == OpQuery)
            {
                escritor.Write(OpReply);
                escritor.Write(0);
                escritor.Write(0L);
                escritor.Write(0);
                escritor.Write(1);
            }
            else
            {
                escritor.Write(OpMsg);
                escritor.Write(0u);
                escritor.Write((byte)0);
            }
            escritor.Write(Ejecutar(comando, baseDatos, conexion).ToBson());
            escritor.Seek(0, SeekOrigin.Begin);
            escritor.Write((int)salida.Length);
            return salida.ToArray();
        }

        private BsonDocument Ejecutar(BsonDocument comando, string baseDatos, int conexion)
        {
            string nombre = comando.GetElement(0).Name;
            try
            {
                switch (nombre)
                {
                    case "isMaster":
                    case "hello":
                        return new BsonDocument
                        {
                            { "ismaster", true },
                            { "helloOk", true },
                            { "minWireVersion", 0 },
                            { "maxWireVersion", 17 },
                            { "maxBsonObjectSize", 16 * 1024 * 1024 },
                            { "maxMessageSizeBytes", 48000000 },
                            { "maxWriteBatchSize", 100000 },
                            { "localTime", DateTime.UtcNow },
                            { "logicalSessionTimeoutMinutes", 30 },
                            { "connectionId", conexion },
                            { "ok", 1 }
                        };
                    case "insert":
                        // Options such as ordered and writeConcern are ignored, and Almacen makes
                        // no uniqueness check, whereas MongoDB rejects a second document with the
                        // same _id.
                        int n = almacen.Insertar(baseDatos + "." + comando[0].AsString, comando["documents"].AsBsonArray);
                        return new BsonDocument { { "n", n }, { "ok", 1 } };
                    case "aggregate":
                        string espacio = baseDatos + "." + comando[0].AsString;
                        var resultado = almacen.Agregar(espacio, comando["pipeline"].AsBsonArray);
                        // Every result goes in firstBatch with cursor id 0, so the driver never
                        // sends getMore. A MongoDB server caps the first batch and returns a live
                        // cursor id when more documents remain.
                        var cursor = new BsonDocument { { "firstBatch", new BsonArray(resultado) }, { "id", 0L }, { "ns", espacio } };
                        return new BsonDocument { { "cursor", cursor }, { "ok", 1 } };
                    default:
                        throw new NotSupportedException("no such command: '" + nombre + "'");
                }
            }
            catch (Exception e)
            {
                // Errors carry only ok and errmsg, without the code and codeName fields a MongoDB
                // server adds.
                return new BsonDocument { { "ok", 0 }, { "errmsg", e.Message } };
            }
        }

        private static string LeerCadena(BinaryReader lector)
        {
            var bytes = new List<byte>();
            for (byte b = lector.ReadByte(); b != 0; b = lector.ReadByte())
            {
                bytes.Add(b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private static BsonDocument LeerDocumento(BinaryReader lector)
        {
            int longitud = lector.ReadInt32();
            lector.BaseStream.Seek(-4, SeekOrigin.Current);
            return BsonSerializer.Deserialize<BsonDocument>(lector.ReadBytes(longitud));
        }
    }
}
