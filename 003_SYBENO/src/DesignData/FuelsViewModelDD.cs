/*
 * Builds one fuel entry per COMBUSTIBLE_ENUM value and exposes the list with its second entry as
 * the fixed selection.
 */
using AASW08_Lib.Core.Data.Analyzer;
using System;
using System.Collections.ObjectModel;

namespace SYBENO.DesignData
{
    public class FuelsViewModelDD
    {
        private ObservableCollection<FuelLib> _fuels;

        public ObservableCollection<FuelLib> Fuels { get { return _fuels; } }
        /// <summary>
        /// Needs at least two entries.
        /// </summary>
        public FuelLib FuelSelected { get { return Fuels[1]; } }

        public FuelsViewModelDD()
        {
            _fuels = new ObservableCollection<FuelLib>();
            foreach (COMBUSTIBLE_ENUM item in Enum.GetValues(typeof(COMBUSTIBLE_ENUM)))
            {
                _fuels.Add((FuelLib)Fuel.FromEmpty((byte)item));
            }
            // Entry 0 is numbered with the total count; for 34 values it gets 34.
            _fuels[0].Number = (uint)_fuels.Count;
            _fuels[0].Name = "combustible personalizado";
            // Throws unless the enum has at least 34 values.
            _fuels[33].Name = "Natural Gas";
        }        
    }
}
