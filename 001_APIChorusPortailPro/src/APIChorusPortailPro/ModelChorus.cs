/*
 * Plain data classes with public auto-properties only: no constructors, methods, validation or
 * shared state, so whatever a caller assigns is exactly what is carried. No attribute renames a
 * member, so a default Newtonsoft.Json serializer writes each property name exactly as spelled,
 * casing included. Reference-typed members stay null and value-typed members stay at their
 * defaults (0, false, DateTime.MinValue) until set. Several search classes have identical shapes
 * under different names and are kept apart by hand.
 */
namespace APIChorusPortailPro
{
    /// <summary>
    /// All three members are strings, so an unset code serializes as null rather than being left
    /// out.
    /// </summary>
    public class cadreDeFacturation
    {
        public string codeCadreFacturation { get; set; }

        public string codeStructeurValideur { get; set; }

        public string codeServiceValideur { get; set; }
    }

    public class Destinataire
    {
        public string codeDestinataire { get; set; }

        public string codeServiceExecutant { get; set; }
    }

    public class details
    {
        /// <summary>
        /// DateTime is not nullable here, so an instance whose dates were never set still carries
        /// DateTime.MinValue for both and sends that value instead of omitting it.
        /// </summary>
        public System.DateTime dateDebutValidite { get; set; }

        public System.DateTime dateFinValidite { get; set; }

        public string commentaire { get; set; }
    }

    /// <summary>
    /// Every member is an int, so an id left unset reads as 0 and cannot be told apart from an
    /// explicit 0.
    /// </summary>
    public class fournisseur
    {
        public int idFournisseur { get; set; }

        public int idServiceFournisseur { get; set; }

        public int codeCoordonneesBancairesFournisseur { get; set; }
    }

    /// <summary>
    /// Nothing in the class checks that the confirmation equals the new value; any such check has
    /// to happen before or outside this object.
    /// </summary>
    public class gestionMotDePasse
    {
        public string motDePasseActuel { get; set; }

        public string nouveauMotDePasse { get; set; }

        public string confirmerNouveauMotDePasse { get; set; }
    }

    /// <summary>
    /// The connection address and its re-entered copy are independent strings; the class never
    /// compares them.
    /// </summary>
    public class InformationGeneralesInscriptionUser
    {
        public string adresseElectroniqueConnexion { get; set; }

        public string adresseElectroniqueConnexionRessaisie { get; set; }

        public string adresseElectroniqueContact { get; set; }

        public string nom { get; set; }

        public string prenom { get; set; }
    }

    public class informationsGenerales
    {
        public string adresseEmailContact { get; set; }

        public string nom { get; set; }

        public string prenom { get; set; }
    }

    public class informationsGeneralesStructure
    {
        public string raisonSocialStructure { get; set; }

        /// <summary>
        /// Typed int here, while structure holds the same-named value as a string, so moving a
        /// value between the two needs an explicit conversion.
        /// </summary>
        public int identifiantStructure { get; set; }

        public string typeStructure { get; set; }

        public string typeIdentifiantStructure { get; set; }

        public string libelleStructure { get; set; }

        public string emailStructure { get; set; }

        public string nomStructure { get; set; }

        public string prenomStructure { get; set; }

        public string numeroRcsStructure { get; set; }
    }

    /// <summary>
    /// Quantity and monetary amounts use decimal, which keeps base-ten figures such as 0.1 exact
    /// instead of rounding them as double would.
    /// </summary>
    public class lignePoste
    {
        public int lignePosteNumero { get; set; }

        public string lignePosteReference { get; set; }

        public string lignePosteDenomination { get; set; }

        public decimal lignePosteQuantite { get; set; }

        public int lignePosteUnite { get; set; }

        public decimal lignePosteMontantUnitaireHT { get; set; }

        public decimal lignePosteMontantRemiseHT { get; set; }

        /// <summary>
        /// The rate appears twice, as a string and as a decimal manual value; neither is derived
        /// from the other, so a caller must set whichever one is meant.
        /// </summary>
        public string lignePosteTauxTva { get; set; }

        public decimal lignePosteTauxTvaManuel { get; set; }
    }

    public class ligneTva
    {
        /// <summary>
        /// Same string/decimal pairing of the rate as in lignePoste; base and VAT amounts are not
        /// computed from the rate, so setting a base of 100 leaves the VAT amount at 0.
        /// </summary>
        public decimal ligneTvaTauxManuel { get; set; }

        public string ligneTvaTaux { get; set; }

        public decimal ligneTvaMontantBaseHtParTaux { get; set; }

        public decimal ligneTvaMontantTvaParTaux { get; set; }
    }

