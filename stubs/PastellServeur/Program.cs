/*
 * Remplaçant de l'API du serveur Pastell qu'appelle le programme Pastell : seules les adresses que ses
 * fonctions atteignent. Authentification Basic sur les comptes de donnees.json, qui tient aussi les
 * entités et les types de document ; les documents sont gardés en mémoire tant qu'il tourne.
 * Lancement : dotnet run --project stubs/PastellServeur -- --urls http://127.0.0.1:PORT
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace PastellServeur
{
    class Document
    {
        public string id_d, id_e, type, derniere_action = "creation";
        public DateTime date = DateTime.Now;
        public Dictionary<string, string> champs = new Dictionary<string, string>();
        public Dictionary<string, (string nom, byte[] octets)> fichiers = new Dictionary<string, (string nom, byte[] octets)>();

        public void Action(string action)
        {
            derniere_action = action;
            date = DateTime.Now;
        }

        // un champ est renseigné quand il porte un fichier ou une valeur autre que vide ou 0
        public bool Renseigne(string champ)
        {
            return fichiers.ContainsKey(champ) || (champs.TryGetValue(champ, out string valeur) && valeur != "" && valeur != "0");
        }

        public JsonObject Info()
        {
            return new JsonObject
            {
                ["id_d"] = id_d, ["id_e"] = id_e, ["type"] = type, ["titre"] = champs.GetValueOrDefault("objet", ""),
                ["last_action"] = derniere_action, ["last_action_date"] = date.ToString("yyyy-MM-dd HH:mm:ss")
            };
        }

        public JsonObject Detail()
        {
            JsonObject data = new JsonObject();
            foreach (KeyValuePair<string, string> champ in champs)
            {
                data[champ.Key] = champ.Value;
            }
            foreach (KeyValuePair<string, (string nom, byte[] octets)> fichier in fichiers)
            {
                data[fichier.Key] = fichier.Value.nom;
            }
            return new JsonObject { ["info"] = Info(), ["data"] = data };
        }
    }

    class Program
    {
        static readonly JsonNode donnees = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "donnees.json")));
        static readonly List<Document> documents = new List<Document>();

        static void Main(string[] args)
        {
            WebApplication app = WebApplication.Create(args);
            SemaphoreSlim verrou = new SemaphoreSlim(1);
            // chaque appel doit porter un compte de donnees.json ; les appels passent un à un
            app.Use(async (contexte, suite) =>
            {
                contexte.Items["compte"] = Compte(contexte);
                if (contexte.Items["compte"] == null)
                {
                    await Erreur(401, "Identifiant ou mot de passe incorrect").ExecuteAsync(contexte);
                    return;
                }
                await verrou.WaitAsync();
                try
                {
                    await suite();
                }
                finally
                {
                    verrou.Release();
                }
            });

            app.MapGet("/Connexion/connexion", (HttpContext c) =>
                Results.Json(new JsonObject { ["result"] = "ok", ["login"] = (string)((JsonNode)c.Items["compte"])["login"], ["message"] = "Connexion réussie au remplaçant Pastell" }));

            app.MapGet("/api/list-entite.php", (HttpContext c) =>
                Results.Json(new JsonArray(donnees["entites"].AsArray().Where(e => Voit(c, e["id_e"].ToString())).Select(e => e.DeepClone()).ToArray())));

            app.MapGet("/api/document-type-info.php", (HttpContext c) =>
                Type(Q(c, "type")) == null ? Erreur(404, "Type de document inconnu : " + Q(c, "type")) : Results.Json(Type(Q(c, "type"))["champs"]));

            app.MapGet("/api/create-document.php", (HttpContext c) =>
            {
                if (Entite(c) == null || Type(Q(c, "type")) == null)
                {
                    return Erreur(404, "Entité ou type de document inconnu");
                }
                Document document = new Document { id_d = "d" + Guid.NewGuid().ToString("N").Substring(0, 7), id_e = Q(c, "id_e"), type = Q(c, "type") };
                documents.Add(document);
                return Results.Json(new JsonObject { ["id_d"] = document.id_d });
            });

            app.MapMethods("/api/modif-document.php", new[] { "GET", "POST" }, async (HttpContext c) =>
            {
                Document document = Doc(c, Q(c, "id_d"));
                if (document == null)
                {
                    return Erreur(404, "Document inconnu : " + Q(c, "id_d"));
                }
                JsonNode champs = Type(document.type)["champs"];
                foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> parametre in c.Request.Query)
                {
                    if (champs[parametre.Key] != null && (string)champs[parametre.Key] != "file")
                    {
                        document.champs[parametre.Key] = parametre.Value.ToString();
                    }
                }
                if (c.Request.HasFormContentType)
                {
                    foreach (IFormFile fichier in (await c.Request.ReadFormAsync()).Files.Where(f => (string)champs[f.Name] == "file"))
                    {
                        MemoryStream contenu = new MemoryStream();
                        await fichier.CopyToAsync(contenu);
                        document.fichiers[fichier.Name] = (fichier.FileName, contenu.ToArray());
                    }
                }
                document.Action("modification");
                return Results.Json(new JsonObject { ["result"] = "ok", ["formulaire_ok"] = 1, ["message"] = "Le formulaire est modifié" });
            });

            // une action n'est possible que si tous les champs qu'elle requiert sont renseignés
            app.MapGet("/api/action.php", (HttpContext c) =>
            {
                Document document = Doc(c, Q(c, "id_d"));
                if (document == null)
                {
                    return Erreur(404, "Document inconnu : " + Q(c, "id_d"));
                }
                string action = Q(c, "action");
                JsonNode requis = Type(document.type)["actions"][action];
                if (requis == null)
                {
                    return Erreur(400, "L'action " + action + " n'existe pas pour le type " + document.type);
                }
                string manque = requis.AsArray().Select(r => (string)r).FirstOrDefault(r => !document.Renseigne(r));
                if (manque != null)
                {
                    return Erreur(400, "L'action " + action + " n'est pas possible : le champ " + manque + " n'est pas renseigné");
                }
                // Unlike the real server, where an action runs its connectors (for instance
                // sending the document to a signature parapheur), an action in this stub only
                // checks the fields listed for it in donnees.json and records the action name and
                // time.
                document.Action(action);
                return Results.Json(new JsonObject { ["result"] = true, ["message"] = "L'action " + action + " a été effectuée" });
            });

            app.MapGet("/api/detail-document.php", (HttpContext c) =>
            {
                Document document = Doc(c, Q(c, "id_d"));
                return document == null ? Erreur(404, "Document inconnu : " + Q(c, "id_d")) : Results.Json(document.Detail());
            });

            app.MapGet("/api/detail-several-document.php", (HttpContext c) =>
            {
                JsonObject details = new JsonObject();
                foreach (string id_d in c.Request.Query["id_d[]"])
                {
                    Document document = Doc(c, id_d);
                    if (document == null)
                    {
                        return Erreur(404, "Document inconnu : " + id_d);
                    }
                    details[id_d] = document.Detail();
                }
                return Results.Json(details);
            });

            app.MapGet("/api/list-document.php", (HttpContext c) =>
            {
                if (Entite(c) == null || Type(Q(c, "type")) == null)
                {
                    return Erreur(404, "Entité ou type de document inconnu");
                }
                return Results.Json(new JsonArray(documents.Where(d => d.id_e == Q(c, "id_e") && d.type == Q(c, "type")).Select(d => (JsonNode)d.Info()).ToArray()));
            });

            app.MapGet("/api/recuperation-fichier.php", (HttpContext c) =>
            {
                Document document = Doc(c, Q(c, "id_d"));
                if (document == null || !document.fichiers.TryGetValue(Q(c, "field"), out (string nom, byte[] octets) fichier))
                {
                    return Erreur(404, "Aucun fichier dans le champ " + Q(c, "field"));
                }
                return Results.File(fichier.octets, "application/octet-stream", fichier.nom);
            });

            app.Run();
        }

        static string Q(HttpContext c, string cle)
        {
            return c.Request.Query[cle].ToString();
        }

        // compte de l'authentification Basic, ou null
        static JsonNode Compte(HttpContext c)
        {
            string entete = c.Request.Headers.Authorization.ToString();
            try
            {
                string[] login = Encoding.UTF8.GetString(Convert.FromBase64String(entete.Substring("Basic ".Length))).Split(':', 2);
                return donnees["comptes"].AsArray().FirstOrDefault(compte => (string)compte["login"] == login[0] && (string)compte["mdp"] == login[1]);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentOutOfRangeException || e is IndexOutOfRangeException)
            {
                return null;
            }
        }

        static bool Voit(HttpContext c, string id_e)
        {
            return ((JsonNode)c.Items["compte"])["entites"].AsArray().Any(e => e.ToString() == id_e);
        }

        // entité id_e de la requête, si le compte la voit
        static JsonNode Entite(HttpContext c)
        {
            return Voit(c, Q(c, "id_e")) ? donnees["entites"].AsArray().FirstOrDefault(e => e["id_e"].ToString() == Q(c, "id_e")) : null;
        }

        static JsonNode Type(string nom)
        {
            return donnees["types"][nom];
        }

        static Document Doc(HttpContext c, string id_d)
        {
            return Entite(c) == null ? null : documents.FirstOrDefault(d => d.id_d == id_d && d.id_e == Q(c, "id_e"));
        }

        static IResult Erreur(int statut, string message)
        {
            return Results.Json(new JsonObject { ["status"] = "error", ["error-message"] = message }, statusCode: statut);
        }
    }
}
