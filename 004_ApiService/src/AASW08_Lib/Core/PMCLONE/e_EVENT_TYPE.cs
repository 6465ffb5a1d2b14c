namespace AASW08_Lib.Core.PMCLONE
{
    public enum e_EVENT_TYPE : byte
    {
        // Detached FIFO
        /*
         *   EVENT_TYPE_NULL:   record libero, da NON salvare
         *   EVENT_TYPE_NOTIFY: notifica, la tipologia è riportata in MEASURE_STATUS (vedi lista = > NOTIFY)
         *   EVENT_TYPE_ALARM:  record allarme, la tipologia è riportata in MEASURE_STATUS (vedi lista = > ALARM)
         *   EVENT_TYPE_ERROR:  record guasto. record per misura, la tipologia è riportata in MEASURE_STATUS (vedi lista = > NOK)
         *   EVENT_TYPE_MEASURE:record di misura trasmesso come notifica, la tipologia è riportata in MEASURE_STATUS (vedi lista= > OK , LIM)
         * 
         * N.B. EVENT_TYPE_NOTIFY e EVENT_TYPE_MEASURE:
         * per questi due tipi di record il campo E_STATUS viene valorizzato con: 0= Record inviato come notifica non a vista
         *                                                                        1= Record inviato come notifica a vista
         *                                                                        > 1 = Record storico, non inviato.
         */
        EVENT_TYPE_NULL = 0x00,
        EVENT_TYPE_MEASURE,
        EVENT_TYPE_ALARM,
        EVENT_TYPE_ERROR,
        EVENT_TYPE_NOTIFY,
        EVENT_TYPE_MAX,
        EVENT_TYPE_INVALID = 0xFF
    }
}
