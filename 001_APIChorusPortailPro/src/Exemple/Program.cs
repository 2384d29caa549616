using System;
using Newtonsoft.Json;

namespace Exemple
{
    // Exemple : Exemple <classe du modèle>, le JSON sur l'entrée standard ; l'objet est réécrit en JSON.
    class Program
    {
        static void Main(string[] argv)
        {
            Type classe = typeof(APIChorusPortailPro.listeServices).Assembly.GetType("APIChorusPortailPro." + argv[0], true);
            object objet = JsonConvert.DeserializeObject(Console.In.ReadToEnd(), classe);
            Console.WriteLine(JsonConvert.SerializeObject(objet, Formatting.Indented));
        }
    }
}
