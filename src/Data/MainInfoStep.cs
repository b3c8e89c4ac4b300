/*
 * A Step subtype that adds no members of its own.
 */
using System.Xml.Serialization;


namespace PelveDor.NextStation.Data
{
    public class MainInfoStep : Step
    {


    }
}
