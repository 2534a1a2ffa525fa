/*
 * Answers whether a connection at a desired study access level may coexist with one already held
 * at an existing level, by looking it up in a fixed table.
 */
using CfmShared.Data;


namespace CfmServer.Storage
{
  internal static class CfmStudyAccessMatrix
  {
    internal static bool CanConnect(ECfmStudyAccessLevel existingAccessLevel, ECfmStudyAccessLevel desiredAccessLevel)
    {
      // The enum values are used directly as indexes, so any value outside 0 to 4 throws instead
      // of returning false.
      return rules[(int)desiredAccessLevel, (int)existingAccessLevel];
    }

    /// <summary>
    /// A request is refused exactly where desired plus existing index reaches 6: desired 3 with
    /// existing 3 is refused, while desired 1 with existing 4 is allowed.
    /// </summary>
    static bool[,] rules = { // [desired access level, existing access level]
                             { true, true, true, true, true },
                             { true, true, true, true, true },
                             { true, true, true, true, false },
                             { true, true, true, false, false },
                             { true, true, false, false, false },
                           };
  }
}
