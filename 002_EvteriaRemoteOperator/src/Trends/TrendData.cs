/*
 * Holds one trend's settings: number, sampling interval, per-HMI curve data keyed by int, buffer
 * addresses and history sample count.
 */
using System.Collections.Generic;

namespace Evteria.RemoteOperator.Trends
{
    class TrendData
    {
        public int TrendNumber { get; set; }
        public int SamplingInterval { get; set; }
        public Dictionary<int, TrendHmiData> TrendHmiDataList { get; set; }
        public int[] BufferAddresses { get; set; }
        public int NumberOfHistorySamples { get; set; }
        public bool StopRunOperandExists { get; set; }
    }
}
