/*
 * Plain records for one saved or exported file (date string, directory, file name, creator,
 * comment) and for one upload entry.
 */
namespace Dorlania.CYTETEC.PrintCreator.Search
{
    public class PrintSaveHistory
    {
        public string Date { get; set; }
        public string DirectoryPath { get; set; }
        public string FileName { get; set; }
        public string Creater { get; set; }
        public string Comment { get; set; }
    }

    public class PrintUploadHistory
    {
        public string Date { get; set; }
        public string FileName { get; set; }
        public string Comment { get; set; }
    }
}
