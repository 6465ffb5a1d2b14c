/*
 * Provides a collection of three fixed operators and a stored save-button flag. The flag is never
 * set here, so it starts false, and J1 always returns true.
 */
using AASW08_Lib.Core.Data.Analyzer;
using System.Collections.ObjectModel;
namespace SYBENO.DesignData
{
	public class OperatorsViewModelDD : BaseViewModelDD
	{
		private ObservableCollection<Operator> operators;

		private bool saveButtonEnabled;

		public ObservableCollection<Operator> Operators
		{
			get
			{
				return this.operators;
			}
			set
			{
				this.operators = value;
			}
		}

		public bool SaveButtonEnabled
		{
			get
			{
				return this.saveButtonEnabled;
			}
			set
			{
				this.saveButtonEnabled = value;
			}
		}

		public bool J1
		{
			get
			{
				return true;
			}
		}

		public OperatorsViewModelDD()
		{
			this.Operators = new ObservableCollection<Operator>();
			// The Ids are 1, 21 and 31 while Order runs from 0 to 2 in insertion order, so an Id
			// cannot be used as a position.
			this.Operators.Add(new Operator
			{
				Id = 1u,
				Name = "John",
				Order = 0
			});
			this.Operators.Add(new Operator
			{
				Id = 21u,
				Name = "Joohn",
				Order = 1
			});
			this.Operators.Add(new Operator
			{
				Id = 31u,
				Name = "Joooohn",
				Order = 2
			});
		}
	}
}
