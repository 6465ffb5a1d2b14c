/*
 * Fills two lists of EnumTrans<ANALYSIS_LIST_ENUM> entries, typed as object, and preselects one
 * entry in each. The available list receives 100 generated entries followed by two fixed ones, 102
 * in all, and the loaded list receives three fixed entries. The selections and ScontrinoFull are
 * plain stored values, while J1 and AvailableMeasureIsSelected return constants.
 */
using AASW08_Lib.Core.Data.Analyzer;
using MITEVEX.Lang;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
namespace SYBENO.DesignData
{
	public class MeasuresListViewModelDD
	{
		private ObservableCollection<object> loadedMeasures;

		private string scontrinoFull;

		private List<object> availableMeasures;

		private object availableMeasureSelected;

		private object loadedMeasureSelected;

		public bool J1
		{
			get
			{
				return true;
			}
		}

		public string ScontrinoFull
		{
			get
			{
				return this.scontrinoFull;
			}
			set
			{
				this.scontrinoFull = value;
			}
		}

		public List<object> AvailableMeasures
		{
			get
			{
				return this.availableMeasures;
			}
			set
			{
				this.availableMeasures = value;
			}
		}

		/// <summary>
		/// Has no setter: the collection is created once in the constructor and can be changed in
		/// place but not replaced.
		/// </summary>
		public ObservableCollection<object> LoadedMeasures
		{
			get
			{
				return this.loadedMeasures;
			}
		}

		public object AvailableMeasureSelected
		{
			get
			{
				return this.availableMeasureSelected;
			}
			set
			{
				this.availableMeasureSelected = value;
			}
		}

		public object LoadedMeasureSelected
		{
			get
			{
				return this.loadedMeasureSelected;
			}
			set
			{
				this.loadedMeasureSelected = value;
			}
		}

		public bool AvailableMeasureIsSelected
		{
			get
			{
				return false;
			}
		}

		public MeasuresListViewModelDD()
		{
			// Environment.NewLine places the two lines on separate rows using the platform's line
			// separator.
			this.ScontrinoFull = "Current Profile" + Environment.NewLine + "Last Profile";
			this.AvailableMeasures = new List<object>();
			// Each pass appends i to the same fixed text with no separator, so i = 0 adds "0" and
			// i = 12 adds "12". All 100 entries share enum value 49.
			for(int i = 0; i < 100; i++)
			{
				this.AvailableMeasures.Add(new EnumTrans<ANALYSIS_LIST_ENUM>
				{
					Enum = (ANALYSIS_LIST_ENUM)49,
					Trans = "1019-01-01 10:01:23" + i.ToString()
				});
			}
			this.AvailableMeasures.Add(new EnumTrans<ANALYSIS_LIST_ENUM>
			{
				Enum = (ANALYSIS_LIST_ENUM)46,
				Trans = "Macmu complete min"
			});
			this.AvailableMeasures.Add(new EnumTrans<ANALYSIS_LIST_ENUM>
			{
				Enum = (ANALYSIS_LIST_ENUM)2,
				Trans = "Techcompl read complex"
			});
			// Index 1 is the second generated entry, the one whose text ends in "1", and not
			// either of the two fixed entries added after the loop.
			AvailableMeasureSelected = this.AvailableMeasures[1];
			this.loadedMeasures = new ObservableCollection<object>();
			this.loadedMeasures.Add(new EnumTrans<ANALYSIS_LIST_ENUM>
			{
				Enum = (ANALYSIS_LIST_ENUM)49,
				Trans = "1019-01-01 10:01:23"
			});
			this.loadedMeasures.Add(new EnumTrans<ANALYSIS_LIST_ENUM>
			{
				Enum = (ANALYSIS_LIST_ENUM)46,
				Trans = "Macmu complete min"
			});
			this.loadedMeasures.Add(new EnumTrans<ANALYSIS_LIST_ENUM>
			{
				Enum = (ANALYSIS_LIST_ENUM)2,
				Trans = "Techcompl read complex"
			});
			// Index 2 is the last of the three loaded entries, the one with enum value 2.
			LoadedMeasureSelected = this.LoadedMeasures[2];
		}
	}
}
