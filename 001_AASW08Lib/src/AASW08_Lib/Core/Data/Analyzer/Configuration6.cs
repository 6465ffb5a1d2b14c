/*
 * Abstract configuration that carries an analysis list and a report list as byte arrays.
 * Serialization writes only the subclass's ToRawByte result under "rawData", and subclasses supply
 * Copy.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using MITEVEX.VCom;

namespace AASW08_Lib.Core.Data.Analyzer
{
	[Serializable]
	public abstract class Configuration6 : VComBindable, ISerializable
	{
		#region Properties

		public abstract byte[] AnalysisList
		{
			get;
			set;
		}

		public abstract byte[] ReportList
		{
			get;
			set;
		}

		#endregion Properties

		#region ISerializable

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("rawData", ToRawByte());
		}
		#endregion ISerializable members

		#region Methods
		public abstract byte[] ToRawByte();
		public abstract Configuration6 Copy();
		#endregion Methods
	}
}
