/*
 * Stand-in for the CareTestSequence app that opens the test screens: the result that a screen
 * writes, and the pass/fail page that Done leads to.
 */
using Microsoft.Phone.Controls;

namespace CareTestSequence
{
    public static class ProdTestData
    {
        /// <summary>-1 until a test screen writes its result.</summary>
        public static int nTestResults = -1;
    }

    public class PassFailPage : PhoneApplicationPage
    {
    }
}
