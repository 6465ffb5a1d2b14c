/*
 * Supplies user-facing text in Italian or English. The culture's IETF tag is cached once in a
 * static field, and each lookup through T compares it with the Italian tag to choose between two
 * hard-coded strings for the given key. Italian exposes the same comparison, and IMG_REBOOT
 * returns a fixed image path. The static SLG_ fields mirror the key names, but the lookup switches
 * on the string passed in and does not read them.
 */
using System;
using System.Globalization;

namespace NovoUpdater.Utils
{
    public class Lang
    {
        /// <summary>
        /// The tag is read once, when the type is first used, so a change to CurrentCulture later
        /// in the run does not switch the language. The comparison against it is exact and
        /// case-sensitive: only "it-IT" selects Italian, while "it-CH" or a bare "it" fall back to
        /// English.
        /// </summary>
        private static string lang = CultureInfo.CurrentCulture.IetfLanguageTag;
        private const string it = "it-IT"; 
        /// <summary>
        /// This is the same test that every case of T applies, so a caller can branch on the
        /// language without looking up a key.
        /// </summary>
        public static bool Italian
        {
            get
            {
                return lang == it;
            }
        }
        
       
        /// <summary>
        /// These fields share their names with the keys T accepts, but T switches on its argument
        /// and never reads them, so assigning them does not change the text T returns.
        /// </summary>
        internal static string SLG_ERROR = "";
        internal static string SLG_RNDIS = "";
        internal static string SLG_FINDING_IP = "";
        internal static string SLG_CLEANING = "";
        internal static string SLG_NEED_REBOOT = "";
        internal static string SLG_LOADFILE = "";
        internal static string SLG_UPLOAD = "";
        internal static string SLG_CONNECTING = "";
        internal static string SLG_CONNECTION_GRPC_OK_REBOOTING = "";
        internal static string SLG_WAITING_REBOOT = "";
        internal static string SLG_PATCH = "";
        internal static string SLG_PATCH_FAILED = "";
        internal static string SLG_AJS = "";
        internal static string SLG_AJS_COMPLETED = "";
        internal static string SLG_AJS_WARNING_TITLE = "";
        internal static string SLG_AJS_ERROR = "";
        internal static string SLG_AJS_WARNING_TEXT = "";
        internal static string SLG_AJS_CONTINUE_TO_NOVO = "";
        internal static string SLG_CANT_REBOOT = "";
        internal static string SLG_CONNECTING_UPDATE_MODE = "";
        internal static string SLG_CONNECTION_OK = "";
        internal static string SLG_CANT_CONNECT_UPDATE_MODE = "";
        internal static string SLG_CANCELLATION_TOKEN = "";
        internal static string SLG_WRONG_FILE = "";
        internal static string SLG_CHECKING_FILE = "";
        internal static string SLG_NO_TMP_FILE = "";
        internal static string SLG_NO_HASH_CONTENT_FILE = "";
        internal static string SLG_WRONG_HASH_FILE = "";
        internal static string SLG_UPLOADING = "";
        internal static string SLG_UPDATE_OK = "";
        internal static string SLG_WELCOME = "";

