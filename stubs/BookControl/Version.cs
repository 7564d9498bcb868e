// Stand-in for the Flash player version check: no Flash player can be used here, so every check
// answers that no usable player is installed and the callers take their no-Flash path.
namespace Dorlania.CYTETEC.Common.Shockwave
{
    /// <summary>
    /// Flash プレーヤーのバージョン判定
    /// </summary>
    public static class Version
    {
        /// <summary>
        /// 指定バージョン以上の Flash プレーヤーで再生できるか判定する (使える Flash プレーヤーはないため常に false)
        /// </summary>
        /// <param name="minVersion">必要なバージョン</param>
        /// <returns>再生できる:true 再生できない:false</returns>
        public static bool CheckAxFlashVersion(double minVersion)
        {
            return false;
        }
    }
}
