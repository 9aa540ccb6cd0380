using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace KFdPresuBD.Tests
{
    /// <summary>
    /// Escucha en ::1 con el puerto del servicio (el cliente prueba ::1 antes que 127.0.0.1) y pasa todo al servicio;
    /// tras Cortar, las conexiones ya abiertas dejan de recibir las respuestas, como si se perdieran en la red.
    /// </summary>
    public class Intermediario : IDisposable
    {
        private readonly TcpListener escucha;
        private int conexiones;
        private int cortadas;

        public Intermediario(string puerto)
        {
            int numeroPuerto = int.Parse(puerto);
            this.escucha = new TcpListener(IPAddress.IPv6Loopback, numeroPuerto);
            this.escucha.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient cliente = await this.escucha.AcceptTcpClientAsync();
                    int numero = Interlocked.Increment(ref this.conexiones);
                    TcpClient servicio = new TcpClient();
                    servicio.Connect(IPAddress.Loopback, numeroPuerto);
                    _ = Pasar(cliente.GetStream(), servicio.GetStream(), () => false);
                    _ = Pasar(servicio.GetStream(), cliente.GetStream(), () => numero <= this.cortadas);
                }
            });
        }

        public void Cortar()
        {
            // Example: after three accepted connections, cortadas becomes 3, so connections 1 to 3
            // stop getting replies while connection 4 still does.
            this.cortadas = this.conexiones;
        }

        private static async Task Pasar(NetworkStream origen, NetworkStream destino, Func<bool> cortada)
        {
            byte[] bloque = new byte[65536];
            int leidos;
            while ((leidos = await origen.ReadAsync(bloque, 0, bloque.Length)) > 0)
            {
                if (!cortada())
                {
                    await destino.WriteAsync(bloque, 0, leidos);
                }
            }
            destino.Socket.Shutdown(SocketShutdown.Send);
        }

        public void Dispose()
        {
            this.escucha.Stop();
        }
    }
}
