/*
 * Holds four histories for one print: printed-out entries as strings, saved files, PDF exports and
 * uploads. Each is an observable collection, and replacing one through its property raises a
 * property change. HasHistory reports whether any list has entries. Copy returns an instance with
 * its own list objects, so adding to or removing from the copy's lists leaves the source's lists
 * untouched.
 */
using System.Collections.ObjectModel;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    public class PrintUseHistory : DBCommon.BaseViewModel
    {
        private ObservableCollection<string> printOutHistories;
        private ObservableCollection<PrintSaveHistory> printSaveHistories;
        private ObservableCollection<PrintSaveHistory> pdfExportHistories;
        private ObservableCollection<PrintUploadHistory> printUploadHistories;

        /// <summary>
        /// All four lists start empty rather than null; the upload list is assigned through its
        /// field, so no change notification is raised for it.
        /// </summary>
        public PrintUseHistory()
        {
            this.PrintOutHistories = new ObservableCollection<string>();
            this.PrintSaveHistories = new ObservableCollection<PrintSaveHistory>();
            this.PdfExportHistories = new ObservableCollection<PrintSaveHistory>();
            this.printUploadHistories = new ObservableCollection<PrintUploadHistory>();
        }

        /// <summary>
        /// Checks the lists in order and returns on the first non-empty one; a null list counts as
        /// empty, so all-null or all-empty lists give false. The value is computed on each read.
        /// </summary>
        public bool HasHistory
        {
            get
            {
                //printOutHistory
                if (this.printOutHistories != null && this.printOutHistories.Count > 0)
                {
                    return true;
                }

                //printSaveHistories
                if (this.printSaveHistories != null && this.printSaveHistories.Count > 0)
                {
                    return true;
                }

                //pdfExportHistories
                if (this.pdfExportHistories != null && this.pdfExportHistories.Count > 0)
                {
                    return true;
                }

                //printUploadHistories
                if (this.printUploadHistories != null && this.printUploadHistories.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        public ObservableCollection<string> PrintOutHistories
        {
            get
            {
                return printOutHistories;
            }
            set
            {
                if (printOutHistories != value)
                {
                    printOutHistories = value;
                    OnPropertyChanged("PrintOutHistories");
                }
            }
        }

        public ObservableCollection<PrintSaveHistory> PrintSaveHistories
        {
            get
            {
                return printSaveHistories;
            }
            set
            {
                if (printSaveHistories != value)
                {
                    printSaveHistories = value;
                    OnPropertyChanged("PrintSaveHistories");
                }
            }
        }

        public ObservableCollection<PrintSaveHistory> PdfExportHistories
        {
            get
            {
                return pdfExportHistories;
            }
            set
            {
                if (pdfExportHistories != value)
                {
                    pdfExportHistories = value;
                    OnPropertyChanged("PdfExportHistories");
                }
            }
        }

        public ObservableCollection<PrintUploadHistory> PrintUploadHistories
        {
            get
            {
                return printUploadHistories;
            }
            set
            {
                if (printUploadHistories != value)
                {
                    printUploadHistories = value;
                    OnPropertyChanged("PrintUploadHistories");
                }
            }
        }

        public PrintUseHistory Copy()
        {
            // MemberwiseClone copies the list references, so each list is then replaced with a new
            // collection holding the same entries. The entry objects stay shared with the source,
            // so editing an entry's Comment shows in both. A null list in the source becomes an
            // empty list in the copy.
            PrintUseHistory history = (PrintUseHistory)this.MemberwiseClone();

            if (history.PrintOutHistories != null)
            {
                // Assigning through the property raises the change on the copy, because the new
                // collection never equals the cloned reference.
                history.PrintOutHistories = new ObservableCollection<string>(history.printOutHistories);
            }
            else
            {
                history.PrintOutHistories = new ObservableCollection<string>();
            }

            if (history.PrintSaveHistories != null)
            {
                history.PrintSaveHistories = new ObservableCollection<PrintSaveHistory>(history.PrintSaveHistories);
            }
            else
            {
                history.PrintSaveHistories = new ObservableCollection<PrintSaveHistory>();
            }

            if (history.PdfExportHistories != null)
            {
                history.PdfExportHistories = new ObservableCollection<PrintSaveHistory>(history.PdfExportHistories);
            }
            else
            {
                history.PdfExportHistories = new ObservableCollection<PrintSaveHistory>();
            }

            if (history.PrintUploadHistories != null)
            {
                history.PrintUploadHistories = new ObservableCollection<PrintUploadHistory>(history.PrintUploadHistories);
            }
            else
            {
                history.PrintUploadHistories = new ObservableCollection<PrintUploadHistory>();
            }

            return history;
        }
    }
}
