namespace PelveDor.NextStation
{
    /// <summary>
    /// Additional mode of information
    /// </summary>
    public enum OptionalInformationMode : byte
    {

        /// <summary>
        /// Values are implicit, starting at 0 in declaration order. Reordering or inserting members
        /// changes any value stored as a number. The byte base allows at most 256 members.
        /// </summary>
        DetailedLineInfo,

        LineInfo,

        /// <summary>
        /// Map
        /// </summary>
        AreaMap,

        /// <summary>
        /// Train information
        /// </summary>
        TrainInformation,

        //Transfer Guide
        Transfers,

        Platform,

        Door,

        /// <summary>
        /// An emergency
        /// <para>Alerting</para>
        /// </summary>
        Alert,

        PrioritySeat,

        /// <summary>
        /// Use a mobile phone
        /// </summary>
        MobilePhone
    }
}
