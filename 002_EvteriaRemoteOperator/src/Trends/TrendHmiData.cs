using System;

namespace Evteria.RemoteOperator.Trends
{
    /// <summary>
    /// Curves stays null until ResetCurveData runs, so every other curve method throws before then.
    /// </summary>
    internal class TrendHmiData
    {
        #region Members

        private TrendHmi m_TrendHmi;

        #endregion

        #region Ctor

        public TrendHmiData()
        {
            m_TrendHmi = new TrendHmi();
        }

        #endregion

        #region Properties

        public int Guid
        {
            get { return m_TrendHmi.Guid; }
            set { m_TrendHmi.Guid = value; }
        }

        public int FifoOutIndex
        {
            get { return m_TrendHmi.FifoOutIndex; }
            set { m_TrendHmi.FifoOutIndex = value; }
        }

        public bool HistoryOnPreviousCycle
        {
            get { return m_TrendHmi.HistoryOnPreviousCycle; }
            set { m_TrendHmi.HistoryOnPreviousCycle = value; }
        }

        public bool StopOnPreviousCycle
        {
            get { return m_TrendHmi.StopOnPreviousCycle; }
            set { m_TrendHmi.StopOnPreviousCycle = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every sample starts at short.MinValue, the value that keeps a point from being drawn.
        /// Colour, number, limits and Draw go back to their defaults.
        /// </summary>
        public void ResetCurveData(int numOfCurves, int numOfPointsToDisplay)
        {
            m_TrendHmi.Curves = new CurveData[numOfCurves];
            for (int index = 0; index < numOfCurves; index++)
            {
                m_TrendHmi.Curves[index].CurveSamples = new short[numOfPointsToDisplay];
                for (int sampleIndex = 0; sampleIndex < numOfPointsToDisplay; sampleIndex++)
                    m_TrendHmi.Curves[index].CurveSamples[sampleIndex] = short.MinValue;
            }
        }

        /// <summary>
        /// Unlike ResetCurveData, this keeps the curve count and each curve's colour, number, Draw
        /// flag and limits. Only the sample buffers are replaced.
        /// </summary>
        public void SoftResetCurvesData(int numOfPointsToDisplay)
        {
            int length = m_TrendHmi.Curves.Length;
            for (int index = 0; index < length; index++)
            {
                m_TrendHmi.Curves[index].CurveSamples = new short[numOfPointsToDisplay];
                for (int sampleIndex = 0; sampleIndex < numOfPointsToDisplay; sampleIndex++)
                    m_TrendHmi.Curves[index].CurveSamples[sampleIndex] = short.MinValue;
            }
        }

        /// <summary>
        /// curveData is curve-major: pointsToAdd Int16 values per curve, in machine byte order.
        /// Curve c sample s sits at byte pointsToAdd*2*c + 2*s, so with 3 points, curve 1 sample 2
        /// is at byte 10. A curve shorter than pointsToAdd is left unchanged.
        /// </summary>
        public void SetCurveData(byte[] curveData, int pointsToAdd, bool forceResetData)
        {
            for (int curveIndex = 0; curveIndex < m_TrendHmi.Curves.Length; curveIndex++)
            {
                int maxQueueLength = m_TrendHmi.Curves[curveIndex].CurveSamples.Length;
                if (pointsToAdd <= maxQueueLength)
                {
                    // When the new block fills the whole buffer it replaces it outright, and
                    // forceResetData has no effect.
                    if (pointsToAdd == maxQueueLength)
                    {
                        for (int sampleIndex = 0; sampleIndex < pointsToAdd; sampleIndex++)
                            // This is the new data that was collected from the PLC
                            m_TrendHmi.Curves[curveIndex].CurveSamples[sampleIndex] = BitConverter.ToInt16(curveData, pointsToAdd * 2 * curveIndex + 2 * sampleIndex);
                    }
                    else
                    {
                        int sampleIndex;
                        int offset = pointsToAdd;

                        // This code is used to move existing data in current trend inside current trend
                        // with given offset. No new data is added in this stage
                        short[] newTrend = new short[m_TrendHmi.Curves[curveIndex].CurveSamples.Length];
                        // Drops the oldest offset samples. With 10 samples and offset 3, old 3..9
                        // move to 0..6 and the new points fill 7..9. With forceResetData, 0..6 are
                        // then set back to short.MinValue.
                        Array.Copy(m_TrendHmi.Curves[curveIndex].CurveSamples, offset, newTrend, 0, maxQueueLength - offset);

                        // This is the new data that was collected from the PLC
                        for (sampleIndex = 0; sampleIndex < pointsToAdd; sampleIndex++)
                            newTrend[maxQueueLength - offset + sampleIndex] = BitConverter.ToInt16(curveData, pointsToAdd * 2 * curveIndex + 2 * sampleIndex);

                        // Copy new values into curves list
                        Array.Copy(newTrend, 0, m_TrendHmi.Curves[curveIndex].CurveSamples, 0, maxQueueLength);
                        // In history mode, the enqueued data should cover the curve  
                        // but in non-history mode (realtime monitoring) enqueued data should start as blank curves   
                        // by enqueuing -32768 value would omit drawing the curve 
                        if (forceResetData)
                        {
                            // Now, since some data was moved outside of trend history buffer, we want to force fill new curve with invalid data
                            for (sampleIndex = 0; sampleIndex < maxQueueLength - offset; sampleIndex++)
                                m_TrendHmi.Curves[curveIndex].CurveSamples[sampleIndex] = short.MinValue;
                        }
                    }
                }
            }
        }

        public short GetCurveData(int curveIndex, int sampleIndex)
        {
            return m_TrendHmi.Curves[curveIndex].CurveSamples[sampleIndex];
        }

        public void SetColor(int curveIndex, int color)
        {
            m_TrendHmi.Curves[curveIndex].Color = color;
        }

        public int GetColor(int curveIndex)
        {
            return m_TrendHmi.Curves[curveIndex].Color;
        }

        public void SetCurveNumber(int curveIndex, int curveNumber)
        {
            m_TrendHmi.Curves[curveIndex].CurveNumber = curveNumber;
        }

        public int GetCurveNumber(int curveIndex)
        {
            return m_TrendHmi.Curves[curveIndex].CurveNumber;
        }

        public void SetDraw(int curveIndex, bool draw)
        {
            m_TrendHmi.Curves[curveIndex].Draw = draw;
        }

        public bool GetDraw(int curveIndex)
        {
            return m_TrendHmi.Curves[curveIndex].Draw;
        }

        public void SetMinimum(int curveIndex, short minimum)
        {
            m_TrendHmi.Curves[curveIndex].Minimum = minimum;
        }

        public short GetMinimum(int curveIndex)
        {
            return m_TrendHmi.Curves[curveIndex].Minimum;
        }

        public void SetMaximum(int curveIndex, short maximum)
        {
            m_TrendHmi.Curves[curveIndex].Maximum = maximum;
        }

        public short GetMaximum(int curveIndex)
        {
            return m_TrendHmi.Curves[curveIndex].Maximum;
        }

        public int GetNumOfCurves()
        {
            return m_TrendHmi.Curves.Length;
        }

        public int GetNumOfSamplesInCurve(int curveIndex)
        {
            return m_TrendHmi.Curves[curveIndex].CurveSamples.Length;
        }

        #endregion

        #region Structs

        /// <summary>
        /// Held in an array, so fields are changed in place through Curves[index]. A copy taken
        /// into a local would not write back.
        /// </summary>
        private struct CurveData
        {
            public int CurveNumber;
            public short[] CurveSamples;//Trend Buffers in Host API, each buffer represents one curve
            public int Color;
            public bool Draw;
            public short Minimum;
            public short Maximum;
        }

        private struct TrendHmi
        {
            public int Guid;
            public CurveData[] Curves;  //Trend Buffers in Host API
            public int FifoOutIndex;//it counts the number of samples until the host will stop the Trend 
            public bool HistoryOnPreviousCycle;
            public bool StopOnPreviousCycle;
        }
        #endregion
    }
}