    public class ListeDestinataire
    {
        public int IdDestinataire { get; set; }
        /// <summary>
        /// Null until assigned, and a default serializer then writes null rather than an empty
        /// array.
        /// </summary>
        public System.Collections.Generic.List<int> listeIdServiceExecutant { get; set; }

    }

    public class listeEspaces
    {
        public int idEspace { get; set; }

        public bool estAssocieAuService { get; set; }
    }

    public class listeFacture
    {
        public int idFacture { get; set; }
    }

    public class ListeFournisseur
    {
        public int IdFournisseur { get; set; }

        /// <summary>
        /// Like listeIdServiceExecutant, this list starts null, not empty, so adding to it before
        /// assigning a list throws a NullReferenceException.
        /// </summary>
        public System.Collections.Generic.List<int> listeIdService { get; set; }
    }

    public class listeServices
    {
        public int idService { get; set; }

        public int idRattachement { get; set; }

        /// <summary>
        /// The capital C here and in DbtService carries through to the serialized names, unlike the
        /// lower-case names beside them.
        /// </summary>
        public string CodeService { get; set; }

        public string libelleService { get; set; }

        public System.DateTime DbtService { get; set; }

        public bool estActif { get; set; }
    }

    /// <summary>
    /// No member is derived from another: setting montantHtTotal to 100 and montantTVA to 20 leaves
    /// montantTtcTotal at 0 until it is assigned too.
    /// </summary>
    public class montantTotal
    {
        public decimal montantHtTotal { get; set; }

        public decimal montantTVA { get; set; }

        public decimal montantTtcTotal { get; set; }

        public decimal montantRemiseGlobaleTTC { get; set; }

        public string motifRemiseGlobaleTTC { get; set; }

        public decimal montantAPayer { get; set; }
    }

    public class parametres
    {
        public bool recevoirDesNotifications { get; set; }

        public string langue { get; set; }
    }

    /// <summary>
    /// Plain counters with no check that pageCourante lies within pages or that total matches pages
    /// times nbResultatsParPage.
    /// </summary>
    public class parametresRetour
    {
        public int pageCourante { get; set; }

        public int pages { get; set; }

        public int nbResultatsParPage { get; set; }

        public int total { get; set; }
    }

    public class paramModifierServiceInfoGeneral
    {
        public string codeService { get; set; }

        public string nomService { get; set; }

        public string descriptionService { get; set; }
    }

    /// <summary>
    /// Every flag defaults to false, so a new instance sends false for any flag the caller did not
    /// set, never a "leave unchanged" value.
    /// </summary>
    public class paramModifierStructure
    {
        public bool RecevoirDonneesViaEDI { get; set; }

        public bool numeroEJDoitEtreRenseigne { get; set; }

        public bool codeServiceDoitEtreRenseigne { get; set; }

        public bool statutMiseEnPaiementNestPasRemonte { get; set; }

        public bool ConnexionEDI { get; set; }

        public bool gestionNumeroEJOuCodeService { get; set; }
        
    }

    public class paramParametres
    {
        public System.DateTime dateCreation { get; set; }

        public System.DateTime dateModification { get; set; }

        public System.DateTime dateDebutValidite { get; set; }

        public System.DateTime dateFinValidite { get; set; }

        /// <summary>
        /// An int, unlike the string reference numbers in references, so it only holds whole
        /// numbers within int range.
        /// </summary>
        public int numeroEngagement { get; set; }
    }

    /// <summary>
    /// Same four-part shape as the other paged search classes, but the suffixed property names
    /// differ, so one class cannot stand in for another when serialized.
    /// </summary>
    public class paramRechercheHistoActionsUtilisateurs
    {
        public int pageResultatDemandeeListeHistoAction { get; set; }

        public int nbResultatsParPageListeHistoAction { get; set; }

        public string triSensListeHistoAction { get; set; }

        public string triColonneListeHistoAction { get; set; }
    }

    public class paramRechercheHistoEvenementsComplementaires
    {
        public int pageResultatDemandeeListeHistoEvenement { get; set; }

        public int nbResultatsParPageListeHistoEvenement { get; set; }

        public string triSensListeHistoEvenement { get; set; }

        public string triColonneListeHistoEvenement { get; set; }
    }

    /// <summary>
    /// Page number, page size and sort strings are not range-checked; a page size of 0 is sent as
    /// 0.
    /// </summary>
    public class paramRechercheHistoStatus
    {
        public int pageResultatDemandeeListeHistoStatut { get; set; }

        public int nbResultatsParPageListeHistoStatut { get; set; }

        public string triSensListeHistoStatut { get; set; }

