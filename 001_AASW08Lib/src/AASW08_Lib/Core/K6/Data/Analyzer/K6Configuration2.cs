using System;
using System.Runtime.Serialization;
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Utils;

namespace AASW08_Lib.Core.K6.Data.Analyzer
{
    [Serializable]
    public class K6Configuration2 : Configuration02, ISerializable
    {
        private K6DataStructs.CONFIGURATION_2 _cfg;
        
        /// <summary>
        /// Inizializza una configurazione di default
        /// </summary>
        public K6Configuration2()
        {
            _cfg.pattern = 170;
            _cfg.type.product_family = 0;
            _cfg.type.dealer = _cfg.type.trademark = 0xFF;
            _cfg.password_calib_standard = new byte[] {0xFF, 0xFF, 0xFF, 0xFF, 0x00};
            _cfg.password_calib_gas = new byte[] {0xFF, 0xFF, 0xFF, 0xFF, 0x00};
            _cfg.sernum = new byte[] {0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00};
            _cfg.model = new byte[]
                {0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00};
            _cfg.gas_position = 0;
            _cfg.standard = _cfg.dilutor = _cfg.evalv_flue = _cfg.evalv_press = _cfg.bluetooth = 0;
            _cfg.peltier =
            _cfg.PlowInt = _cfg.PlowExt = _cfg.Iion = _cfg.std_type = _cfg.pitot = 0;
            _cfg.ndir = 0;
            _cfg.free_2 = new byte[169];
        }
        /// <summary>
        /// Inizializza una configurazione da un array di byte
        /// </summary>
        /// <param name="rawData"></param>
        public K6Configuration2(byte[] rawData)
        {
            _cfg = FromRawByte<K6DataStructs.CONFIGURATION_2>(rawData);
        }
        /// <summary>
        /// Necessario per la deserializzazione da bin file
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ctxt"></param>
        public K6Configuration2(SerializationInfo info, StreamingContext ctxt)
        {
            byte[] bytes = (byte[]) info.GetValue(@"Data", typeof(byte[]));
            _cfg = FromRawByte<K6DataStructs.CONFIGURATION_2>(bytes);
        }
        /// <summary>
        /// Pattern che identifica il tipo di configurazione
        /// </summary>
        public override byte Pattern
        {
            get => _cfg.pattern;
            set => _cfg.pattern = value;
        }
        public override DataStructs.CONFIGURATION_TYPE Type
        {
            get => _cfg.type;
            set => _cfg.type = value;
        }
        public override string PasswordCalibStandard
        {
            get => HexUtils.GetString4Class(_cfg.password_calib_standard);
            set => HexUtils.SetString4Class(value, _cfg.password_calib_standard);
        }
        public override string PasswordCalibGas
        {
            get => HexUtils.GetString4Class(_cfg.password_calib_gas);
            set => HexUtils.SetString4Class(value, _cfg.password_calib_gas);
        }
        public override uint Sernum => DataStructsFunctions.TracciabilitàPatchToDecimal(HexUtils.GetString4Class(_cfg.sernum));
        public override void SerNumSet(uint value)
        {
            HexUtils.SetString4Class(DataStructsFunctions.TracciabilitàPatchToString8(value), _cfg.sernum);
        }
        /// <summary>
        /// ME8 o MC6
        /// </summary>
        public override string Model
        {
            get => HexUtils.GetString4Class(_cfg.model);
            set => HexUtils.SetString4Class(value, _cfg.model);
        }
        /// <summary>
        /// Indica la postazione del modulo gas nei case che dispongono di più di una postazione
        /// </summary>
        public override ushort GasPosition
        {
            get => _cfg.gas_position;
            set => _cfg.gas_position = value;
        }
        /// <summary>
        /// Bit 0 pompa
        /// Bit 1 Presenza temperatura gas
        /// Bit 2 Analisi umidita dopo pompa
        /// Bit 3 Analisi umidita predry oppure Damper alcool
        /// Bit 4 Analisi umidità aria
        /// </summary>
        public override byte Standard
        {
            get => _cfg.standard;
            set => _cfg.standard = value;
        }
        /// <summary>
        /// Bit 0 Presenza Diluitore
        /// Bit 1 Tipo Diluitore 0=Diluizione Interna 1= Diluizione Esterna
        /// </summary>
        public override byte Dilutor
        {
            get => _cfg.dilutor;
            set => _cfg.dilutor = value;
        }
        /// <summary>
        /// Bit 0 AutoCalibrazione 0=manuale,1=automatica
        /// </summary>
        public override byte EvalvFlue
        {
            get => _cfg.evalv_flue;
            set => _cfg.evalv_flue = value;
        }
        public override byte EvalvPress
        {
            get => _cfg.evalv_press;
            set => _cfg.evalv_press = value;
        }
        /// <summary>
        /// Bit 0 Presenza modulo BT
        /// </summary>
        public override byte Bluetooth
        {
            get => _cfg.bluetooth;
            set => _cfg.bluetooth = value;
        }
        /// <summary>
        /// Bit 0 Presenza Térmico
        /// </summary>
        public byte Peltier
        {
            get => _cfg.peltier;
            set => _cfg.peltier = value;
        }
        public override byte PlowInt
        {
            get => _cfg.PlowInt;
            set => _cfg.PlowInt = value;
        }
        public override byte PlowExt
        {
            get => _cfg.PlowExt;
            set => _cfg.PlowExt = value;
        }
        public override byte Iion
        {
            get => _cfg.Iion;
            set => _cfg.Iion = value;
        }
        /// <summary>
        /// Standard CO 0=IS_MM, 1=IS_MISP, 2=IS_STEP
        /// Per il tempo di risposta selezionare uno stadto di processamento che non salga a 18 sec
        /// </summary>
        public override byte StdType
        {
            get => _cfg.std_type;
            set => _cfg.std_type = value;
        }
        /// <summary>
        /// 0=Nessun accessorio PITOT
        /// 1=PITOT in Groninga
        /// 2=PITOT come su modello dedicato per Vajont
        /// 3=PITOT in Ecotech 5104
        /// </summary>
        public override byte Pitot
        {
            get => _cfg.pitot;
            set => _cfg.pitot = value;
        }
        /// <summary>
        /// 0=NDIR come su Vajont
        /// 1=NDIR in Groninga
        /// 2=NDIR in Ecotech
        /// </summary>
        public byte NDIR
        {
            get => _cfg.ndir;
            set => _cfg.ndir = value;
        }
        /// <summary>
        /// 1=Disabilita la stampante interna
        /// </summary>
        public byte InternalPrinterOff
        {
            get => _cfg.int_printer_off;
            set => _cfg.int_printer_off = value;
        }

        public override byte[] ToRawByte()
        {
            return ToRawByte(_cfg);
        }

        public override Configuration02 Copy()
        {
            return new K6Configuration2(ToRawByte());
        }
    }
}
