/*
 * Reads a key=value parameter file named by the first command-line argument and, according to its
 * fonction entry, runs a fixed sequence of blocking HTTP calls against the REST API at
 * url_pastell. Each call sends Basic credentials and, when a certificate path is given, a PKCS#12
 * client certificate. Most calls convert the JSON answer to XML under an element named root and
 * save it at the retour path. The static id_d is the only state shared between calls: it comes
 * from the parameter file, and in the "depot" sequence CreationDocument replaces it with the new
 * document's id before the modification, upload, action and detail calls read it. Because several
 * calls save to retour, that file holds whatever the last successful saving call wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using Newtonsoft.Json;
using System.Xml;
using System.Security.Cryptography.X509Certificates;

namespace Pastell
{
    /// <summary>
    /// Each request method builds its own HttpClient through Gestionnaire, blocks on .Result and
    /// sends the same Basic header; all of them except HTTP_GET_Connect also set BaseAddress and a
    /// JSON Accept header.
    /// </summary>
    public class Program
    {
        //variables Globales
        public static string id_d = "";

        /// <summary>
        /// argv[0] must be the parameter file path; with no argument, argv[0] throws
        /// IndexOutOfRangeException before anything is sent.
        /// </summary>
        static void Main(string[] argv)
        {
            // Lines are read in order, so when a key appears twice the later line wins, except
            // list_id_doc, whose ids accumulate across lines.
            string[] Fichier_Experdoc_param = File.ReadAllLines(argv[0]);


            //Recuperation des données du fichier parametre
            string[] tableau;
            string log = "";
            string mdp = "";
            string fonction = "";
            string action = "";
            string retour = "";
            string type = "helios-generique";
            string objet_document = "";
            string fichier_pes = "";
            string visuel_pdf = "";
            string pour_signature = "";
            string pour_tresorerie = "";
            string certificat_chemin = "";
            string certificat_pwd = "";
            string url_pastell = "";
            string nom_du_champs = "";
            string parapheur_nom = "";
            string parapheur_type = "";
            // Stays 0 when the file has no id_entite line, and that 0 is then sent as id_e in
            // every query.
            int id = 0;
            List<string> list_id_doc = new List<string>();
            
            //lecture du fichier parametre
            foreach (string param in Fichier_Experdoc_param)
            {
                // Only the first '=' separates the key, so a value may hold '=' (for example a
                // password). A line with no '=' makes tableau[1] throw once its key matches a case.
                tableau = param.Split('=', 2);

                // Keys are matched exactly and case-sensitively, with no trimming: "mdp =x" has
                // the key "mdp " and falls to default, which ignores it.
                switch (tableau[0])
                {
                    case "id_login":
                        log = tableau[1];
                        break;
                    case "mdp":
                        mdp = tableau[1];
                        break;
                    case "fonction":
                        fonction = tableau[1];
                        break;
                    case "action":
                        action = tableau[1];
                        break;
                    case "type_document":
                        type = tableau[1];
                        break;
                    case "retour":
                        retour = tableau[1];
                        break;
                    case "id_entite":
                        // A non-numeric value such as "12a" makes Convert.ToInt32 throw
                        // FormatException, which ends the program before any request.
                        id = Convert.ToInt32(tableau[1]);
                        break;
                    case "id_document":
                        id_d = tableau[1];
                        break;
                    case "objet_document":
                        objet_document = tableau[1];
                        break;
                    case "fichier_pes":
                        fichier_pes = tableau[1];
                        break;
                    case "visuel_pdf":
                        visuel_pdf = tableau[1];
                        break;
                    case "pour_signature":
                        pour_signature = tableau[1];
                        break;
                    case "pour_tresorerie":
                        pour_tresorerie = tableau[1];
                        break;
                    case "certificat_chemin":
                        certificat_chemin = tableau[1];
                        break;
                    case "certificat_pwd":
                        certificat_pwd = tableau[1];
                        break;
                    case "url_pastell":
                        url_pastell = tableau[1];
                        break;
                    case "list_id_doc":
                        // "12,15" gives the ids "12" and "15"; a trailing comma adds an empty id,
                        // because Split keeps empty entries.
                        string[] lst = tableau[1].Split(',');
                        foreach (string f in lst)
                        {
                            list_id_doc.Add(f);
                        }
                        break;
                    case "parapheur_nom":
                        parapheur_nom = tableau[1];
                        break;
                    case "parapheur_type":
                        parapheur_type = tableau[1];
                        break;
                    case "nom_du_champs":
                        nom_du_champs = tableau[1];
                        break;
                    default:
                        break;
                }

           }

            // Every branch except default starts with HTTP_GET_Connect, which only prints the
            // status it gets back, so the calls after it run even if the connection test fails.
            switch (fonction)
            {
                case "liste_entite"://                             OK
                    // The entity list is saved to retour, converted as ListeEntite describes.
                    HTTP_GET_Connect(mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    ListeEntite(retour, mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    break;
                case "depot"://Ajout Doc et Envoi Fichier          OK
                    // The depot order matters: the entity list is written to retour, a document is
                    // created, its fields and files are sent, signing may start, and the detail
                    // finally overwrites retour.
                    HTTP_GET_Connect(mdp, log, certificat_chemin, certificat_pwd, url_pastell);

                    ListeEntite(retour, mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    // Must run before anything that uses id_d. On a non-success status it throws,
                    // so no field or file is sent to an older id_document.
                    CreationDocument(id, type, mdp, log, certificat_chemin, certificat_pwd, url_pastell);

                    //Liste des params
                    string parametre = "&objet=" + Uri.EscapeDataString(objet_document);
                    // Only the exact lowercase "oui" switches these flags on; "Oui" or "1" leaves
                    // them out.
                    if (pour_tresorerie == "oui")
                    {
                        parametre += "&envoi_tdt=1";
                    }
                    if (pour_signature == "oui")
                    {
                        parametre += "&envoi_signature=1";
                        if (parapheur_nom != "")
                        {
                            // With parapheur_nom "A" and parapheur_type "B", parametre gains
                            // "&iparapheur_type=A&iparapheur_sous_type=B"; parapheur_type alone,
                            // without parapheur_nom, adds nothing.
                            parametre += "&iparapheur_type=" + parapheur_nom + "&iparapheur_sous_type=" + parapheur_type ?? "";
                        }
                    }
                    //Modification Document
                    if (fichier_pes != null && fichier_pes != "")
                    {
                        // Only '/' is treated as a separator: "/data/in/flux.xml" yields the name
                        // "flux.xml".
                        string[] nom_fichier = fichier_pes.Split('/');
                        int length = nom_fichier.Count();
                        string nom = nom_fichier[length - 1];
            
                        // The file is read before any request for this field, so a missing path
                        // throws after the document was created but before this field is modified.
                        byte[] fichier_content = File.ReadAllBytes(fichier_pes);

                        // The plain field update runs first, then the same query is posted again
                        // with the file as a multipart part named "fichier_pes".
                        ModifDocument(id, id_d, type, parametre, mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                        ModifDocuEnvoieFichier(id, id_d, type, parametre, "fichier_pes", nom, fichier_content, retour, mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    }
                    // Same two-step update as the fichier_pes branch, with the form part named
                    // "visuel_pdf"; parametre is sent again, so the subject and flags are repeated
                    // in each request.
                    if (visuel_pdf != null && visuel_pdf != "")
                    {
                        string[] nom_fichier = visuel_pdf.Split('/');
                        int length = nom_fichier.Count();
                        string nom = nom_fichier[length - 1];
                        byte[] fichier_content = File.ReadAllBytes(visuel_pdf);
                        ModifDocument(id, id_d, type, parametre, mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                        ModifDocuEnvoieFichier(id, id_d, type, parametre, "visuel_pdf", nom, fichier_content, retour, mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    }

                    // In "depot" the signing action runs only when pour_signature is "oui". The
                    // detail answer then overwrites the retour file written by the earlier calls,
                    // since they all save to the same path.
                    if (pour_signature == "oui")
                    {
                        Action(id, id_d, "send-iparapheur", retour, mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    }
                    DetailDocument(id, id_d, retour, mdp, log, certificat_chemin, certificat_pwd, url_pastell);

                    // The type description is fetched and converted but not saved, so retour keeps
                    // what DetailDocument wrote.
                    DocumentTypeInfo(type, mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    
                    break;

                case "action"://                                   OK
                    HTTP_GET_Connect(mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    // The action name is taken unchanged from the "action" line of the parameter
                    // file, and the answer is saved to retour on success.
                    Action(id, id_d, action, retour, mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    break;

                case "get_doc_info"://                             OK
                    HTTP_GET_Connect(mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    DetailDocument(id, id_d, retour, mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    break;

                case "get_list_doc_info":
                    HTTP_GET_Connect(mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    // The ids come from the list_id_doc lines; with no such line the query carries
                    // only id_e.
                    DetailListeDocument(id, list_id_doc, retour, mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    break;

                case "get_list_all_doc":
                    HTTP_GET_Connect(mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    // Passing null for both offset and limit selects the branch that sends only
                    // id_e and type.
                    ListeDocumentEntite(id, type, null, null, retour, mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    break;

                case "recup_fichier":
                    HTTP_GET_Connect(mdp, log, certificat_chemin, certificat_pwd, url_pastell);
                    // num is null, so no &num is added and only the field named by nom_du_champs
                    // is requested.
                    RecuperationFichier(id, id_d, nom_du_champs, null, mdp, log, certificat_chemin, certificat_pwd, url_pastell, retour);
                    break;

                // An unknown or missing fonction sends nothing and writes no retour file.
                default:
                    break;
            }
        }

        //Gestionnaire des appels : il présente le certificat client du fichier parametre, s'il est donné
        private static HttpClientHandler Gestionnaire(string chemincertif, string pwdcertif)
        {
            // A new handler is made per request, so the certificate file is read again on every
            // call.
            HttpClientHandler gestionnaire = new HttpClientHandler();
            // An empty certificat_chemin means no client certificate; only the Basic header then
            // authenticates.
            if (chemincertif != "")
            {
                // The PKCS#12 file is opened with certificat_pwd; a wrong password or a missing
                // file throws here, before any request is sent.
                gestionnaire.ClientCertificates.Add(X509CertificateLoader.LoadPkcs12FromFile(chemincertif, pwdcertif));
            }
            return gestionnaire;
        }

        //Test de connection au compte d'acces (mdp, log, cheminCertificat, chemin 
        private static void HTTP_GET_Connect(string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {
            //Recuperation du lien du service
            string url = urlpastell + "/Connexion/connexion";
            //Debut de la connection
            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            // Unlike the other calls, the URL is the plain string url_pastell followed by
            // "/Connexion/connexion", with no BaseAddress resolution.
            Console.WriteLine("GET: + " + url);
            // The credentials are joined as login:password in ASCII, so any non-ASCII character is
            // sent as '?'; "user:pw" becomes "dXNlcjpwdw==".
            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            //Obtient la reponse 
            HttpResponseMessage response = client.GetAsync(url).Result;

            HttpContent content = response.Content;

            // The status is only printed; a 401 or 500 does not stop the caller.
            Console.WriteLine("Response StatusCode: " + (int)response.StatusCode);
            var responsexml = content.ReadAsStringAsync().Result;
            // Only the first 50 characters are printed; a body shorter than 50 characters prints
            // nothing at all.
            if (responsexml != null && responsexml.Length >= 50)
            {
                Console.WriteLine(responsexml.Substring(0, 50) + "...");
            }
        }

        /// <summary>
        /// Fetches the version endpoint and converts a successful answer to XML without saving it,
        /// so only the status line shows the result.
        /// </summary>
        private static void Version(string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {
            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            var response = client.GetAsync("/api/version.php").Result;
            string responsexml = response.Content.ReadAsStringAsync().Result;

            Console.WriteLine("Response StatusCode: " + (int)response.StatusCode);
            if (response.IsSuccessStatusCode)
            {                
                XmlDocument doc = JsonConvert.DeserializeXmlNode(responsexml, "root");
            }
        }

        /// <summary>
        /// Lists the document types and saves the converted answer to retour on success.
        /// </summary>
        private static void DocumentType(string retour, string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {

            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var response = client.GetAsync("/api/document-type.php").Result;

            string responsexml = response.Content.ReadAsStringAsync().Result;
            Console.WriteLine("Response StatusCode: " + (int)response.StatusCode);
            //si la reponse est un code 200
            if (response.IsSuccessStatusCode)
            { 
                //on la transforme en un document et on le place dans le fichier retour
                XmlDocument doc = JsonConvert.DeserializeXmlNode(responsexml, "root");
                // On a failure status nothing is written, so any earlier retour file is left as it
                // was.
                doc.Save(retour);
            }
            
        }
        //OK en besoin pour ce projet
        private static void DocumentTypeInfo(string TypeDocument, string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {//document-type-info

            XmlDocument doc = new XmlDocument();

            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // With the default type, the request path is
            // "/api/document-type-info.php?type=helios-generique".
            var response = client.GetAsync("/api/document-type-info.php?type=" + TypeDocument ?? "").Result;

            string responsexml = response.Content.ReadAsStringAsync().Result;
            Console.WriteLine("Response StatusCode: " + (int)response.StatusCode);
            if (response.IsSuccessStatusCode)
            { 
                XmlDocument donnee_recu = JsonConvert.DeserializeXmlNode(responsexml, "root");
            }
        }


        private static void ListeEntite(string retour, string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {

            XmlDocument doc = new XmlDocument();
            
            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var response = client.GetAsync("/api/list-entite.php").Result;
            //si la reponse est un code 200
            string responsejson = response.Content.ReadAsStringAsync().Result;
            Console.WriteLine("Response StatusCode: " + (int)response.StatusCode);
            if (response.IsSuccessStatusCode)
            {
                // The answer is a JSON array, and DeserializeXmlNode needs an object, so it is
                // wrapped: [{"id_e":"1"},{"id_e":"2"}] becomes root holding two entite elements,
                // one per array item.
                XmlDocument donnee_recu = JsonConvert.DeserializeXmlNode("{\"entite\":" + responsejson + "}", "root");
                donnee_recu.Save(retour);
            }

        }

        /// <summary>
        /// offset and limit are optional; the four branches below append only the ones that have a
        /// value, with limit before offset.
        /// </summary>
        private static void ListeDocumentEntite(int id_e, string type, int? offset, int? limit, string retour, string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {
            XmlDocument doc = new XmlDocument();
            string parametre = "";

            //ajout des parametres facultatif
            if (!offset.HasValue && !limit.HasValue)
            {
                // For id_e 3 and the default type, this gives "?id_e=3&type=helios-generique".
                parametre = "?id_e=" + id_e + "&type=" + type ?? "";
            }
            else if (!offset.HasValue && limit.HasValue)
            {
                parametre = "?id_e=" + id_e + "&type=" + type + "&limit=" + limit ?? "";
            }
            else if (offset.HasValue && !limit.HasValue)
            {
                parametre = "?id_e=" + id_e + "&type=" + type + "&offset=" + offset ?? "";
            }
            else if (offset.HasValue && limit.HasValue)
            {
                parametre = "?id_e=" + id_e + "&type=" + type + "&limit=" + limit + "&offset=" + offset ?? "";
            }
            
            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var response = client.GetAsync("/api/list-document.php" + parametre).Result;
            //si la reponse est un code 200
            string responsexml = response.Content.ReadAsStringAsync().Result;
            Console.WriteLine("Response StatusCode: " + (int)response.StatusCode);
            if (response.IsSuccessStatusCode)
            {
                // The array is wrapped the same way as in ListeEntite, giving one Document element
                // per listed document.
                doc = JsonConvert.DeserializeXmlNode("{\"Document\":" + responsexml + "}", "root");
                // Each Document element is replaced by one named "Doc_" plus its first child's
                // text; the first child is the first JSON property of each entry, so the name
                // follows the property order in the answer.
                foreach (XmlNode document in doc.SelectSingleNode("root").SelectNodes("Document"))
                {
                    //recuperation de l'id du document en valeur
                    var id_doc = document.FirstChild.InnerText;
                    //creation d'un element avec sont id en valeur
                    var mElement = doc.CreateElement("Doc_" + id_doc);
                    // InnerXml copies the child elements, so the renamed element keeps the same
                    // content.
                    mElement.InnerXml = document.InnerXml;
                    //ajout des attributs
                    foreach (XmlAttribute attr in document.Attributes)
                    {
                        // Clone gives mElement its own attribute node and leaves the collection
                        // being enumerated unchanged.
                        var newAttr = (XmlAttribute)attr.Clone();
                        mElement.Attributes.Append(newAttr);
                    }

                    // ReplaceChild keeps the element in the original position, so the saved file
                    // lists documents in the order the API returned them.
                    document.ParentNode.ReplaceChild(mElement, document);
                }
                doc.Save(retour);
            }
           
        }

        /// <summary>
        /// Fetches one document's detail and saves it to retour; in "depot" id_d here is the id
        /// made by CreationDocument.
        /// </summary>
        private static void DetailDocument(int id_e, string id_d, string retour, string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {
            string parametre = "";

            //Recuperation de type des parametres
            parametre = "?id_e=" + id_e + "&id_d=" + id_d ?? "";

            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // For id_e 3 and id_d "Ab12", the request path is
            // "/api/detail-document.php?id_e=3&id_d=Ab12".
            var response = client.GetAsync("/api/detail-document.php" + parametre).Result;
            //si la reponse est un code 200
            string responsexml = response.Content.ReadAsStringAsync().Result;
            // XML names cannot start with a digit, so a key "1" that opens an object is renamed:
            // {"1":"x"} becomes {"a1":"x"}. A key "1" after a comma is not matched by this
            // pattern.
            responsexml = responsexml.Replace("{\"1\"", "{\"a1\"");
            Console.WriteLine("Response StatusCode: " + (int)response.StatusCode);
            if (response.IsSuccessStatusCode)
            {
                // Only a success status writes retour; on failure the file keeps whatever an
                // earlier call saved.
                JsonConvert.DeserializeXmlNode(responsexml, "root").Save(retour);
            }
            
        }

        //"&id_d[]= ...."
        private static void DetailListeDocument(int id_e, List<string> id_d, string retour, string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {
            string parametre = "";
            string liste = "";

            foreach (string id_doc in id_d)
            {
                // For ids "12" and "15", liste becomes "&id_d[]=12&id_d[]=15", and the next step
                // gives "?id_e=3&&id_d[]=12&id_d[]=15" for id_e 3.
                liste = liste + "&id_d[]=" + id_doc ?? "";
                
            }
            //Recuperation de type des parametres
            parametre = "?id_e=" + id_e + "&" + liste ?? "";

            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var response = client.GetAsync("/api/detail-several-document.php" + parametre).Result;
            //si la reponse est un code 200
            string responsexml = response.Content.ReadAsStringAsync().Result;
            Console.WriteLine("Response StatusCode: " + (int)response.StatusCode);
            if (response.IsSuccessStatusCode)
            {
                //Recuperation du fichier resultat de la fonction
                XmlDocument doc = JsonConvert.DeserializeXmlNode(responsexml, "root");
                //recuperation des info du document
                XmlNodeList list;
                // SelectNodes("root") matches the single document element, and list is then set to
                // its children, one per document id in the answer.
                foreach (XmlNode n in list = doc.SelectNodes("root"))
                {
                    list = n.ChildNodes;

                    // ReplaceChild swaps a node in the same position, so list.Count and the index
                    // i stay aligned while the loop renames each child.
                    for (int i = 0; i < list.Count; i++)
                    {
                        //recuperation de l'id du document en valeur
                        var id_doc = list[i].Name;
                        //creation d'un element avec sont id en valeur
                        var mElement = doc.CreateElement("Doc_" + id_doc);
                        // The child's name is the JSON key of that document, so a key "Ab12"
                        // becomes an element named "Doc_Ab12" with the same content.
                        mElement.InnerXml = list[i].InnerXml;
                        //ajout des attributs
                        foreach (XmlAttribute attr in list[i].Attributes)
                        {
                            var newAttr = (XmlAttribute)attr.Clone();
                            mElement.Attributes.Append(newAttr);
                        }

                        // Attributes are copied as clones before the swap, as in
                        // ListeDocumentEntite.
                        list[i].ParentNode.ReplaceChild(mElement, list[i]);
                    }
                }
                doc.Save(retour);
            }
        }
        /// <summary>
        /// Creates an empty document of the given type in entity id_e and stores the returned id in
        /// the static id_d.
        /// </summary>
        private static void CreationDocument(int id_e, string type, string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {
            string parametre = "";

            //Recuperation de type des parametres
            parametre = "?id_e=" + id_e + "&type=" + type ?? "";

            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // For id_e 3 and the default type, the request path is
            // "/api/create-document.php?id_e=3&type=helios-generique".
            var response = client.GetAsync("/api/create-document.php" + parametre).Result;
            // sans document créé, le dépôt s'arrête : aucun autre document n'est modifié
            response.EnsureSuccessStatusCode();
            //si la reponse est un code 200
            string responsetxt = response.Content.ReadAsStringAsync().Result;
            // The answer object becomes children of root; if it has no id_d property,
            // SelectSingleNode returns null and reading InnerText throws.
            var js = JsonConvert.DeserializeXmlNode(responsetxt, "root");
            // The new document's id is stored in the static id_d, which overwrites any
            // id_document read from the parameter file; the later calls in "depot" take their
            // id from here.
            id_d = js.DocumentElement.SelectSingleNode("id_d").InnerText;
        }
        /// <summary>
        /// Sets document fields through a GET whose query carries id_e, id_d, type and the extra
        /// "&amp;key=value" pairs in parametre.
        /// </summary>
        private static void ModifDocument(int id_e, string id_d, string type, string parametre, string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {
            string param = "";
            //chargement des parametres de la focntion
            param = "?id_e=" + id_e + "&id_d=" + id_d + "&type=" + type + parametre;
            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // With parametre "&objet=Mandat%20mai", the path ends
            // "?id_e=3&id_d=Ab12&type=helios-generique&objet=Mandat%20mai".
            var response = client.GetAsync("/api/modif-document.php" + param).Result;
            //si la reponse est un code 200
            string responsexml = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                // The answer is converted but not saved, so a failure here only shows through the
                // next calls.
                XmlDocument donnee_recu = JsonConvert.DeserializeXmlNode(responsexml, "root");
            }
        }
        //OK
        private static void EnvoieFichier(int id_e, string id_d, string field_name, string file_name, string file_number, byte[] file_content, string retour, string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {
            string param = "";
            // The file_number argument is not used in the query, which always sends file_number=1.
            param = "?id_e=" + id_e + "&id_d=" + id_d + "&field_name=" + field_name + "&file_name=" + file_name + "&file_number=1";

            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));
            var content = new ByteArrayContent(file_content);

            // The file part is labeled application/pdf whatever field_name is.
            content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/pdf");
            var form = new MultipartFormDataContent();
            if (field_name == "visuel_pdf")
            {
                form.Headers.ContentType = MediaTypeHeaderValue.Parse("application/pdf");
            }
            // The part is named file_content and carries no file name; the name is passed only as
            // file_name in the query.
            form.Add(content, "file_content");
            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var response = client.PostAsync("/api/send-file.php" + param, form).Result;
            //si la reponse est un code 200
            string responsexml = response.Content.ReadAsStringAsync().Result;
            Console.WriteLine("Response StatusCode: " + (int)response.StatusCode);
            if (response.IsSuccessStatusCode)
            {
                XmlDocument donnee_recu = JsonConvert.DeserializeXmlNode(responsexml, "root");
            }
        }

        /// <summary>
        /// Queries the external-data endpoint for one field of a document and converts the answer
        /// without saving it.
        /// </summary>
        private static void ChampFichier(int id_e, string id_d, string field, string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {

            string param = "";
            param = "?id_e=" + id_e + "&id_d=" + id_d + "&field=" + field ?? "";
            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var response = client.GetAsync("/api/external-data-document.php" + param).Result;
            //si la reponse est un code 200
            string responsexml = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                XmlDocument donnees_recu = JsonConvert.DeserializeXmlNode(responsexml, "root");
            }
            
        }
        //OK
        private static void Action(int id_e, string id_d, string action, string retour, string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {
            string param = "";
            // For action "send-iparapheur" with id_e 3 and id_d "Ab12", the query is
            // "?id_e=3&id_d=Ab12&action=send-iparapheur".
            param = "?id_e=" + id_e + "&id_d=" + id_d + "&action=" + action ?? "";
            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var response = client.GetAsync("/api/action.php" + param).Result;
            //si la reponse est un code 200
            string responsexml = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                // Only a success status writes retour; on failure the file keeps the last content
                // written.
                JsonConvert.DeserializeXmlNode(responsexml, "root").Save(retour);

            }
        }

        /// <summary>
        /// Reads the journal with all filters in one query; there is no branch for absent values.
        /// </summary>
        private static void Journal(int id_e, string id_d, int id_user, string type, string format, int? offset, int? limit, string date_debut, string date_fin, string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {
            string param = "";
            // A null offset or limit is concatenated as an empty string, so the query then
            // contains "&offset=" or "&limite=" with no value.
            param = "?id_e=" + id_e + "&id_d=" + id_d + "&id_user=" + id_user + "&type=" + type + "&format=" + format + "&offset=" + offset
                + "&limite=" + limit ?? "";

            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var response = client.GetAsync("/api/journal.php" + param).Result;
            //si la reponse est un code 200
            string responsexml = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                // Without a root element name, DeserializeXmlNode needs a JSON object with exactly
                // one property and throws otherwise.
                XmlDocument donnees_recu = JsonConvert.DeserializeXmlNode(responsexml);
                
            }
        }
        //Ok
        private static void RecuperationFichier(int id_e, string id_d, string field, int? num, string mdp, string log, string chemincertif, string pwdcertif, string urlpastell, string retour)
        {
            string param = "";
            // Only a non-null num adds "&num=" to the query; Main always passes null.
            if (num != null)
            {
                param = "?id_e=" + id_e + "&id_d=" + id_d + "&field=" + field + "&num=" + num ?? "";
            }
            else//pas de parametre num
            {
                param = "?id_e=" + id_e + "&id_d=" + id_d + "&field=" + field ?? "";
            }

            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var response = client.GetAsync("/api/recuperation-fichier.php" + param).Result;
            //si la reponse est un code 200
            byte[] contenu = response.Content.ReadAsByteArrayAsync().Result;//contenu du fichier, tel quel
            if (response.IsSuccessStatusCode)
            {
                // le fichier est enregistré tel qu'il arrive, XML ou non (un PDF par exemple)
                File.WriteAllBytes(retour, contenu);
            }
            
        }

        /// <summary>
        /// Updates a document's fields and uploads one file in a single multipart POST to the same
        /// endpoint that ModifDocument calls by GET.
        /// </summary>
        private static void ModifDocuEnvoieFichier(int id_e,string id_d, string type,string parametre,string nomf,string nomfichier,byte[] fichier, string retour, string mdp, string log, string chemincertif, string pwdcertif, string urlpastell)
        {
            string param = "";

            //creation du parametres de la fonction
            param = "?id_e=" + id_e + "&id_d=" + id_d + "&type=" + type + parametre ?? "";
            HttpClient client = new HttpClient(Gestionnaire(chemincertif, pwdcertif));

            byte[] byteArray = Encoding.ASCII.GetBytes(log + ":" + mdp);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

            client.BaseAddress = new Uri(urlpastell);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            //creation du Tableau de donnée 
            var corpsrequet = new ByteArrayContent(fichier);
            var datacontent = new MultipartFormDataContent();
            // The file part is named after the form field (nomf), and nomfichier becomes the file name in
            // the part's Content-Disposition.
            datacontent.Add(corpsrequet, nomf, nomfichier);
            //recuperation de la reponse
            var response = client.PostAsync("/api/modif-document.php" + param, datacontent).Result;

            string responsexml = response.Content.ReadAsStringAsync().Result;
            
            if (response.IsSuccessStatusCode)
            {
                // On success the converted answer replaces retour, so in "depot" each upload
                // overwrites the entity list saved earlier.
                JsonConvert.DeserializeXmlNode(responsexml, "root").Save(retour);
            }
        }
    }
}
