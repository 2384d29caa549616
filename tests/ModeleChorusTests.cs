/*
 * Checks that objects of the Chorus model keep their member names and values through a
 * Newtonsoft.Json round trip, and that the ChorusPro settings carry a default parameter file path.
 */
using System.Collections.Generic;
using APIChorusPortailPro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class ModeleChorusTests
    {
        [Fact]
        public void UnObjetDuModeleGardeSesNomsEtSesValeursParDefautEnJson()
        {
            string json = JsonConvert.SerializeObject(new listeServices { CodeService = "S1", idService = 3 });
            JObject lu = JObject.Parse(json);
            Assert.Equal("S1", (string)lu["CodeService"]);
            // DbtService was never set, yet it is written, so members left at their default value
            // are still serialized.
            Assert.True(lu.ContainsKey("DbtService"));
            Assert.Equal(3, JsonConvert.DeserializeObject<listeServices>(json).idService);

            ListeFournisseur fournisseur = JsonConvert.DeserializeObject<ListeFournisseur>(JsonConvert.SerializeObject(new ListeFournisseur { IdFournisseur = 7 }));
            Assert.Equal(7, fournisseur.IdFournisseur);
            // A list left unset comes back as null, not as an empty list.
            Assert.Null(fournisseur.listeIdService);
        }

        [Fact]
        public void LesParametresDonnentLeFichierParDefaut()
        {
            Assert.Equal("C://testChorus/getListFacture.txt", ChorusPro.Properties.Settings.Default.argv);
        }
    }
}
