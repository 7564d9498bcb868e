// Example host: opens each dialog of SearchMain on the sample data (examples/SampleData, copied by the
// build to <two folders above the exe>\Data) and prints what came back. Stand-in renderer: the sample
// problem files are plain Shift-JIS text, so CreateText returns that text and CreateImage writes blank images.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Dorlania.CYTETEC.PrintCreator.Search;

namespace SearchExample
{
    static class Program
    {
        /// <summary>
        /// Shift-JIS is used both to read the sample problem and explanation texts and to write the
        /// host's own problem files, so every text in the example goes through one encoding.
        /// </summary>
        static readonly Encoding shiftJis = Encoding.GetEncoding("shift_jis");

        /// <summary>
        /// The dialogs opened by SearchMain run on Main's thread, so that thread is marked as a
        /// single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The same register object is used again at the end for RegisterUserProblem, whose
            // result is read back from its Problem property.
            var register = new RegisterToUserDatabase();
            register.RegisterOldData();

            var search = new SearchMain();
            // Problems starts as an empty collection, and print reads it after each dialog
            // returns.
            search.Problems = new ObservableCollection<ProblemInfo>();
            // The handler fills both texts from the problem file and from the explanation path
            // derived from it; readText turns a missing file into an empty string.
            search.CreateText += (sender, e) =>
            {
                e.QuestionText = readText(e.QuestionDataPath);
                e.ExplanationText = readText(GlobalMethod.GetExplanationFilePathFromProblemFilePath(e.QuestionDataPath));
            };
            // Each requested image is written as a blank bitmap at the requested width;
            // writeBlankImage skips null or empty paths.
            search.CreateImage += (sender, e) =>
            {
                writeBlankImage(e.QuestionImagePath, e.ImageWidth);
                writeBlankImage(e.ExplanationImagePath, e.ImageWidth);
            };

            Console.WriteLine("ShowDialog: " + search.ShowDialog(1, IntPtr.Zero));
            print(search.Problems);

            // Only the first problem is used, and both follow-up dialogs are skipped when the
            // search returned nothing.
            var problem = search.Problems.FirstOrDefault();
            if (problem != null)
            {
                search.ShowProblemInformationDialog(IntPtr.Zero, problem);
                // The problem is marked AddTarget before the similar-problem dialog opens, and the
                // list is printed again afterwards.
                problem.SimilarSearchStatus = ProblemInfo.SimilarProblemSearchStatus.AddTarget;
                Console.WriteLine("ShowSimilarProblemSearchDialog: " + search.ShowSimilarProblemSearchDialog(1, IntPtr.Zero));
                print(search.Problems);
            }

            // The manager's Register button closes it with true: the host then registers its own problem file.
            if (search.ShowUDBManagerToolDialog(1, IntPtr.Zero) == true)
            {
                // The explanation path is derived by the same helper used in CreateText, so the
                // pair follows its naming.
                var path = Path.Combine(Path.GetTempPath(), "SAMPLE01.SDW");
                File.WriteAllText(path, "[問題実体]\n2x + 3 = 7 を解け。\n", shiftJis);
                File.WriteAllText(GlobalMethod.GetExplanationFilePathFromProblemFilePath(path), "x = 2\n", shiftJis);
                Console.WriteLine("RegisterUserProblem: " + register.RegisterUserProblem(1, IntPtr.Zero, path, "SAMPLE01.SDW", "作成者", "", "一次方程式", false));
                if (register.Problem != null)
                {
                    print(new[] { register.Problem });
                }
            }
        }

        static void print(IEnumerable<ProblemInfo> problems)
        {
            foreach (var p in problems)
            {
                // Null parts become "" so Path.Combine gets no null; PathName null with FileName
                // "A.SDW" prints "  A.SDW" followed by the title and database name.
                Console.WriteLine("  " + Path.Combine(p.PathName ?? "", p.FileName ?? "") + " " + p.Title + " (" + p.DatabaseName + ")");
            }
        }

        static string readText(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path, shiftJis) : string.Empty;
        }

        static void writeBlankImage(string path, int width)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // Width is raised to at least 1 because a bitmap needs a positive width. Gray8 uses
            // one byte per pixel, so the stride is w and the buffer holds w*h bytes of 255
            // (white); width 0 gives a 1x100 image from 100 bytes.
            int w = Math.Max(width, 1), h = 100;
            var white = Enumerable.Repeat((byte)255, w * h).ToArray();
            var encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(BitmapSource.Create(w, h, 96, 96, PixelFormats.Gray8, null, white, w)));
            // File.Create replaces an existing file at the path.
            using (var stream = File.Create(path))
            {
                encoder.Save(stream);
            }
        }
    }
}
