/*
 * Pairs left and right Routine fields, reachable only inside this assembly.
 */
using System.Xml.Serialization;

namespace PelveDor.NextStation.Data
{
    public class OptionalInfoRoutine
    {
        internal Routine Left;

        internal Routine Right;
    }
}
