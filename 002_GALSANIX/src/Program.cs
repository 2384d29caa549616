/*
 * Runs one call to a SOAP service, driven by a key=value parameter file whose path is the first
 * argument. Main reads every line into local settings and the static urlwsdl, then picks an
 * operation from the fonction key. Each operation builds the request body by string concatenation,
 * creates a SoapClient on urlwsdl and saves the XML reply to the retourxml path. The parameter
 * file is deleted once the reply is saved; for depot it is also deleted after a network error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Text;
using NFI_SoapClient;

namespace GALSANIX
{

    class Program
    {
        // adresse du service, remplaçable par la clé urlwsdl du fichier parametre
        static string urlwsdl = "https://www.spl-xdemat.fr/Xfluco/wsdl.php?wsdl";

        static void ListAck(string iden,string mdp,string filtre,string idcoll,string retourXml,string cheminfichier)
        {

            SoapClient _client = new SoapClient(urlwsdl);
            XElement result = _client.Invoke("ListeAck", "<ident>" + iden + "</ident>" + "<mdp>" + mdp + "</mdp>" + "<filtre>" + filtre + "</filtre>" + "<idcoll>" + idcoll + "</idcoll>");
            
            result.Save(retourXml);
            // Reached only if Invoke and Save did not throw, so a failed call leaves the parameter
            // file in place.
            File.Delete(cheminfichier);
        }

        static void EtatFlux(string iden, string mdp, string depotid, string retourXml,string cheminfichier) 
        {

            SoapClient _client = new SoapClient(urlwsdl);
            XElement result = _client.Invoke("EtatFlux", "<ident>" + iden + "</ident>" + "<mdp>" + mdp + "</mdp>" + "<depotid>" + depotid + "</depotid>");
            
            result.Save(retourXml);
            File.Delete(cheminfichier);

        }

        static void RecupAck(string iden, string mdp, string depotid, string retourXml, string cheminfichier) 
        {
            string accuse = "";
            SoapClient _client = new SoapClient(urlwsdl);
            XElement result = _client.Invoke("RecupAck", "<ident>" + iden + "</ident>" + "<mdp>" + mdp + "</mdp>" + "<depotid>" + depotid + "</depotid>");
            // When several contenu elements come back, the loop keeps the last one; with none,
            // accuse stays empty.
            IEnumerable<XElement> contenu = 
                       from el in result.Descendants("contenu")
                       select el;
            foreach (XElement el in contenu)
            {
                accuse = el.Value;
            }
            // The decoded bytes must form an XML document, because Load throws on anything else
            // and nothing is saved.
            byte[] decodeFromBase64 = Convert.FromBase64String(accuse);

            
            XmlDocument x = new XmlDocument();
            
            MemoryStream s = new MemoryStream(decodeFromBase64);
            
            x.Load(s);
            x.Save(retourXml);

            File.Delete(cheminfichier);
        }

        static void Depot(string iden,string mdp,string docuobjet,string sourceflux,string fichierdepot,string retourXml,string cheminfichier)
        {

            SoapClient _client = new SoapClient(urlwsdl);
            
            // le fichier est envoyé tel quel : ses octets en Base64, et sa taille en octets
            byte[] octets = File.ReadAllBytes(fichierdepot);
            // This is the length of the raw file, not of the Base64 text: a 10-byte file gives
            // taille 10 and a 16-character contenu.
            string leng = octets.Length.ToString();
            string contenu = Convert.ToBase64String(octets);
            
            // Elements are sent in this order: ident, mdp, fictab (nom, contenu, taille), then
            // sourceflux.
            string envoi = "<ident>" + iden + "</ident>";
            envoi += "<mdp>" + mdp + "</mdp>";
            envoi += "<fictab>";
            envoi += "<nom>" + docuobjet + "</nom>";
            envoi += "<contenu>" + contenu + "</contenu>"; 
            envoi += "<taille>" + leng + "</taille>";
            envoi += "</fictab>";
            envoi += "<sourceflux>" + sourceflux + "</sourceflux>";
            // Only WebException is caught; any other exception propagates and the parameter file
            // is kept.
            try 
            {
                XElement depot = _client.Invoke("depot", envoi);
                depot.Save(retourXml);
                File.Delete(cheminfichier);
            }
            catch (WebException e)
            {
                string expMessage = "L'erreur de dépôt est: ";
                expMessage += e.GetBaseException().Message + "\n ";
                // Ends with the document name and the local time, after the root exception's
                // message.
                expMessage = expMessage + "Pour le document " + docuobjet + " " + DateTime.Now;
                // le log va dans le dossier du fichier parametre
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(cheminfichier)), "log.txt"), expMessage);
                // Unlike the other operations, depot deletes the parameter file even when the call
                // failed, so a retry needs a new file.
                File.Delete(cheminfichier);
            }
        }

        static void Main(string[] argv)
        {
            string[] tableau;
            //----variable soap-----//
            
            string ident="";
            string mdp = "";
            string filtre = "";
            string depotid = "";
            string idcoll = "";
            string docuobjet = "";
            string sourceflux = "";
            string fichierdepot = "";
            string retourXml = "";
            string fonction = "";            

            // A missing first argument makes argv[0] throw before any call is made.
            string[] lines = System.IO.File.ReadAllLines(argv[0]);
            foreach (String ligne in lines)
            {
                // The split only yields the key; each value is cut after "key=", so "mdp=a=b"
                // gives mdp "a=b". Keys must match exactly, unknown keys are ignored and a
                // repeated key keeps its last value.
                tableau = ligne.Split('=');
                switch (tableau[0])
                {
                    case "ident":
                        ident = ligne.Substring(6);
                        break;
                    case "mdp":
                        mdp = ligne.Substring(4);
                        break;
                    case "filtre":
                        filtre = ligne.Substring(7);
                        break;
                    case "depotid":
                        depotid = ligne.Substring(8);
                        break;
                    case "idcoll":
                        idcoll = ligne.Substring(7);
                        break;
                    case "docuobjet":
                        docuobjet = ligne.Substring(10);
                        break;
                    case "sourceflux":
                        sourceflux = ligne.Substring(11);
                        break;
                    case "fichierdepot":
                        fichierdepot = ligne.Substring(13);
                        break;
                    // The file key is lowercase retourxml, while the variable is named retourXml.
                    case "retourxml":
                        retourXml = ligne.Substring(10);
                        break;
                    case "fonction":
                        fonction = ligne.Substring(9);
                        break;
                    // Must be applied before dispatch, since every operation builds its SoapClient
                    // from the static field.
                    case "urlwsdl":
                        urlwsdl = ligne.Substring(8);
                        break;
                    default:
                        break;
                }
                
            }

            // Values are compared exactly; an empty or unknown fonction does nothing and keeps the
            // parameter file.
            switch(fonction)
            {
                case "listeack":
                    ListAck(ident,mdp,filtre, idcoll,retourXml,argv[0]);
                    break;

                case "etatflux":
                    EtatFlux(ident, mdp, depotid, retourXml, argv[0]);
                    break;

                case "recupack":
                    RecupAck(ident,mdp,depotid,retourXml, argv[0]);         
                    break;

                case "depot":
                    Depot(ident, mdp, docuobjet, sourceflux, fichierdepot, retourXml, argv[0]);
                    break;

                default:
                    break;
            }
        }

    }
}
