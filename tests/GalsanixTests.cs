/*
 * Runs the built GALSANIX program against the Xfluco stub, which is started once for the whole
 * class, with each test working in its own temporary folder. A test passes key=value lines to
 * Lancer, which writes them to a parameter file, appends the return file and the WSDL address,
 * runs the program and waits for it to end. The test then reads retour.xml. Most tests first make
 * a deposit through Deposer, and the depotid it returns feeds the following etatflux, recupack or
 * listeack call. The tests also check whether the program removed its parameter file, which
 * happens after a known function even when the service refuses the call.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    public class GalsanixTests : DossierDeTravail, IClassFixture<GalsanixTests.Xfluco>
    {
        public class Xfluco : Serveur
        {
            public Xfluco() : base("XflucoServeur") { }
        }

        private readonly string url;

        public GalsanixTests(Xfluco serveur)
        {
            url = serveur.Url + "/Xfluco/wsdl.php?wsdl";
        }

        // écrit le fichier parametre dans le dossier de travail et lance GALSANIX dessus
        private void Lancer(string fichier, params string[] lignes)
        {
            // A retour.xml left by an earlier run in the same folder would be read as this run's
            // answer, so it is removed first; Retour and Deposer then see only what this run
            // wrote.
            File.Delete(Path.Combine(dossier, "retour.xml"));
            // The given lines come first and the two fixed ones last. The address keeps its ?wsdl
            // suffix, which the SOAP client strips before posting.
            File.WriteAllLines(Path.Combine(dossier, fichier), lignes.Concat(new[] { "retourxml=retour.xml", "urlwsdl=" + url }));
            Outils.Executer("002_GALSANIX/src", "GALSANIX", fichier, dossier);
        }

        private XElement Retour()
        {
            return XElement.Load(Path.Combine(dossier, "retour.xml"));
        }

        private bool Existe(string fichier)
        {
            return File.Exists(Path.Combine(dossier, fichier));
        }

        private string Deposer(string fichier, string mdp)
        {
            File.WriteAllText(Path.Combine(dossier, "pes.xml"), "<PES_Aller><Bordereau Id=\"1\" Libelle=\"Dépôt été\"/></PES_Aller>");
            Lancer(fichier, "fonction=depot", "ident=mairie", "mdp=" + mdp, "docuobjet=PES_1.xml", "sourceflux=ExperDoc", "fichierdepot=pes.xml");
            // The program removes its parameter file after a deposit whether or not the service
            // accepted it, so this holds even for the refused deposit below.
            Assert.False(Existe(fichier));
            // With no retour.xml, for example after a SOAP fault, this gives null, and a return
            // file without depotid also gives null through the string cast.
            return Existe("retour.xml") ? (string)Retour().Element("depotid") : null;
        }

        [Fact]
        public void DepotRendLeNouveauDepotid()
        {
            string depotid = Deposer("depot.txt", "secret");
            Assert.False(string.IsNullOrEmpty(depotid));
            // le service a reçu le fichier lui-même (XML lisible), accents compris, et sa taille en octets
            Lancer("accuse.txt", "fonction=recupack", "ident=mairie", "mdp=secret", "depotid=" + depotid);
            // The stub answers accepte only when the decoded bytes parse as well-formed XML, so
            // this shows the Base64 content arrived intact.
            Assert.Equal("accepte", (string)Retour().Element("etat"));
            // This compares a byte count, not a character count: the accented letters of the
            // Libelle take two bytes each in UTF-8, so a size computed from characters would fail
            // here.
            Assert.Equal(new FileInfo(Path.Combine(dossier, "pes.xml")).Length.ToString(), (string)Retour().Element("taille"));
        }

        [Fact]
        public void EtatfluxRendLEtatDuDepot()
        {
            string depotid = Deposer("depot.txt", "secret");
            Lancer("etat.txt", "fonction=etatflux", "ident=mairie", "mdp=secret", "depotid=" + depotid);
            Assert.Equal("accepte", (string)Retour().Element("etat"));
            Assert.False(Existe("etat.txt"));
        }

        [Fact]
        public void RecupackDecodeLAccuseEnXml()
        {
            string depotid = Deposer("depot.txt", "secret");
            Lancer("accuse.txt", "fonction=recupack", "ident=mairie", "mdp=secret", "depotid=" + depotid);
            Assert.Equal(depotid, (string)Retour().Element("depotid"));
            Assert.Equal("PES_1.xml", (string)Retour().Element("nom"));
            Assert.False(Existe("accuse.txt"));
        }

        [Fact]
        public void ListeackRendLesAccusesDeLaCollectivite()
        {
            string depotid = Deposer("depot.txt", "secret");
            Lancer("liste.txt", "fonction=listeack", "ident=mairie", "mdp=secret", "idcoll=21001", "filtre=accepte");
            Assert.Contains(depotid, Retour().Elements("accuse").Select(a => (string)a.Element("depotid")));
            Assert.False(Existe("liste.txt"));
        }

        [Fact]
        public void UnDepotRefuseEstEcritDansLeLog()
        {
            // le fichier parametre donné par son chemin complet : le log va à côté de lui
            Directory.CreateDirectory(Path.Combine(dossier, "parametres"));
            // The stub answers the wrong password with a SOAP fault, so no retour.xml is written
            // and Deposer gives null. Path.Combine keeps the absolute path as given.
            Assert.Null(Deposer(Path.Combine(dossier, "parametres", "depot.txt"), "faux"));
            Assert.Contains("Identifiant ou mot de passe incorrect", File.ReadAllText(Path.Combine(dossier, "parametres", "log.txt")));
        }

        [Fact]
        public void UneFonctionInconnueLaisseLeFichierParametre()
        {
            Lancer("inconnue.txt", "fonction=autre", "ident=mairie", "mdp=secret");
            // With an unknown function the program neither removes its parameter file nor writes a
            // return file.
            Assert.True(Existe("inconnue.txt"));
            Assert.False(Existe("retour.xml"));
        }
    }
}
