/*
 * Supplies fixed sample alarm data for a view. The constructor sets the header text and builds two
 * alarms, which the Alarms property exposes. AlarmSelected holds whatever selection a binding
 * writes back.
 */
using AASW08_Lib.Core.Data.Analyzer;
using AASW08_Lib.Core.Data.Analyzer.DataStructs;
using AASW08_Lib.Core.K2.Data.Analyzer;
using EVVARIO.Functions;
using MITEVEX.Lang.Core;
using System;
using System.Collections.ObjectModel;

namespace SYBENO.DesignData
{
    public class AlarmsViewModelDD : BaseViewModelDD
    {
        private ObservableCollection<Alarm> alarms;
        private Alarm alarm;

        public AlarmsViewModelDD()
        {
            try
            {
                // If the header lookup or either alarm construction throws, the catch below only
                // logs the exception. Alarms may then be null or hold fewer than two entries.
                HeaderText = LanguageManager.Instance[590, false];
                alarms = new ObservableCollection<Alarm>();
                alarms.Add(new K2Alarm(1, new SINGLE_ALARM()
                {
                    type = 1,
                    mode = ALARM_MODE_ENUM.E_ALARM_MODE_HI,
                    thres = 120
                }, RELAY_ENUM.E_RELAY_DI1));
                alarms.Add(new K2Alarm(2, new SINGLE_ALARM()
                {
                    type = 2,
                    mode = ALARM_MODE_ENUM.E_ALARM_MODE_LO,
                    thres = 20000
                }, RELAY_ENUM.E_RELAY_DI2));
            }
            catch (Exception ex)
            {
                Console.WriteLine(Consts.TEXT_EXCEPTION_START_CAPTION + ex);
            }
        }

        public ObservableCollection<Alarm> Alarms { get { return alarms; } }

        /// <summary>
        /// The setter only stores the value and raises no change notification.
        /// </summary>
        public Alarm AlarmSelected { get { return alarm; } set { alarm = value; } }
    }
}
