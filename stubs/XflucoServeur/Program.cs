/*
 * Remplaçant du service SOAP Xfluco qu'appelle GALSANIX : POST /Xfluco/wsdl.php, opérations depot,
 * EtatFlux, RecupAck et ListeAck. Les comptes sont dans comptes.xml ; les dépôts sont gardés en mémoire
 * tant qu'il tourne. Lancement : dotnet run --project stubs/XflucoServeur -- --urls http://127.0.0.1:PORT
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace XflucoServeur
{
    class Depot
    {
        public int depotid;
        public string ident, idcoll, nom, taille, sourceflux;
        public byte[] octets;

        // accepté quand le fichier déposé est un XML bien formé, rejeté sinon
        public string Etat()
        {
            try
            {
                using (XmlReader lecteur = XmlReader.Create(new MemoryStream(octets)))
                {
                    while (lecteur.Read()) { }
                }
                return "accepte";
            }
            catch (XmlException)
            {
                return "rejete";
            }
        }

        public XElement Accuse()
        {
            return new XElement("accuse", new XElement("depotid", depotid), new XElement("nom", nom),
                new XElement("taille", taille), new XElement("sourceflux", sourceflux), new XElement("etat", Etat()));
        }
    }

    class Program
    {
        static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly List<Depot> depots = new List<Depot>();

        static void Main(string[] args)
        {
            XElement[] comptes = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "comptes.xml")).Root.Elements("compte").ToArray();
            WebApplication app = WebApplication.Create(args);
            app.MapPost("/Xfluco/wsdl.php", async (HttpContext contexte) =>
            {
                XElement appel = (await XDocument.LoadAsync(contexte.Request.Body, LoadOptions.None, contexte.RequestAborted)).Root.Element(soap + "Body").Elements().First();
                string Valeur(string nom) => (string)appel.Descendants(nom).FirstOrDefault() ?? "";
                XElement compte = comptes.FirstOrDefault(c => (string)c.Attribute("ident") == Valeur("ident") && (string)c.Attribute("mdp") == Valeur("mdp"));
                if (compte == null)
                {
                    return Faute("Identifiant ou mot de passe incorrect");
                }
                XElement reponse = new XElement(appel.Name.LocalName + "Response");
                lock (depots)
                {
                    if (appel.Name.LocalName == "depot")
                    {
                        byte[] octets;
                        try
                        {
                            // le contenu arrive en Base64
                            octets = Convert.FromBase64String(Valeur("contenu"));
                        }
                        catch (FormatException)
                        {
                            return Faute("Contenu du fichier illisible");
                        }
                        Depot depot = new Depot
                        {
                            depotid = depots.Count + 1, ident = Valeur("ident"), idcoll = (string)compte.Attribute("idcoll"),
                            nom = Valeur("nom"), taille = Valeur("taille"), sourceflux = Valeur("sourceflux"), octets = octets
                        };
                        depots.Add(depot);
                        reponse.Add(new XElement("depotid", depot.depotid));
                    }
                    else if (appel.Name.LocalName == "ListeAck")
                    {
                        if (Valeur("idcoll") != (string)compte.Attribute("idcoll"))
                        {
                            return Faute("Collectivité inconnue pour ce compte");
                        }
                        reponse.Add(depots.Where(d => d.idcoll == Valeur("idcoll") && (Valeur("filtre") == "" || d.Etat() == Valeur("filtre")))
                            .Select(d => d.Accuse()));
                    }
                    else if (appel.Name.LocalName == "EtatFlux" || appel.Name.LocalName == "RecupAck")
                    {
                        Depot depot = depots.FirstOrDefault(d => d.depotid.ToString() == Valeur("depotid") && d.ident == Valeur("ident"));
                        if (depot == null)
                        {
                            return Faute("Dépôt inconnu : " + Valeur("depotid"));
                        }
                        if (appel.Name.LocalName == "EtatFlux")
                        {
                            reponse.Add(new XElement("depotid", depot.depotid), new XElement("etat", depot.Etat()));
                        }
                        else
                        {
                            string accuse = depot.Accuse().ToString(SaveOptions.DisableFormatting);
                            reponse.Add(new XElement("contenu", Convert.ToBase64String(Encoding.UTF8.GetBytes(accuse))));
                        }
                    }
                    else
                    {
                        return Faute("Opération inconnue : " + appel.Name.LocalName);
                    }
                }
                return Enveloppe(reponse, 200);
            });
            app.Run();
        }

        static IResult Faute(string message)
        {
            return Enveloppe(new XElement(soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", message)), 500);
        }

        static IResult Enveloppe(XElement contenu, int statut)
        {
            XElement enveloppe = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", contenu));
            return Results.Content(enveloppe.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8", Encoding.UTF8, statut);
        }
    }
}
