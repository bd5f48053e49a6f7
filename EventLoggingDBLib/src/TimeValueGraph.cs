/*
 * Stores time/value samples keyed by record index, each with a flag marking it valid or invalid.
 * TimeValueGraph wraps a dictionary of TimeValue entries. AddTimeValue builds an entry and sets
 * its flag before inserting it, and the getters read the time, value or flag back by index.
 * GetLastTimeValue reports the time stored under the highest index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EventLoggingDBLib
{
    /// <summary>
    /// Holds one sample: its time, its value kept as a string, and an invalid flag that starts
    /// false.
    /// </summary>
    class TimeValue
    {
        #region Private Variables
        private double mTime;
        private String mValue;
        private bool isInvalidValue;
        #endregion

        #region Public Methods
        public TimeValue(double time, string value)
        {
            mTime = time;
            mValue = value;
            isInvalidValue = false;
        }

        public double GetTime()
        {
            return mTime;
        }

        public String GetValue()
        {
            return mValue;
        }

        public void SetInvalidValue(bool inputVal)
        {
            isInvalidValue = inputVal;
            return;
        }

        public bool IsInvalidValue()
        {
            return isInvalidValue;
        }
        #endregion

        #region Private Methods

        #endregion
    }


    public class TimeValueGraph
    {
        #region Private Variables
        private bool isNumeric;
        /// <summary>
        /// Maps record index to sample; keys need not be contiguous, so indices 0 to Count-1 are
        /// not implied.
        /// </summary>
        private Dictionary<int, TimeValue> mTimeValueIdLookup;
        public List<String> mInvalidHexValueVec; 
        public Dictionary<String, String> mInvalidTestValueToHex;
        #endregion


        #region Public Methods
        public TimeValueGraph(bool isNumeric)
        {
            this.isNumeric = isNumeric;
            this.mTimeValueIdLookup = new Dictionary<int, TimeValue>();
        }

        public bool IsNumeric()
        { 
            return this.isNumeric;
        }        


        public void AddTimeValue(int recordIdx, double time, string value, bool invalid = false)
        {
            TimeValue timeVal = new TimeValue(time, value);
            timeVal.SetInvalidValue(invalid);
            // Dictionary.Add throws ArgumentException on a repeated recordIdx, so each index can
            // be added once.
            this.mTimeValueIdLookup.Add(recordIdx, timeVal);
        }

        public int GetNumTimeValue()
        {
            return this.mTimeValueIdLookup.Count;
        }

        public bool HasTimeValueAtIdx(int idx)
        {
            return this.mTimeValueIdLookup.Keys.Contains(idx);
        }

        public double GetTimeAtIdx(int idx)
        {
            // An absent index throws KeyNotFoundException; HasTimeValueAtIdx tells whether the
            // lookup will succeed.
            return this.mTimeValueIdLookup[idx].GetTime();
        }

        public String GetValueAtIdx(int idx)
        {
            return this.mTimeValueIdLookup[idx].GetValue();
        }

        public bool IsInvalidValueAtIdx(int idx)
        {
            return this.mTimeValueIdLookup[idx].IsInvalidValue();
        }

        public double GetLastTimeValue()
        {
            // An empty graph returns 0.0, since Max would throw on an empty key set.
            if (this.mTimeValueIdLookup.Count == 0)
            {
                return 0.0;
            }
            // Picks the largest index, not the largest time: with {3: t=5.0, 7: t=2.0} it returns
            // 2.0.
            return this.mTimeValueIdLookup[this.mTimeValueIdLookup.Keys.Max()].GetTime();
        }
        #endregion

        #region Private Methods

        #endregion
    }
}
