/*
 * Remplacement de la bibliothèque NFI_SoapClient, qu'aucun registre ne sert : seuls les membres
 * qu'appelle GALSANIX. Invoke envoie un appel SOAP 1.1 et rend l'élément du soap:Body de la réponse ;
 * un serveur injoignable, une erreur HTTP ou une faute SOAP lèvent une System.Net.WebException.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;

namespace NFI_SoapClient
{
    public class SoapClient
    {
        static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly HttpClient client = new HttpClient();

        // adresse du service : celle du WSDL sans sa requête (?wsdl)
        private readonly string adresse;

        public SoapClient(string url)
        {
            adresse = url.Split('?')[0];
        }

        public XElement Invoke(string method, string parameters)
        {
            string enveloppe = "<soap:Envelope xmlns:soap=\"" + soap.NamespaceName + "\"><soap:Body><" + method + ">"
                + parameters + "</" + method + "></soap:Body></soap:Envelope>";
            HttpRequestMessage requete = new HttpRequestMessage(HttpMethod.Post, adresse);
            requete.Content = new StringContent(enveloppe, Encoding.UTF8, "text/xml");
            requete.Headers.Add("SOAPAction", "\"" + method + "\"");
            HttpResponseMessage reponse;
            string texte;
            try
            {
                reponse = client.Send(requete);
                texte = new StreamReader(reponse.Content.ReadAsStream()).ReadToEnd();
            }
            catch (HttpRequestException e)
            {
                throw new WebException(e.Message, e, WebExceptionStatus.ConnectFailure, null);
            }
            XElement corps;
            try
            {
                corps = XDocument.Parse(texte).Root.Element(soap + "Body").Elements().First();
            }
            catch (Exception)
            {
                throw new WebException("Réponse HTTP " + (int)reponse.StatusCode + " sans enveloppe SOAP", WebExceptionStatus.ProtocolError);
            }
            if (corps.Name == soap + "Fault")
            {
                throw new WebException((string)corps.Element("faultstring"), WebExceptionStatus.ProtocolError);
            }
            if (!reponse.IsSuccessStatusCode)
            {
                throw new WebException("Réponse HTTP " + (int)reponse.StatusCode, WebExceptionStatus.ProtocolError);
            }
            return corps;
        }
    }
}