        public string triColonneListeHistoStatut { get; set; }
    }

    public class pieceJointeComplementaire
    {
        public string pieceJointeComplementaireDesignation { get; set; }

        public string pieceJointeComplementaireType { get; set; }

        /// <summary>
        /// An int defaulting to 0, which is not distinguishable from an explicit 0.
        /// </summary>
        public int pieceJointeComplementaireNumeroLigneFacture { get; set; }

        public int pieceJointeComplementaireId { get; set; }
    }

    public class pieceJointePrincipal
    {
        public string pieceJointePrincipaleDesignation { get; set; }

        public int pieceJointePrincipaleId { get; set; }
    }

    /// <summary>
    /// Member names match rechercheligneTvaRecap exactly, so both produce the same JSON; a change
    /// to one is not mirrored in the other.
    /// </summary>
    public class pLigneRecapTva
    {
        public int pageResultatDemandeeListeRecapitulatifTVA { get; set; }

        public int nbResultatsParPageListeListeRecapitulatifTVA { get; set; }

        public string triSensListeRecapitulatifTVA { get; set; }

        public string triColonneListeRecapitulatifTVA { get; set; }
    }

    /// <summary>
    /// Member names match rechercheLignePoste exactly, so either class yields the same serialized
    /// form.
    /// </summary>
    public class pLignesPoste
    {
        public int pageResultatDemandeeLignesPoste { get; set; }

        public int nbResultatsParPageLignesPoste { get; set; }

        public string triSensListeLignesPoste { get; set; }

        public string triColonneListeLignesPoste { get; set; }
    }

    /// <summary>
    /// Member names match recherchePj exactly, so the two are interchangeable only at the JSON
    /// level, not as C# types.
    /// </summary>
    public class pListePiecesJointes
    {
        public int pageResultatDemandeeListePieceJointe { get; set; }

        public int nbResultatsParPageListePieceJointe { get; set; }

        public string triSensListePiecesJointes { get; set; }

        public string triColonneListePiecesJointes { get; set; }
    }

    public class questionSecrete
    {
        public string libelleQuestionSecrete { get; set; }

        public string libelleReponse { get; set; }
    }

    /// <summary>
    /// nbResultatsMaximum and nbResultatParPage are independent; nothing here caps the page size by
    /// the maximum.
    /// </summary>
    public class rechercheFactureATraiterParFournisseur
    {
        public int nbResultatsMaximum { get; set; }

        public int pageResultatDemandee { get; set; }

        public int nbResultatParPage { get; set; }

        public string triSens { get; set; }

        public string triColonne { get; set; }
    }

    public class rechercheLignePoste
    {
        public int pageResultatDemandeeLignesPoste { get; set; }

        public int nbResultatsParPageLignesPoste { get; set; }

        public string triSensListeLignesPoste { get; set; }

        public string triColonneListeLignesPoste { get; set; }
    }

    public class rechercheligneTvaRecap
    {
        public int pageResultatDemandeeListeRecapitulatifTVA { get; set; }

        public int nbResultatsParPageListeListeRecapitulatifTVA { get; set; }

        public string triSensListeRecapitulatifTVA { get; set; }

        public string triColonneListeRecapitulatifTVA { get; set; }
    }

    public class recherchePj
    {
        public int pageResultatDemandeeListePieceJointe { get; set; }

        public int nbResultatsParPageListePieceJointe { get; set; }

        public string triSensListePiecesJointes { get; set; }

        public string triColonneListePiecesJointes { get; set; }
    }

    /// <summary>
    /// All free strings with no restriction to a fixed set of values, so any value passes through
    /// unchecked.
    /// </summary>
    public class references
    {
        public string deviseFacture { get; set; }

        public string typeFacture { get; set; }

        public string typeTva { get; set; }

        public string motifExonerationTva { get; set; }

        public string numeroMarche { get; set; }

        public string numeroBonCommande { get; set; }

        public string numeroFactureOrigine { get; set; }

        public string modePaiement { get; set; }
    }

    /// <summary>
    /// Every member is a string, including identifiantStructure, which is numeric in
    /// informationsGeneralesStructure.
    /// </summary>
    public class structure
    {
        public string raisonSocialStructure { get; set; }

        public string identifiantStructure { get; set; }

        public string typeIdentifiantStructure { get; set; }

        public string libelleStructure { get; set; }

        public string nomStructure { get; set; }

        public string prenomStructure { get; set; }

        public string adresseCodePostal { get; set; }

        public string adresseVille { get; set; }

        public string typeStrcuture { get; set; }

        public string statusStructure { get; set; }
    }
}
