/*
 * An empty Control subclass that adds no members and does not override its default style key, so
 * any look it has must come from a style applied to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using PelveDor.NextStation.Converter;

namespace PelveDor.NextStation.Controls
{
    public class NextStationView : Control
    {
        public NextStationView() : base()
        {
        }
    }
}
