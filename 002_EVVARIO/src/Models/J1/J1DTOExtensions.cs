namespace EVVARIO.Models.J1
{
    using AASW08_Lib.Core.Data.Analyzer;
    using Google.Protobuf;
    using MITEVEX.J1Comm.Data;
    using mitevex.j1grpc;
    using MITEVEX.Utility.Core;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class J1DTOExtensions
    {
        /// <summary>
        /// Converte da dto cliente di jsonrpc a tabcustomer (sqlite)
        /// </summary>
        /// <param name="customer">il cliente J1api</param>
        /// <param name="date">data di creazione/modifica</param>
        public static TabCustomer ToTabCustomerFromEmtpy(this mitevex.j1grpc.Cliente customer, DateTime date)
        {
            var tc = new TabCustomer(date)
            {
                Family = e_AnalyzerType.J1,
                Date = date,
                J1IdCliente = customer.ClienteId,
                Name = customer.Ragionesociale,
                Contact = customer.Referente,
                Address = customer.Address,
                Zip = customer.Postal,
                City = customer.City,
                StateProvince = customer.State,
                Country = customer.Country,
                Phone = customer.Telefono,
                Email = customer.Email,
                Notes = customer.Note,
                VersionRecord = 1
            };

            //non necessariamente c'è un analizzatore collegato quando viene inserito o modificato il cliente, quindi tutte
            tc.Fuels.Clear();
            tc.Sensors.Clear();
            tc.AnalysesAvailable = 0;//set from another side
            return tc;
        }

        /// <summary>
        /// Converte da dto cliente j1api a tabcustomer (sqlite)
        /// </summary>
        /// <param name="customer">il cliente j1api</param>
        /// <param name="date">la data odierna</param>
        /// <param name="analyzerModel">il modello dell'analizzatore collegato</param>
        /// <param name="analyzerSerialNum">il seriale dell'analizzatore collegato</param>
        /// <param name="sensors">elenco sensori disponibili sull' analizzatore</param>
        /// <param name="fuels">elenco combustibili memorizzati sull' analizzatore</param>
        /// <param name="altitudeMU">l'unità di misura usata dall' analizzatore (0=M, 1=FT)</param>
        /// <param name="analysesList">lista di analisi per settare in AnalysesAvailable</param>
        /// <returns></returns>
        public static TabCustomer ToTabCustomer(this mitevex.j1grpc.Cliente customer, DateTime date, string analyzerModel, string analyzerSerialNum, List<SensorLib> sensors, List<FuelLib> fuels, byte altitudeMU, IEnumerable<AnalysisDataElement> analysesList)
        {
            var tc = ToTabCustomerFromEmtpy(customer, date);
            //riempie i dati del cliente col device (j1)
            tc.ToJ1Populate(analyzerModel, analyzerSerialNum, sensors, fuels, altitudeMU, analysesList);
            return tc;
        }

        /// <summary>
        /// Converte da TabCustomer a dto (jsonrpc)
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static mitevex.j1grpc.Cliente ToCliente(this TabCustomer c)
        {
            return new mitevex.j1grpc.Cliente()
            {
                ClienteId = c.J1IdCliente,
                Ragionesociale = c.Name ?? "",
                Referente = c.Contact ?? "",
                Address = c.Address ?? "",
                Postal = c.Zip ?? "",
                City = c.City ?? "",
                State = c.StateProvince ?? "",
                Country = c.Country ?? "",
                Telefono = c.Phone ?? "",
                Email = c.Email ?? "",
                Note = c.Notes ?? "",
            };
        }

        /// <summary>
        /// dto (json rpc) a TabSito (sqlite)
        /// </summary>
        /// <param name="site"></param>
        /// <returns></returns>
        public static TabSito ToTabSito(this mitevex.j1grpc.Sito site)
        {
            return new TabSito()
            {
                J1IdSito = site.SitoId,
                Tag = site.Nomegeneratore,
                Manufacturer = site.ManufacturerEquip,
                Model = site.ModelEquip,
                SerialNumber = site.SerialEquip,
                Power = site.Potenzageneratore,
                Type = site.Tipogeneratore,
                Notes = site.Note
            };
        }

        public static mitevex.j1grpc.Sito ToSito(this TabSito tabSito, uint j1ClienteId)
        {
            return new mitevex.j1grpc.Sito()
            {
                SitoId = tabSito.J1IdSito,
                ClienteId = j1ClienteId,
                Nomegeneratore = tabSito.Tag ?? "",
                ManufacturerEquip = tabSito.Manufacturer ?? "",
                ModelEquip = tabSito.Model ?? "",
                SerialEquip = tabSito.SerialNumber ?? "",
                Potenzageneratore = tabSito.Power ?? "",
                Tipogeneratore = tabSito.Type ?? "",
                Note = tabSito.Notes ?? "",
            };
        }

        /// <summary>
        /// dto (json rpc) a TabIntervento (sqlite)
        /// </summary>
        /// <param name="inter"></param>
        /// <param name="altitudeMU">unità di misura altitudine 0 = meter 1 = ft</param>
        /// <returns></returns>
        public static TabIntervento ToTabIntervento(this mitevex.j1grpc.Intervento inter, int altitudeMU)
        {
            return new TabIntervento()
            {
                J1IdIntervento = inter.InterventoId,
                Date = Utility.DateTimeFromJ1(inter.Dataora),
                Operator = inter.Nomeoperatore,
                FuelRaw = inter.CombustibileStruct.ToByteArray(),
                DataloggerMode = (DataloggerMode)inter.Modalita,
                Altitude = inter.Altitude,
                AltitudeMU = altitudeMU,
                RhAir = inter.Rhair,
                Notes = inter.Note
            };
        }

        /// <summary>
        /// TabIntervento (sqlite) a dto (json rpc)
        /// </summary>
        /// <param name="tabIntervento"></param>
        /// <param name="j1SitoId"></param>
        /// <returns></returns>
        public static mitevex.j1grpc.Intervento ToIntervento(this TabIntervento tabIntervento, uint j1SitoId)
        {
            return new mitevex.j1grpc.Intervento()
            {
                InterventoId = tabIntervento.J1IdIntervento,
                SitoId = j1SitoId,
                Dataora = Utility.DateTimeToJ1(tabIntervento.Date),
                Nomeoperatore = tabIntervento.Operator ?? "",
                CombustibileId = new J1Fuel(tabIntervento.FuelRaw).Number,
                CombustibileStruct = ByteString.CopyFrom(tabIntervento.FuelRaw),
                Modalita = (int)tabIntervento.DataloggerMode,
                Altitude = tabIntervento.Altitude,
                Rhair = tabIntervento.RhAir,
                Note = tabIntervento.Notes ?? "",
            };
        }

        /// <summary>
        /// Converte da dto (jsonrpc) a TabSample
        /// </summary>
        /// <param name="ana"></param>
        /// <returns></returns>
        public static TabSample ToTabSample(this mitevex.j1grpc.Analysis ana)
        {
            return new TabSample()
            {
                J1IdAnalysis = ana.AnalysisId,
                J1IdIntervento = ana.InterventoId,
                Family = e_AnalyzerType.J1,//default solo ada 99
                Number = ana.Numero,
                Date = Utility.DateTimeFromJ1(ana.Dataora),
                RawData = ana.Strct.ToByteArray(),
                VersionSample = 1,
                Notes = ana.Usernotes,
                J1Type = (AnalysisType)ana.Tipo,
                J1Report = ana.Report
            };
        }

        /// <summary>
        /// Converte da TabSample a dto (jsonrpc) pubblicato
        /// </summary>
        /// <param name="tabSample"></param>
        /// <returns></returns>
        public static mitevex.j1grpc.Analysis ToSample(this TabSample tabSample)
        {
            return new mitevex.j1grpc.Analysis()
            {
                AnalysisId = tabSample.J1IdAnalysis,
                InterventoId = tabSample.J1IdIntervento,
                Numero = tabSample.Number,
                Dataora = Utility.DateTimeToJ1(tabSample.Date),
                Strct = ByteString.CopyFrom(tabSample.RawData),
                Usernotes = tabSample.Notes ?? "",
                Tipo = (uint)tabSample.J1Type,
                Report = tabSample.J1Report ?? "",
            };
        }
    }
}
