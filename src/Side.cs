namespace PelveDor.NextStation
{
    /// <summary>
    /// 次駅アナウンス表示の場所
    /// </summary>
    public enum Side :byte
    {
        /// <summary>
        /// 左側
        /// </summary>
        Left,
        /// <summary>
        /// 右側
        /// </summary>
        Right
    }
}
