/*
 * Sorts platform object keys by direction. Each method is true for exactly three keys, so any
 * other key, such as the plain Escalator used in the tests, is neither up nor down.
 */
namespace PelveDor.NextStation.Utilities
{
    /// <summary>
    /// <see cref="PlatformObjectKey"/> の拡張メソッドを提供します。
    /// </summary>
    public static class PlatformObjectKeyExtensions
    {
        /// <summary>
        /// 上り方向の設備 (上り階段、上りエスカレーター、上りエレベーター) であるかどうかを取得します。
        /// </summary>
        public static bool IsUpObject(this PlatformObjectKey key)
        {
            return key == PlatformObjectKey.UpStairs || key == PlatformObjectKey.UpEscalator || key == PlatformObjectKey.UpElevator;
        }

        /// <summary>
        /// 下り方向の設備 (下り階段、下りエスカレーター、下りエレベーター) であるかどうかを取得します。
        /// </summary>
        public static bool IsDownObject(this PlatformObjectKey key)
        {
            return key == PlatformObjectKey.DownStairs || key == PlatformObjectKey.DownEscalator || key == PlatformObjectKey.DownElevator;
        }
    }
}
