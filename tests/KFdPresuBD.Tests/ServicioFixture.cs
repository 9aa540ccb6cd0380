using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KFdPresuBD.Tests
{
    /// <summary>
    /// Arranca con mono el servicio sustituto de stubs/KFdPresuWCF en un puerto libre y guarda lo que escribe.
    /// </summary>
    public class ServicioFixture : IDisposable
    {
        public string Puerto { get; private set; }
        public List<string> Salida { get; } = new List<string>();
        private readonly string programa;
        private Process proceso;

        public ServicioFixture()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            this.Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            string raiz = AppContext.BaseDirectory;
            // If no parent folder holds the solution file, GetDirectoryName finally returns null
            // and Path.Combine throws.
            while (!File.Exists(Path.Combine(raiz, "KFdPresuBD.slnx")))
            {
                raiz = Path.GetDirectoryName(raiz.TrimEnd(Path.DirectorySeparatorChar));
            }
            this.programa = Path.Combine(raiz, "stubs/KFdPresuWCF/bin/Debug/net48/KFdPresuWCF.exe");
            this.Iniciar();
        }

        public void Iniciar()
        {
            ProcessStartInfo inicio = new ProcessStartInfo("mono", this.programa + " " + this.Puerto);
            inicio.RedirectStandardOutput = true;
            lock (this.Salida)
            {
                this.Salida.Clear();
            }
            this.proceso = Process.Start(inicio);
            // Lines arrive only after BeginOutputReadLine, so attaching here loses none; Salida is
            // locked because events come on another thread.
            this.proceso.OutputDataReceived += (sender, e) => { lock (this.Salida) { this.Salida.Add(e.Data); } };
            this.proceso.BeginOutputReadLine();
            if (!this.Escribio("KFdPresuWCF escuchando en net.tcp://localhost:" + this.Puerto + "/KFdPresuWCF"))
            {
                throw new InvalidOperationException("El servicio KFdPresuWCF no arrancó");
            }
        }

        public bool Escribio(string linea)
        {
            return SpinWait.SpinUntil(() => { lock (this.Salida) { return this.Salida.Contains(linea); } }, 10000);
        }

        public void Detener()
        {
            this.proceso.Kill();
            this.proceso.WaitForExit();
        }

        public void Dispose()
        {
            this.Detener();
        }
    }
}
