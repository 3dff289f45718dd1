/*
 * Keeps the sample buffers and drawing settings for the curves of one trend display. All state
 * lives in a private TrendHmi struct held in a field. Its members, and the CurveData elements of
 * its array, are therefore written in place rather than through copies. ResetCurveData must run
 * first, because it creates the curve array that every other curve method indexes. SetCurveData
 * then scrolls new samples into each curve's fixed-length buffer.
 */
using System;

namespace Evteria.RemoteAccess.Trends
{
    internal class TrendHmiData
    {
        private TrendHmi m_TrendHmi;

        public TrendHmiData()
        {
            m_TrendHmi = new TrendHmi();
        }

        public int Guid
        {
            get{return m_TrendHmi.Guid;}
            set{m_TrendHmi.Guid = value;}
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


        /// <summary>
        /// Replaces all curves, so colour, number, draw flag and limits go back to 0 or false.
        /// short.MinValue marks each empty sample slot.
        /// </summary>
        public void ResetCurveData(int numOfCurves , int numOfPointsToDisplay)
        {
            m_TrendHmi.Curves = new CurveData[numOfCurves];
			for (int i = 0; i < numOfCurves; i++)
            {
                m_TrendHmi.Curves[i].CurveSamples = new short[numOfPointsToDisplay];
                for (int j = 0; j < numOfPointsToDisplay; j++)
                    m_TrendHmi.Curves[i].CurveSamples[j] = short.MinValue;

            }
        }

        /// <summary>
        /// Clears only the sample buffers, to a new length, and keeps each curve's colour, number,
        /// draw flag and limits.
        /// </summary>
        public void SoftResetCurvesData(int numOfPointsToDisplay)
        {
            int numOfCurves = m_TrendHmi.Curves.Length;

            for (int i = 0; i < numOfCurves; i++)
            {
                m_TrendHmi.Curves[i].CurveSamples = new short[numOfPointsToDisplay];
                for (int j = 0; j < numOfPointsToDisplay; j++)
                    m_TrendHmi.Curves[i].CurveSamples[j] = short.MinValue;
            }
        }

        /// <summary>
        /// curveData holds pointsToAdd Int16 samples for each curve in turn, so curve i starts at
        /// byte pointsToAdd * 2 * i. When pointsToAdd exceeds a curve's buffer length, that curve
        /// is left unchanged.
        /// </summary>
        public void SetCurveData(byte[] curveData , int pointsToAdd , bool forceResetData)
        {
            for (int i = 0; i < m_TrendHmi.Curves.Length; i++)
            {
                int numOfSamples = m_TrendHmi.Curves[i].CurveSamples.Length;

                if (pointsToAdd <= numOfSamples)
                {
                    // A full batch overwrites the whole buffer in order.
                    if (pointsToAdd == numOfSamples)
                    {
                        for (int j = 0; j < pointsToAdd; j++)
                            m_TrendHmi.Curves[i].CurveSamples[j] = BitConverter.ToInt16(curveData , (pointsToAdd * 2 * i) + (2 * j));
                    }
                    else
                    {
                        // Older samples shift left by pointsToAdd and the new ones go at the end.
                        // With 5 samples [a,b,c,d,e] and 2 new points n0,n1, the buffer becomes
                        // [c,d,e,n0,n1].
                        int tailLen = pointsToAdd;

                        short[] tempCurveSamples = new short[m_TrendHmi.Curves[i].CurveSamples.Length];
                        Array.Copy(m_TrendHmi.Curves[i].CurveSamples , tailLen , tempCurveSamples , 0 , numOfSamples - tailLen);

                        for (int j = 0; j < pointsToAdd; j++)
                            tempCurveSamples[numOfSamples - tailLen + j] = BitConverter.ToInt16(curveData, (pointsToAdd* 2 * i) + (2*j));

                        Array.Copy(tempCurveSamples ,0 ,m_TrendHmi.Curves[i].CurveSamples, 0, numOfSamples);

                        // forceResetData marks every slot before the new points as empty, so only
                        // the latest batch stays visible.
                        if (forceResetData == true)
                        {
                            for (int j = 0; j < numOfSamples-tailLen; j++)
                                m_TrendHmi.Curves[i].CurveSamples[j] = short.MinValue;

                        }
                    }
                }

            }

        }

        /// <summary>
        /// Index arguments are not checked, so out-of-range values throw IndexOutOfRangeException,
        /// as in the accessors below.
        /// </summary>
        public short GetCurveData(int curveIndex , int sampleIndex)
        {
            return m_TrendHmi.Curves[curveIndex].CurveSamples[sampleIndex];
        }

        public void SetColor(int curveIndex , int color)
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
           return  m_TrendHmi.Curves[curveIndex].Draw;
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

        /// <summary>
        /// Per-curve settings plus a buffer of Int16 samples, where short.MinValue means no sample.
        /// </summary>
        private struct CurveData
        {
            public int CurveNumber;
            public Int16[] CurveSamples;
            public int Color;
            public bool Draw;
            public Int16 Minimum;
            public Int16 Maximum;

        }
        private struct TrendHmi
        {
            public int Guid;
            public CurveData[] Curves;
            public int FifoOutIndex;
            public bool HistoryOnPreviousCycle;
            public bool StopOnPreviousCycle;

        }

    }

}
