using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
    // Lance les programmes construits comme leurs utilisateurs : dotnet <programme>.dll <arguments>.
    static class Outils
    {
        // tests/bin/<configuration>/net10.0 : les autres projets sortent sous la même configuration
        static readonly DirectoryInfo sortie = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/', '\\'));

        public static Process Demarrer(string projet, string nom, string arguments, string dossierTravail)
        {
            string racine = sortie.Parent.Parent.Parent.Parent.FullName;
            string dll = Path.Combine(racine, projet, "bin", sortie.Parent.Name, sortie.Name, nom + ".dll");
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + arguments) { WorkingDirectory = dossierTravail, UseShellExecute = false };
            return Process.Start(info);
        }

        // lance un programme sur son fichier parametre et attend sa fin
        public static void Executer(string projet, string nom, string fichierParametre, string dossierTravail)
        {
            using (Process programme = Demarrer(projet, nom, "\"" + fichierParametre + "\"", dossierTravail))
            {
                if (!programme.WaitForExit(60000))
                {
                    programme.Kill(true);
                    throw new TimeoutException(nom + " ne s'est pas terminé");
                }
            }
        }
    }

    // Chaque test travaille dans un dossier temporaire à lui, effacé après.
    public abstract class DossierDeTravail : IDisposable
    {
        protected readonly string dossier = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(dossier, true);
        }
    }

    // Un remplaçant de stubs/ lancé sur un port libre de 127.0.0.1, le temps d'une classe de tests.
    public abstract class Serveur : IDisposable
    {
        public readonly string Url;
        private readonly Process processus;

        // arguments : ceux du remplaçant, où {0} est son adresse
        protected Serveur(string nom, string schema = "http", string arguments = "--urls {0}")
        {
            TcpListener ecoute = new TcpListener(IPAddress.Loopback, 0);
            ecoute.Start();
            int port = ((IPEndPoint)ecoute.LocalEndpoint).Port;
            ecoute.Stop();
            Url = schema + "://127.0.0.1:" + port;
            processus = Outils.Demarrer("stubs/" + nom, nom, string.Format(arguments, Url), Path.GetTempPath());
            for (int essai = 0; ; essai++)
            {
                try
                {
                    using (TcpClient client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                    }
                    return;
                }
                catch (SocketException) when (essai < 300 && !processus.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            processus.Kill(true);
            processus.Dispose();
        }
    }
}
