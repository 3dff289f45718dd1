using System.Collections.Generic;
using Evteria.ComDriver;
using Evteria.RemoteAccess.Fonts;
using EvteriaCommons;

namespace Evteria.RemoteAccess.Trends
{
	/// <summary>
	/// Holds data required to display trend graph.
	/// </summary>
	internal class TrendData
	{
		/// <summary>
		/// Gets or sets the trend number.
		/// </summary>
		/// <value>The trend number.</value>
		public int TrendNumber { get; set; }

		/// <summary>
		/// Gets or sets the TrendSampling interval.
		/// </summary>
		/// <value>The TrendSampling interval.</value>
		public int SamplingInterval { get; set; }

		/// <summary>
		/// Gets or sets the trended IR/TR data list.
		/// key = normal IR/TR address (e.g. IR0, TR0...)
		/// </summary>
		public Dictionary<int, TrendHmiData> TrendHmiDataList { get; set; }

		/// <summary>
		/// Gets or sets the buffer addresses.
		/// </summary>
		/// <value>The buffer addresses.</value>
		public int[] BufferAddresses { get; set; }

		/// <summary>
		/// Gets or sets the number history samples.
		/// </summary>
		/// <value>The number history samples.</value>
		public int NumberOfHistorySamples { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the Trend Control Coil address is within address range.
		/// </summary>
		/// <value>
		/// <c>true</c> if [stop run operand exists] ; otherwise, <c>false</c>.
		/// </value>
		public bool StopRunOperandExists { get; set; }
	}
}
