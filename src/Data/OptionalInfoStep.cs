/*
 * A Step subtype with no members beyond those of Step.
 */
using System.Xml.Serialization;

namespace PelveDor.NextStation.Data
{
    public class OptionalInfoStep : Step
    {

    }
}
