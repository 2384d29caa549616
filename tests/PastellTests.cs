/*
 * Runs the built Pastell program against two instances of the PastellServeur stub: one over plain
 * HTTP, and one over HTTPS that requires a client certificate. For each call Executer writes
 * param.txt, with a default address, return path and entity 1 ahead of the test's own lines, and
 * runs the program in the test's temporary folder. Lancer then loads retour.xml, or gives null
 * when the program wrote none. Most tests first deposit a document through Deposer and pass its
 * id_d to the next call, and the logins admin and agent are checked by the stub against its data
 * file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Both fixtures are created once for the class, so the HTTP and HTTPS servers run side by side
    /// and keep their in-memory documents across tests.
    /// </summary>
    public class PastellTests : DossierDeTravail, IClassFixture<PastellTests.PastellServeur>, IClassFixture<PastellTests.PastellServeurCertificat>
    {
        public class PastellServeur : Serveur
        {
            public PastellServeur() : base("PastellServeur") { }
        }

        // Un serveur qui exige le certificat client : un seul certificat autosigné de 127.0.0.1 sert au
        // serveur et au client, et SSL_CERT_FILE le donne pour seule autorité aux deux processus.
        public class PastellServeurCertificat : Serveur
        {
            /// <summary>
            /// The path is static so that the test can hand the same file to Pastell as its client
            /// certificate. It is set before Creer runs inside the base constructor call, so Creer
            /// writes to an existing folder.
            /// </summary>
            public static readonly string Pfx = Path.Combine(Directory.CreateTempSubdirectory().FullName, "certificat.pfx");

            public PastellServeurCertificat() : base("PastellServeur", "https", "--Kestrel:Endpoints:Https:Url={0} --Kestrel:Endpoints:Https:ClientCertificateMode=RequireCertificate"
                + " --Kestrel:Endpoints:Https:Certificate:Path=" + Creer() + " --Kestrel:Endpoints:Https:Certificate:Password=test") { }

            private static string Creer()
            {
                using (RSA cle = RSA.Create(2048))
                {
                    CertificateRequest demande = new CertificateRequest("CN=127.0.0.1", cle, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    SubjectAlternativeNameBuilder noms = new SubjectAlternativeNameBuilder();
                    noms.AddIpAddress(IPAddress.Loopback);
                    demande.CertificateExtensions.Add(noms.Build());
                    // Starting the validity one day back keeps small clock differences from making
                    // the certificate not yet valid.
                    using (X509Certificate2 certificat = demande.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)))
                    {
                        File.WriteAllBytes(Pfx, certificat.Export(X509ContentType.Pfx, "test"));
                        // The PEM copy holds only the public certificate; it is the file that
                        // SSL_CERT_FILE names.
                        File.WriteAllText(Pfx + ".pem", certificat.ExportCertificatePem());
                    }
                }
                // The variable is set in the test process, so every child process started
                // afterwards inherits it, including the HTTPS server started just after this
                // returns and each later Pastell run.
                Environment.SetEnvironmentVariable("SSL_CERT_FILE", Pfx + ".pem");
                return Pfx;
            }
        }

        private const string Pes = "<PES_Aller><Bordereau Id=\"1\" /></PES_Aller>";
        private readonly string url, urlCertificat;

        public PastellTests(PastellServeur serveur, PastellServeurCertificat serveurCertificat)
        {
            url = serveur.Url;
            urlCertificat = serveurCertificat.Url;
        }

        // lance Pastell sur un fichier parametre et rend le fichier retour, ou null s'il n'est pas écrit
        private XElement Lancer(params string[] lignes)
        {
            string retour = Executer(lignes);
            // The program writes no return file on failure, for example on a wrong password or an
            // unknown action.
            return File.Exists(retour) ? XElement.Load(retour) : null;
        }

        // lance Pastell sur un fichier parametre et rend le chemin du fichier retour ; les lignes données
        // l'emportent sur l'adresse, le retour et l'entité par défaut
        private string Executer(params string[] lignes)
        {
            string retour = Path.Combine(dossier, "retour.xml");
            File.Delete(retour);
            File.WriteAllLines(Path.Combine(dossier, "param.txt"), new[] { "url_pastell=" + url, "retour=" + retour, "id_entite=1" }.Concat(lignes));
            Outils.Executer("003_Pastell/src", "Pastell", "param.txt", dossier);
            return retour;
        }

        // dépose un document et rend son détail
        private XElement Deposer(string pour_signature)
        {
            File.WriteAllText(Path.Combine(dossier, "flux.xml"), Pes);
            File.WriteAllText(Path.Combine(dossier, "visuel.pdf"), "%PDF-1.4");
            // pour_signature decides the document's last action. With oui the document is sent to
            // the parapheur (last_action send-iparapheur); with non it stays at modification.
            return Lancer("fonction=depot", "id_login=admin", "mdp=admin", "objet_document=Bordereau 1", "pour_tresorerie=oui",
                "pour_signature=" + pour_signature, "parapheur_nom=HELIOS", "parapheur_type=PES",
                "fichier_pes=" + Path.Combine(dossier, "flux.xml"), "visuel_pdf=" + Path.Combine(dossier, "visuel.pdf"));
        }

        private string DeposerId()
        {
            // Deposer returns the document's detail read back after the deposit, so the id_d is
            // under info.
            return (string)Deposer("oui").Element("info").Element("id_d");
        }

        [Fact]
        public void ListeEntiteRendLesEntitesDuLogin()
        {
            XElement retour = Lancer("fonction=liste_entite", "id_login=agent", "mdp=agent");
            Assert.Equal(new[] { "Syndicat des eaux" }, retour.Elements("entite").Select(e => (string)e.Element("denomination")));
        }

        [Fact]
        public void DepotEnvoieLesFichiersAuParapheur()
        {
            XElement detail = Deposer("oui");
            Assert.Equal("send-iparapheur", (string)detail.Element("info").Element("last_action"));
            Assert.Equal("Bordereau 1", (string)detail.Element("info").Element("titre"));
            Assert.Equal("flux.xml", (string)detail.Element("data").Element("fichier_pes"));
            Assert.Equal("visuel.pdf", (string)detail.Element("data").Element("visuel_pdf"));
            // The parapheur_nom value HELIOS ends up in the document's iparapheur_type field.
            Assert.Equal("HELIOS", (string)detail.Element("data").Element("iparapheur_type"));
        }

        [Fact]
        public void UnDepotSansSignatureNEstPasEnvoyeAuParapheurEtGardeSonDetail()
        {
            XElement detail = Deposer("non");
            Assert.Equal("modification", (string)detail.Element("info").Element("last_action"));
            Assert.Equal("flux.xml", (string)detail.Element("data").Element("fichier_pes"));
        }

        [Fact]
        public void UnDepotDontLaCreationEchoueNeModifieAucunDocument()
        {
            string id_d = DeposerId();
            File.WriteAllText(Path.Combine(dossier, "autre.xml"), "<PES_Aller />");
            // The same id_d with an unknown document type: the stub refuses both unknown types and
            // documents of another entity, so nothing is changed, and the detail below must still
            // show the first deposit.
            Lancer("fonction=depot", "type_document=inconnu", "id_document=" + id_d, "id_login=admin", "mdp=admin", "objet_document=Autre",
                "fichier_pes=" + Path.Combine(dossier, "autre.xml"));
            XElement detail = Lancer("fonction=get_doc_info", "id_document=" + id_d, "id_login=admin", "mdp=admin");
            Assert.Equal("Bordereau 1", (string)detail.Element("info").Element("titre"));
            Assert.Equal("flux.xml", (string)detail.Element("data").Element("fichier_pes"));
        }

        [Fact]
        public void ActionLanceLActionSurLeDocument()
        {
            string id_d = DeposerId();
            // The stub accepts send-tdt only when the fields listed for that action are filled,
            // and the deposit with pour_signature=oui has filled them.
            Assert.Equal("true", (string)Lancer("fonction=action", "action=send-tdt", "id_document=" + id_d, "id_login=admin", "mdp=admin").Element("result"));
            // The stub answers an unknown action with HTTP 400, and the program then writes no
            // return file.
            Assert.Null(Lancer("fonction=action", "action=inconnue", "id_document=" + id_d, "id_login=admin", "mdp=admin"));
        }

        [Fact]
        public void GetDocInfoRendLeDetail()
        {
            string id_d = DeposerId();
            XElement detail = Lancer("fonction=get_doc_info", "id_document=" + id_d, "id_login=admin", "mdp=admin");
            Assert.Equal(id_d, (string)detail.Element("info").Element("id_d"));
        }

        [Fact]
        public void GetListDocInfoRendUnElementParDocument()
        {
            string premier = DeposerId(), second = DeposerId();
            XElement retour = Lancer("fonction=get_list_doc_info", "list_id_doc=" + premier + "," + second, "id_login=admin", "mdp=admin");
            // Each document becomes an element named Doc_ followed by its id_d, in the order the
            // ids were listed.
            Assert.Equal(new[] { "Doc_" + premier, "Doc_" + second }, retour.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("flux.xml", (string)retour.Element("Doc_" + second).Element("data").Element("fichier_pes"));
        }

        [Fact]
        public void GetListAllDocListeLesDocumentsDuType()
        {
            string id_d = DeposerId();
            XElement retour = Lancer("fonction=get_list_all_doc", "id_login=admin", "mdp=admin");
            // No type_document line is given, so the program uses its default type. The stub lists
            // only documents of that type in entity 1, and the ones deposited by earlier tests may
            // be present too.
            Assert.Equal(id_d, (string)retour.Element("Doc_" + id_d).Element("id_d"));
        }

        [Fact]
        public void RecupFichierRendLeFichierDuChamp()
        {
            string id_d = DeposerId();
            XElement retour = Lancer("fonction=recup_fichier", "id_document=" + id_d, "nom_du_champs=fichier_pes", "id_login=admin", "mdp=admin");
            // An XML file is written back as XML, so it is compared node by node rather than byte
            // by byte.
            Assert.True(XNode.DeepEquals(XElement.Parse(Pes), retour));
            // un fichier qui n'est pas du XML est enregistré tel quel
            string pdf = Executer("fonction=recup_fichier", "id_document=" + id_d, "nom_du_champs=visuel_pdf", "id_login=admin", "mdp=admin");
            Assert.Equal(File.ReadAllBytes(Path.Combine(dossier, "visuel.pdf")), File.ReadAllBytes(pdf));
        }

        [Fact]
        public void ListeEntitePresenteLeCertificatClient()
        {
            // Only the address changes; the client presents the same self-signed certificate the
            // server uses, which chains to the authority given by SSL_CERT_FILE.
            XElement retour = Lancer("fonction=liste_entite", "id_login=agent", "mdp=agent", "url_pastell=" + urlCertificat,
                "certificat_chemin=" + PastellServeurCertificat.Pfx, "certificat_pwd=test");
            Assert.Equal("Syndicat des eaux", (string)retour.Element("entite").Element("denomination"));
        }

        [Fact]
        public void UnMauvaisMotDePasseNEcritPasDeRetour()
        {
            // The stub's middleware answers 401 before any endpoint runs, so no return file is
            // written.
            Assert.Null(Lancer("fonction=liste_entite", "id_login=admin", "mdp=faux"));
        }
    }
}
