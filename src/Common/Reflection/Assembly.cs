/*
 * Gives a path whose directory locates the running program: the entry assembly's location when
 * GetEntryAssembly returns one, otherwise the app domain's base directory joined with this
 * library's own file name.
 */
using System;
using System.IO;

namespace Dorlania.CYTETEC.Common.Reflection
{
    /// <summary>
    /// 実行中のプログラムのアセンブリ情報
    /// </summary>
    public static class Assembly
    {
        /// <summary>
        /// エントリアセンブリのフルパスを取得する。
        /// ネイティブのホストやテストランナーから読み込まれてエントリアセンブリがないときは、
        /// ホストのベースディレクトリにあるこのライブラリのパスを返す (呼び出し側はそのディレクトリだけを使う)。
        /// </summary>
        /// <returns>エントリアセンブリのフルパス</returns>
        public static string GetEntryAssemblyLocation()
        {
            var entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
            if (entryAssembly != null)
            {
                return entryAssembly.Location;
            }

            // With base directory C:\App\ and library Lib.dll this gives C:\App\Lib.dll, even if
            // the library was loaded from another folder.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(typeof(Assembly).Assembly.Location));
        }
    }
}