        /// <summary>
        /// A relative path, returned unchanged whatever the language.
        /// </summary>
        internal static string IMG_REBOOT
        {
            get
            {
                return "./Assets/reboot.png";
            }
        }
        /// <summary>
        /// Matches the key by ordinal, case-sensitive string comparison, then picks the Italian or
        /// English text by comparing the cached tag on each call. All strings except
        /// SLG_AJS_WARNING_TEXT are literals, so repeated calls return the same text.
        /// </summary>
        public static string T(string key)
        {
            switch (key)
            {
                // Multi-line texts in this switch embed \r\n directly, so their line breaks do not
                // depend on the platform; SLG_PATCH_FAILED is the one key that uses
                // Environment.NewLine instead.
                case "SLG_RNDIS":
                    if (lang == it)
                        return "Nessun Novo rilevato.\r\n1: Verifica di avere connesso il cavo USB.\r\n2: Verifica che il Novo sia acceso.\r\n3: Verifica in 'Gestione Dispositivi', nella sezione 'Schede di rete', la presenza della scheda 'Remote NDIS Compatible Device'";
                    else
                        return "No Novo detected.\r\n1: Check USB cable connection.\r\n2: Check the Novo is switched on.\r\n3: Check in 'Device Manager', in the 'Network cards' section, the presence of 'Remote NDIS Compatible Device";

                case "SLG_FINDING_IP":
                    if (lang == it)
                        return "Ricerca Novo in corso...";
                    else
                        return "Searching for connected Novo's";
                    
                case "SLG_CLEANING":
                    if (lang == it)
                        return "Avvio operazioni...";
                    else
                        return "Starting operations...";

                // The 13-second hold time appears in both languages here and again in
                // SLG_CANT_REBOOT and SLG_CANT_CONNECT_UPDATE_MODE, so changing it means editing
                // six strings.
                case "SLG_NEED_REBOOT":
                    if (lang == it)
                        return "Aggiornamento bloccato. Riavviare il Novo premendo per almeno 13 secondi il tasto centrale";
                    else
                        return "Update error. Reboot Novo pressing for at least 13 seconds the central button";

                case "SLG_LOADFILE":
                    if (lang == it)
                        return "Seleziona file";
                    else
                        return "Select file";

                case "SLG_UPLOAD":
                    if (lang == it)
                        return "Avvia aggiornamento";
                    else
                        return "Start update";

                case "SLG_CONNECTING":
                    if (lang == it)
                        return "Connessione in corso...";
                    else
                        return "Connecting...";

                case "SLG_CONNECTION_GRPC_OK_REBOOTING":
                    if (lang == it)
                        return "Connessione effettuata, riavvio in modalità aggiornamento in corso...";
                    else
                        return "Connection established, rebooting in update mode...";

                case "SLG_WAITING_REBOOT":
                    if (lang == it)
                        return "Riavvio in corso, attendo l'attivazione della modalità aggiornamento...";
                    else
                        return "Rebooting, waiting for update mode...";

                case "SLG_PATCH":
                    if (lang == it)
                        return "Controllo patch...";
                    else
                        return "Checking patch...";

                // SLG_AJS and SLG_UPLOADING are the two keys whose text warns against interrupting
                // the running operation; each puts the warning on a second line after \r\n.
                case "SLG_AJS":
                    if (lang == it)
                        return "Aggiornamento sensori. Richiede diversi minuti!\r\nNON SPEGNERE O INTERROMPERE L'OPERAZIONE";
                    else
                        return "Updating sensors. It takes minutes!\r\nDO NOT TURN OFF OR INTERRUPT OPERATIONS";

                case "SLG_AJS_COMPLETED":
                    if (lang == it)
                        return "Aggiornamento sensori completato";
                    else
                        return "Sensors update done";

                case "SLG_AJS_WARNING_TITLE":
                    if (lang == it)
                        return "PERICOLO! Aggiornamento sensori";
                    else
                        return "DANGER! Sensors update";

                // This text is built fresh on every call by interpolating Constants.AJS_VERSION,
                // so the version shown always follows that constant; with a value of 2, the
                // English text begins "Do you want to update the sensors to V2?". The three
                // fragments are joined with +, and the second and third each begin with their own
                // \r\n.
                case "SLG_AJS_WARNING_TEXT":
                    if (lang == it)
                    {
                        return $"Vuoi aggiorare i sensori alla versione V{Constants.AJS_VERSION}?" +
                            $"\r\nOperazione potenzialente dannosa, potrebbe limitare le funzionalità del dispositivo." +
                            $"\r\nIn caso di dubbi premi NO";
                    }
                    else
                    {
                        return $"Do you want to update the sensors to V{Constants.AJS_VERSION}?" +
                            $"\r\nPotentially harmful operation, it may limit the device's functionalities." +
                            $"\r\nIn case of doubts press NO";
                    }

                case "SLG_AJS_ERROR":
                    if (lang == it)
                        return "Errore aggiornamento sensori. Contattare il servizio tecnico.";
                    else
                        return "Error updating sensors. Please contact service.";

                case "SLG_AJS_CONTINUE_TO_NOVO":
                    if (lang == it)
                        return "Proseguire con l'aggiornamento del firmware del Novo?";
                    else
                        return "Proceed to Novo firmware update?";

                // Returns a composite format string: {0} stays literal until the caller passes the
                // result to string.Format or a similar call with one argument. On Windows,
                // Environment.NewLine is "\r\n", so the line breaks match those of the other keys.
                case "SLG_PATCH_FAILED":
                    if (lang == it)
                        return "Aggiornamento concluso." + Environment.NewLine + "AVVISO: {0}" + Environment.NewLine + "Contatta customer.care@support.example per istruzioni";
                    else
                        return "Update finished." + Environment.NewLine + "WARNING: {0}" + Environment.NewLine + "Contact customer.care@support.example for instructions";

                // This key shares its troubleshooting steps with SLG_CANT_CONNECT_UPDATE_MODE;
                // only the first sentence differs, so an edit to the steps belongs in both.
                case "SLG_CANT_REBOOT":
                    if (lang == it)
                        return "Impossibile riavviare il Novo. Soluzioni possibili:\r\n1. Verifica la connessione del cavo USB.\r\n2. Riavvia lo strumento manualmente, premi per almeno 13 secondi il tasto centrale.";
                    else
                        return "Can't reboot Novo. Troubleshooting:\r\n1. Check USB cable connection.\r\n2. Reboot manually the Novo, press at least 13 seconds the central button.";

                case "SLG_CONNECTING_UPDATE_MODE":
                    if (lang == it)
                        return "Connessione in modalità aggiornamento";
                    else
                        return "Connection in update mode";

                case "SLG_CONNECTION_OK":
                    if (lang == it)
                        return "Connessione OK";
                    else
                        return "Connection OK";

                case "SLG_CANT_CONNECT_UPDATE_MODE":
                    if (lang == it)
                        return "Impossibile connettersi in modalità aggiornamento. Soluzioni possibili:\r\n1. Verifica la connessione del cavo USB.\r\n2. Riavvia lo strumento manualmente, premi per almeno 13 secondi il tasto centrale.";
                    else
                        return "Can't connection in update mode. Troubleshooting:\r\n1. Check USB cable connection.\r\n2. Reboot manually the Novo, press at least 13 seconds the central button.";

                case "SLG_ERROR":
                    if (lang == it)
                        return "Errore sconosciuto";
                    else
                        return "Unknonw error";

                case "SLG_CANCELLATION_TOKEN":
                    if (lang == it)
                        return "Operazione interrotta dall'utente.";
                    else
                        return "Operation interrupted by user.";

                // SLG_WRONG_FILE covers a missing or invalid file, while the three keys below
                // separate other failures: the file cannot be extracted, its signature is empty,
                // or its signature does not match.
                case "SLG_WRONG_FILE":
                    if (lang == it)
                        return "File non trovato o non valido.";
                    else
                        return "File not found or invalid.";

                case "SLG_CHECKING_FILE":
                    if (lang == it)
                        return "Verifica file in corso...";
                    else
                        return "Checking file...";

                case "SLG_NO_TMP_FILE":
                    if (lang == it)
                        return "Impossibile estrarre il file di aggiornamento. Provare a riscaricarlo dal sito.";
                    else
                        return "Can't decompress update file. Try to download again from the website.";

                case "SLG_NO_HASH_CONTENT_FILE":
                    if (lang == it)
                        return "La firma del file di aggiornamento è vuota. Provare a riscaricarlo dal sito.";
                    else
                        return "Update file signature is empty. Try to download again from the website.";

                case "SLG_WRONG_HASH_FILE":
                    if (lang == it)
                        return "La firma del file di aggiornamento non corrisponde. Provare a riscaricarlo dal sito.";
                    else
                        return "Update file signature doesn't match. Try to download again from the website.";

                case "SLG_UPLOADING":
                    if (lang == it)
                        return "Aggiornamento in corso...\r\nNON SPEGNERE O SCOLLEGARE IL NOVO DURANTE QUESTA FASE!";
                    else
                        return "Update in progress...\r\nDO NOT TURN OFF OR DISCONNECT THE NOVO WHILE UPDATING!";

                case "SLG_UPDATE_OK":
                    if (lang == it)
                        return "Aggiornamento concluso con successo!";
                    else
                        return "Update successfull!";

                case "SLG_WELCOME":
                    if (lang == it)
                        return "Collegare il Novo con il cavo USB.\r\nAccenderlo ed attendere la fine dell'autozero.";
                    else
                        return "Connect the Novo to the USB cable.\r\nTurn it on and wait for the autozero to end.";

                // Every string not listed above lands here, including a differently cased key and
                // null, which switch sends to default. The argument is returned as it was passed,
                // so an unknown key shows on screen as its raw name instead of throwing, and a
                // null key returns null.
                default:
                    return key;
            }
        }
    }
}
