/*
 * Holds one range check read from a RangeCheck element: a display string with a float lower and
 * upper bound, all set at construction and exposed through getters. DataField creates one only
 * when both bounds parse.
 */
using System;
using System.Data.SQLite;

namespace EventLoggingDBLib
{
  public class DataFieldRangeCheck
  {
    private string displayStr = "";
    private float lowerRange;
    private float upperRange;


    public DataFieldRangeCheck(String displayStr, float lowerRange, float upperRange)
    {
      this.displayStr = displayStr;
      this.lowerRange = lowerRange;
      this.upperRange = upperRange;
    }

    public String getDisplayStr()
    {
      return displayStr;
    }

    public float getLowerRange()
    {
      return lowerRange;
    }

    public float getUpperRange()
    {
      return upperRange;
    }
  }
}
